// Stand-in for the Unity engine: SceneManager and Scene; scenes are built by code the host registered (see Host.cs).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string m_Name;

		public string name { get { return m_Name; } }
	}

	public static class SceneManager
	{
		/// <summary>Destroys the current scene's objects, makes the scene active and builds it; inside a frame, at the end of the frame.</summary>
		public static void LoadScene(string sceneName)
		{
			Host.EngineLoadScene(sceneName);
		}

		public static Scene GetActiveScene()
		{
			return new Scene { m_Name = Host.s_ActiveScene };
		}
	}
}
