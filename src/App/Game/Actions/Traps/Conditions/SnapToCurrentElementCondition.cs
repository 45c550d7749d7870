/*
 * Snaps an Idle trap onto its current element when the player may snap and that element is loaded
 * and in contact. The flow is not moved.
 */
namespace App.Game.Actions.Traps.Conditions {
	public class SnapToCurrentElementCondition : SnapCondition {
		public override bool Apply(TrapController trap) {
			if (trap.State == TrapState.Idle && trap.PlayerController.IsAllowedToSnap) {
				var element = trap.Flow.Current;

				if (element != null && element.IsLoaded) {
					if (element.IsColliding || element.IsTouching) {
						trap.Snap();
						return true;
					}
				}
			}
			return false;
		}
	}
}
