/*
 * Playback direction: Forward, which is the default, or Reverse.
 */
namespace MelvoRo
{

	public enum MeshAnimatorDirection
	{

		Forward,
		Reverse

	}
}
