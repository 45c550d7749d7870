/*
 * Frame rate mode: Variable, which is the default, or Fixed.
 */
namespace MelvoRo
{

	public enum MeshAnimatorFramerate
	{

		Variable,
		Fixed

	}
}
