/*
 * Player states; WrapController wraps the player only in Idle or Move, or while it is in the
 * subway.
 */
namespace App.Game.Players
{
	public enum PlayerState
	{
		Idle,
		Move,
		Snapping,
		Snapped,
		Trapped,
		Timeout
	}
}
