/*
 * Marker base for conditions that snap an idle trap onto an element.
 */
namespace App.Game.Actions.Traps.Conditions {
	public abstract class SnapCondition : Condition {}
}
