/*
 * Returns a Done trap to idle once no flow element is colliding or touching. A flow with no
 * elements idles at once.
 */
namespace App.Game.Actions.Traps.Conditions {
	public class IdleWhenAllElementsNotTriggeredCondition : ContinueCondition {
		public override bool Apply(TrapController trap) {
			if (trap.State == TrapState.Done) {
				foreach (var element in trap.Flow.Elements) {
					if (element.IsColliding || element.IsTouching) {
						return false;
					}
				}
				trap.Idle();
				return true;
			}
			return false;
		}
	}
}
