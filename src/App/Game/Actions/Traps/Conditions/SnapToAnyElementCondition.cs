/*
 * When the trap is Idle and the player may snap, seeks to the first loaded element in list order
 * that is colliding or touching, then snaps.
 */
namespace App.Game.Actions.Traps.Conditions {
	public class SnapToAnyElementCondition : SnapCondition {
		public override bool Apply(TrapController trap) {
			if (trap.State == TrapState.Idle && trap.PlayerController.IsAllowedToSnap) {
				foreach (var element in trap.Flow.Elements) {
					if (element.IsLoaded) {
						if (element.IsColliding || element.IsTouching) {
							trap.Flow.Seek(element);
							trap.Snap();
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
