// Stand-in for the Unity engine's camera and screen: a perspective camera looking along +z, screen origin bottom left.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2
	}

	public enum TransparencySortMode
	{
		Orthographic = 2
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
	}

	public class Camera : Behaviour
	{
		internal static readonly List<Camera> s_All = new List<Camera>();

		public Camera()
		{
			s_All.Add(this);
		}

		// The enabled cameras on active objects.
		public static Camera[] allCameras
		{
			get
			{
				s_All.RemoveAll(c => c == null);
				return s_All.FindAll(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
			}
		}

		public float fieldOfView { get; } = 60f;
		public float nearClipPlane { get; } = 0.3f;
		public float farClipPlane { get; } = 1000f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public TransparencySortMode transparencySortMode { get; set; }

		public float aspect { get { return Screen.width / (float)Screen.height; } }

		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		// Half the view's height at distance 1.
		private float TanHalfHeight { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		// z is the distance in front of the camera along its view axis.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = TanHalfHeight * position.z;
			float x = (position.x / Screen.width * 2f - 1f) * h * aspect;
			float y = (position.y / Screen.height * 2f - 1f) * h;
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}

		// The result's z is the depth in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = ToCamera(position);
			float h = TanHalfHeight * local.z;
			float x = (local.x / (h * aspect) + 1f) * 0.5f * Screen.width;
			float y = (local.y / h + 1f) * 0.5f * Screen.height;
			return new Vector3(x, y, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, origin - transform.position);
		}

		private Vector3 ToCamera(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		// Whether any part of the world box lies inside the view: no frustum plane has all eight corners outside.
		internal bool Sees(Bounds bounds)
		{
			Vector3 lo = bounds.min, hi = bounds.max;
			float ty = TanHalfHeight, tx = ty * aspect;
			int[] outside = new int[6];
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = ToCamera(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
				if (p.z < nearClipPlane) outside[0]++;
				if (p.z > farClipPlane) outside[1]++;
				if (p.x > p.z * tx) outside[2]++;
				if (p.x < -p.z * tx) outside[3]++;
				if (p.y > p.z * ty) outside[4]++;
				if (p.y < -p.z * ty) outside[5]++;
			}
			foreach (int count in outside)
			{
				if (count == 8) return false;
			}
			return true;
		}
	}
}
