// Stand-in for the Unity engine's particle system: world-space particles that are emitted, move, age and die.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public Vector3 axisOfRotation;
			public Color32 color;
			// Seconds left to live.
			public float lifetime;
		}

		internal static readonly List<ParticleSystem> s_All = new List<ParticleSystem>();
		private static System.Random s_Random = new System.Random(1);

		private readonly List<Particle> m_Particles = new List<Particle>();
		// Whether it is running its duration (emitting at emissionRate).
		private bool m_Emitting;
		private float m_Time;
		private float m_EmitDebt;

		public ParticleSystem()
		{
			s_All.Add(this);
		}

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public Color startColor { get; } = Color.white;
		public int maxParticles { get; set; } = 1000;
		public float playbackSpeed { get; set; } = 1f;

		// Playing while it runs its duration or has live particles.
		public bool isPlaying { get { return m_Emitting || m_Particles.Count > 0; } }

		public void Play()
		{
			if (!m_Emitting) m_Time = 0f;
			m_Emitting = true;
		}

		// Stops emitting; live particles play out.
		public void Stop()
		{
			m_Emitting = false;
		}

		// Adds count particles at the system's position, flying off in random directions at startSpeed.
		public void Emit(int count)
		{
			for (int i = 0; i < count && m_Particles.Count < maxParticles; i++)
			{
				float z = (float)s_Random.NextDouble() * 2f - 1f, angle = (float)s_Random.NextDouble() * 2f * Mathf.PI;
				float r = Mathf.Sqrt(1f - z * z);
				m_Particles.Add(new Particle
				{
					position = transform.position,
					velocity = new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z) * startSpeed,
					color = startColor,
					lifetime = startLifetime
				});
			}
		}

		public int GetParticles(Particle[] particles)
		{
			int count = Math.Min(particles.Length, m_Particles.Count);
			m_Particles.CopyTo(0, particles, 0, count);
			return count;
		}

		// The first size entries become the live particles.
		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles.Clear();
			for (int i = 0; i < Math.Min(size, Math.Min(particles.Length, maxParticles)); i++) m_Particles.Add(particles[i]);
		}

		private void Tick(float dt)
		{
			if (!gameObject.activeInHierarchy) return;
			float t = dt * playbackSpeed;
			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_Particles[i];
				p.lifetime -= t;
				p.position += p.velocity * t;
				if (p.lifetime > 0f) m_Particles[i] = p;
				else m_Particles.RemoveAt(i);
			}
			if (!m_Emitting) return;
			m_Time += t;
			m_EmitDebt += emissionRate * t;
			Emit((int)m_EmitDebt);
			m_EmitDebt -= (int)m_EmitDebt;
			if (!loop && m_Time >= duration) m_Emitting = false;
		}

		internal static void TickAll(float dt)
		{
			s_All.RemoveAll(s => s == null);
			foreach (ParticleSystem system in s_All.ToArray()) system.Tick(dt);
		}

		internal static void ResetAll()
		{
			s_All.Clear();
			s_Random = new System.Random(1);
		}
	}
}
