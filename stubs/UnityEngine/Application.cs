// Stand-in for the Unity engine: Application (always playing).
namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying { get { return true; } }

		/// <summary>Stored only: the host decides the frame length.</summary>
		public static int targetFrameRate { get; set; } = -1;
	}
}
