// Stand-in for the Unity engine: Resources, loading the assets the host registered under a path.
namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>What the host registered under that path, or null.</summary>
		public static Object Load(string path)
		{
			return EngineServices.LoadAsset(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		/// <summary>Done on the next frame.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation(Time.frameCount + 1);
		}
	}
}
