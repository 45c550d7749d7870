// The stand-in's host side, not Unity API: the pointer, accelerometer, screen, device figures and assets the host sets.
namespace UnityEngine
{
	public static partial class Host
	{
		// Each press, move and release reaches the scripts in the next frame; a press and a release
		// made between two frames reach them in two frames.
		public static void PointerDown(Vector2 screen) { Input.HostPointer(screen, true); }
		public static void PointerMove(Vector2 screen) { Input.HostPointer(screen, null); }
		public static void PointerUp() { Input.HostPointer(null, false); }

		public static Vector3 Acceleration
		{
			set { Input.acceleration = value; }
		}

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		// null reports this machine.
		public static int? ProcessorCount
		{
			set { SystemInfo.s_ProcessorCount = value; }
		}

		// In megabytes; null reports this machine.
		public static int? SystemMemorySize
		{
			set { SystemInfo.s_SystemMemorySize = value; }
		}

		// Resources.Load(path) returns it.
		public static void RegisterAsset(string path, Object asset)
		{
			EngineServices.s_Assets[path] = asset;
		}
	}
}
