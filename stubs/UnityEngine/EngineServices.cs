// Stand-in for the Unity engine: the engine-side services the frame loop drives (input latch, physics, timing, visibility, assets).
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class EngineServices
	{
		internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		public static void Reset()
		{
			Input.Reset();
			Host.SetScreen(1024, 768);
			Host.ProcessorCount = null;
			Host.SystemMemorySize = null;
			s_Assets.Clear();
			LayerMask.Reset();
			Shader.ResetGlobals();
			Camera.s_All.Clear();
			Renderer.s_All.Clear();
			Collider.ResetAll();
			Rigidbody2D.s_All.Clear();
			Collider2D.s_All.Clear();
			AudioSource.s_All.Clear();
			ParticleSystem.ResetAll();
			Animation.s_All.Clear();
		}

		public static void BeginFrame()
		{
			Input.Latch();
		}

		public static void FixedStep(float dt)
		{
			Collider.TriggerStep();
			Rigidbody2D.StepAll(dt);
		}

		public static void Tick(float dt)
		{
			AudioSource.TickAll(dt);
			ParticleSystem.TickAll(dt);
			Animation.TickAll(dt);
		}

		// A renderer is visible when it is enabled, on an active object, and its bounds lie at least
		// partly inside an enabled camera's view; changes are sent to the behaviours on its object.
		public static void VisibilityStep()
		{
			Camera[] cameras = Camera.allCameras;
			Renderer.s_All.RemoveAll(r => r == null);
			var changed = new List<Renderer>();
			foreach (Renderer renderer in Renderer.s_All)
			{
				bool visible = false;
				if (renderer.enabled && renderer.gameObject.activeInHierarchy)
				{
					Bounds bounds = renderer.bounds;
					visible = System.Array.Exists(cameras, c => c.Sees(bounds));
				}
				if (visible == renderer.isVisible) continue;
				renderer.isVisible = visible;
				changed.Add(renderer);
			}
			foreach (Renderer renderer in changed)
			{
				if (renderer != null) renderer.gameObject.EngineSendMessage(renderer.isVisible ? "OnBecameVisible" : "OnBecameInvisible", null);
			}
		}

		public static Object LoadAsset(string path)
		{
			Object asset;
			return s_Assets.TryGetValue(path, out asset) ? asset : null;
		}

		// The world axis-aligned box around a box given in the transform's local space.
		internal static Bounds WorldBox(Transform transform, Vector3 center, Vector3 size)
		{
			Vector3 lo = Vector3.zero, hi = Vector3.zero;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + new Vector3(((i & 1) - 0.5f) * size.x, (((i >> 1) & 1) - 0.5f) * size.y, (((i >> 2) & 1) - 0.5f) * size.z);
				Vector3 p = transform.TransformPoint(corner);
				lo = i == 0 ? p : Vector3.Min(lo, p);
				hi = i == 0 ? p : Vector3.Max(hi, p);
			}
			return new Bounds((lo + hi) * 0.5f, hi - lo);
		}
	}
}
