// Stand-in for the CalterelNavigation scene navigation library: the description of a transition between scenes, passed to the transition callbacks.
namespace CalterelNavigation
{
	public class SceneTransition
	{
	}
}
