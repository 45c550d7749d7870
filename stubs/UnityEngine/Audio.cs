// Stand-in for the Unity engine's audio: silent clips with a length, sources that play for that long, a low-pass filter.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip()
		{
		}

		public int samples { get; private set; }
		public int frequency { get; private set; }

		// Seconds.
		public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		internal static readonly List<AudioSource> s_All = new List<AudioSource>();

		private bool m_Playing;
		[System.NonSerialized]
		private bool m_WasOn;

		public AudioSource()
		{
			s_All.Add(this);
		}

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float spatialBlend { get; set; }
		public bool playOnAwake { get; set; } = true;
		// Seconds into the clip.
		public float time { get; set; }

		public bool isPlaying { get { return m_Playing && clip != null; } }

		// Starts the clip from the beginning.
		public void Play()
		{
			time = 0f;
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
			time = 0f;
		}

		// Plays on becoming enabled and active when playOnAwake, stops on becoming disabled or inactive,
		// and ends a clip that does not loop after its length.
		private void Tick(float dt)
		{
			bool on = enabled && gameObject.activeInHierarchy;
			if (on != m_WasOn)
			{
				m_WasOn = on;
				if (!on) Stop();
				else if (playOnAwake && clip != null) Play();
			}
			if (!on || !m_Playing || clip == null) return;
			time += dt;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else
			{
				m_Playing = false;
				time = 0f;
			}
		}

		internal static void TickAll(float dt)
		{
			s_All.RemoveAll(s => s == null);
			foreach (AudioSource source in s_All.ToArray()) source.Tick(dt);
		}
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
	}
}
