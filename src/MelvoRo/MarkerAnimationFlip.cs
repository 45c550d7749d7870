/*
 * Marker flip modes: None, which is the default, then Horizontal or Vertical.
 */
namespace MelvoRo
{
	
	public enum MarkerAnimationFlip
	{
		None,
		Horizontal,
		Vertical
	}
	
}
