// Stand-in for the Unity engine's input and device info: one pointer (mouse button 0), the accelerometer, processor and memory.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// Host pointer events not yet seen by a frame: a position, and whether the button is down after it.
		private static readonly Queue<KeyValuePair<Vector2, bool>> s_Events = new Queue<KeyValuePair<Vector2, bool>>();
		private static Vector2 s_Position;
		private static bool s_Down;
		private static bool s_Pressed;
		private static bool s_Released;
		// The host's pointer as of its last call.
		private static Vector2 s_HostPosition;
		private static bool s_HostDown;

		public static Vector3 mousePosition { get { return s_Position; } }

		public static Vector3 acceleration { get; internal set; }

		public static bool GetMouseButton(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Pressed; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Released; }

		internal static void HostPointer(Vector2? position, bool? down)
		{
			s_HostPosition = position ?? s_HostPosition;
			s_HostDown = down ?? s_HostDown;
			s_Events.Enqueue(new KeyValuePair<Vector2, bool>(s_HostPosition, s_HostDown));
		}

		// Takes the host's moves up to and including one press or release, so a press and a release
		// made between two frames show up in two frames.
		internal static void Latch()
		{
			s_Pressed = s_Released = false;
			while (s_Events.Count > 0)
			{
				KeyValuePair<Vector2, bool> e = s_Events.Dequeue();
				s_Position = e.Key;
				if (e.Value == s_Down) continue;
				s_Down = e.Value;
				s_Pressed = s_Down;
				s_Released = !s_Down;
				break;
			}
		}

		internal static void Reset()
		{
			s_Events.Clear();
			s_Position = s_HostPosition = Vector2.zero;
			s_Down = s_HostDown = s_Pressed = s_Released = false;
			acceleration = Vector3.zero;
		}
	}

	public static class SystemInfo
	{
		internal static int? s_ProcessorCount;
		internal static int? s_SystemMemorySize;

		public static int processorCount { get { return s_ProcessorCount ?? Environment.ProcessorCount; } }

		// In megabytes.
		public static int systemMemorySize
		{
			get { return s_SystemMemorySize ?? (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}
	}
}
