/*
 * Content animation directions: None, which is the default, then Right, Down, Left and Up.
 */
namespace GalviBex
{
	public enum ContentAnimationDirection
	{

		None,
		Right,
		Down,
		Left,
		Up

	}

}
