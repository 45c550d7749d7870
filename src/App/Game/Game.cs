/*
 * The city's constants and shared helpers: the looping world's size in metres, design pixels to
 * metres, device classes, and screen tests for touches and visibility.
 */
using TalveLio;
using UnityEngine;

namespace App.Game
{
	public static class Game
	{
		
		#region Constants
		
		private const float k_WidthInMeters = 48.0f;
		private const float k_HeightInMeters = 16.0f;
		private const float k_CameraDistance = 7.5f;
		private const float k_PixelsToMetersRatio = 0.01f;
		
		#endregion
		
		#region World
		
		public static float WidthInMeters
		{
			get { return k_WidthInMeters; }
		}
		
		public static float HeightInMeters
		{
			get { return k_HeightInMeters; }
		}
		
		public static Bounds BoundsInMeters
		{
			get { return new Bounds { min = Vector3.zero, max = new Vector3(WidthInMeters, HeightInMeters, 0.0f) }; }
		}
		
		/// <summary>
		/// Loop width of a depth layer at z, so that it repeats at the same on-screen period as z = 0.
		/// </summary>
		public static float WidthInMetersAtZ(float z)
		{
			return WidthInMeters * (z + k_CameraDistance) / k_CameraDistance;
		}
		
		public static float PixelsToMetersRatio
		{
			get { return k_PixelsToMetersRatio; }
		}
		
		public static float PixelsToMeters(float pixels)
		{
			return pixels * PixelsToMetersRatio;
		}
		
		/// <summary>
		/// Moves every live particle of the system by one world size per step of dx and dy.
		/// </summary>
		public static void WrapParticleSystem(ParticleSystem ps, int dx, int dy)
		{
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.maxParticles];
			int count = ps.GetParticles(particles);
			Vector3 offset = new Vector3(WidthInMeters * dx, HeightInMeters * dy, 0.0f);
			for (int i = 0; i < count; i++)
			{
				particles[i].position += offset;
			}
			ps.SetParticles(particles, count);
		}
		
		#endregion
		
		#region Device
		
		public static bool IsSlowDevice
		{
			get { return SystemInfo.processorCount < 2; }
		}
		
		public static bool IsLowMemoryDevice
		{
			get { return SystemInfo.systemMemorySize < 1024; }
		}
		
		#endregion
		
		#region Screen
		
		/// <summary>
		/// Whether the screen point's ray from the camera meets the collider's bounds; false for a
		/// missing collider.
		/// </summary>
		public static bool HitTest(Collider collider, Camera camera, Vector2 point)
		{
			if (collider == null)
			{
				return false;
			}
			return collider.bounds.IntersectRay(camera.ScreenPointToRay(point));
		}
		
		/// <summary>
		/// Whether the animator's renderer bounds overlap the camera's pixel rect in front of the camera.
		/// </summary>
		public static bool ScreenTest(Camera camera, Component animator)
		{
			Renderer renderer = animator ? animator.GetComponent<Renderer>() : null;
			if (renderer == null)
			{
				return false;
			}
			
			Bounds bounds = renderer.GetBounds();
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			bool inFront = false;
			float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
			
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3(
					(i & 1) == 0 ? min.x : max.x,
					(i & 2) == 0 ? min.y : max.y,
					(i & 4) == 0 ? min.z : max.z);
				Vector3 screen = camera.WorldToScreenPoint(corner);
				if (screen.z <= 0.0f)
				{
					continue;
				}
				inFront = true;
				xMin = Mathf.Min(xMin, screen.x);
				xMax = Mathf.Max(xMax, screen.x);
				yMin = Mathf.Min(yMin, screen.y);
				yMax = Mathf.Max(yMax, screen.y);
			}
			
			Rect rect = camera.pixelRect;
			return inFront &&
				xMax >= rect.xMin && xMin <= rect.xMax &&
				yMax >= rect.yMin && yMin <= rect.yMax;
		}
		
		#endregion
		
	}
}
