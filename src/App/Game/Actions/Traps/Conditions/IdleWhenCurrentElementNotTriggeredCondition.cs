/*
 * For a Done trap, calls Idle when its loader exists but is not visible, or when the current
 * element is missing or untouched.
 */
namespace App.Game.Actions.Traps.Conditions {
	public class IdleWhenCurrentElementNotTriggeredCondition : ContinueCondition {
		public override bool Apply(TrapController trap) {
			if (trap.State == TrapState.Done) {
				var element = trap.Flow.Current;

				if (trap.Loader && !trap.Loader.IsVisible) {
					trap.Idle();
					return true;
				}
				if (element == null || (!element.IsColliding && !element.IsTouching)) {
					trap.Idle();
					return true;
				}
			}
			return false;
		}
	}
}
