/*
 * Left, Front and Right as -1, 0 and 1; Front is the default value.
 */
namespace App.Game.Players
{
	public enum PlayerDirection
	{
		Left = -1,
		Front = 0,
		Right = 1
	}
}
