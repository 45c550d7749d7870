/*
 * Left, Forward and Right with the values -1, 0 and 1, usable as a sign.
 */
namespace App.Game.Players
{
	public enum PlayerBlockingDirection
	{
		Left = -1,
		Forward = 0,
		Right = 1
	}
	
}
