/*
 * Scene controller states, from Started through the will and did steps of appearing and
 * disappearing.
 */
namespace GalviBex
{
	public enum ControllerState
	{

		Unknown,
		Started,
		SceneWillAppear,
		SceneDidAppear,
		SceneWillDisappear,
		SceneDidDisappear

	}

}
