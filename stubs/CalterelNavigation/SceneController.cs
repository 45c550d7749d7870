// Stand-in for the CalterelNavigation scene navigation library: a scene's controller, which transitions in when it starts and out before it has the engine load another scene.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CalterelNavigation
{
	public class SceneController : MonoBehaviour
	{
		/// <summary>
		/// Seconds between the start of a navigation and the transition out, while the scene stays on screen.
		/// </summary>
		public const float TransitionOutDuration = 1.0f;

		protected virtual void Start()
		{
			OnSceneDidTransitionIn(this, new SceneTransition());
		}

		public virtual void OnSceneDidTransitionIn(SceneController sceneController, SceneTransition transition)
		{
		}

		public virtual void OnSceneDidTransitionOut(SceneController sceneController, SceneTransition transition)
		{
		}

		public void NavigateToScene(string sceneName)
		{
			StartCoroutine(NavigateToSceneAsync(sceneName));
		}

		private IEnumerator NavigateToSceneAsync(string sceneName)
		{
			yield return new WaitForSeconds(TransitionOutDuration);

			OnSceneDidTransitionOut(this, new SceneTransition());
			SceneManager.LoadScene(sceneName);
		}
	}
}
