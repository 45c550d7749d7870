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
		public int channels { get; private set; }
		public int frequency { get; private set; }

		// Seconds.
		public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		internal static readonly List<AudioSource> s_All = new List<AudioSource>();

		private bool m_Playing;
		private bool m_Paused;
		[System.NonSerialized]
		private bool m_WasOn;
		// Seconds left of each one-shot clip.
		private readonly List<float> m_OneShots = new List<float>();

		public AudioSource()
		{
			s_All.Add(this);
		}

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float spatialBlend { get; set; }
		public bool playOnAwake { get; set; } = true;
		// Seconds into the clip.
		public float time { get; set; }

		public bool isPlaying { get { return !m_Paused && (m_Playing && clip != null || m_OneShots.Count > 0); } }

		// Starts the clip from the beginning.
		public void Play()
		{
			time = 0f;
			m_Playing = true;
			m_Paused = false;
		}

		public void Stop()
		{
			m_Playing = m_Paused = false;
			m_OneShots.Clear();
			time = 0f;
		}

		public void Pause()
		{
			m_Paused = isPlaying;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) m_OneShots.Add(clip.length);
		}

		// Plays on becoming enabled and active when playOnAwake, stops on becoming disabled or inactive,
		// and ends a clip that does not loop after its length (scaled by pitch).
		private void Tick(float dt)
		{
			bool on = enabled && gameObject.activeInHierarchy;
			if (on != m_WasOn)
			{
				m_WasOn = on;
				if (!on) Stop();
				else if (playOnAwake && clip != null) Play();
			}
			if (!on || m_Paused) return;
			float step = dt * Mathf.Abs(pitch);
			for (int i = m_OneShots.Count - 1; i >= 0; i--)
			{
				m_OneShots[i] -= step;
				if (m_OneShots[i] <= 0f) m_OneShots.RemoveAt(i);
			}
			if (!m_Playing || clip == null) return;
			time += step;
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
