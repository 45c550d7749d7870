/*
 * Snaps an Idle trap onto the next flow element, advancing the flow first, when the player may
 * snap and that element is loaded and in contact.
 */
namespace App.Game.Actions.Traps.Conditions {
	public class SnapToNextElementCondition : SnapCondition {
		public override bool Apply(TrapController trap) {
			if (trap.State == TrapState.Idle && trap.PlayerController.IsAllowedToSnap) {
				var element = trap.Flow.Next;

				if (element != null && element.IsLoaded) {
					if (element.IsColliding || element.IsTouching) {
						trap.Flow.Advance();
						trap.Snap();
						return true;
					}
				}
			}
			return false;
		}
	}
}
