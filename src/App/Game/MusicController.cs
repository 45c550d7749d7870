/*
 * Fades the scene's music source. Fade moves the volume from where it is to the options' final
 * value over their duration, starting a silent source first and stopping it after a fade to zero.
 */
using System.Collections;
using UnityEngine;

namespace App.Game
{
	public class MusicController : MonoBehaviour
	{
		
		public class FadeOptions
		{
			public float Initial;
			public float Final;
			public float Duration;
			
			public static FadeOptions FadeIn
			{
				get { return new FadeOptions { Initial = 0.0f, Final = 1.0f, Duration = 1.0f }; }
			}
			
			public static FadeOptions FadeOut
			{
				get { return new FadeOptions { Initial = 1.0f, Final = 0.0f, Duration = 1.0f }; }
			}
		}
		
		[System.NonSerialized]
		private AudioSource m_Source;
		
		public AudioSource Source
		{
			get
			{
				if (m_Source == null)
				{
					m_Source = GetComponent<AudioSource>();
				}
				return m_Source;
			}
		}
		
		public IEnumerator Fade(FadeOptions options)
		{
			float from = Source.volume;
			
			if (!Source.isPlaying && options.Final > 0.0f)
			{
				Source.Play();
			}
			
			for (float time = 0.0f; time < options.Duration; time += Time.deltaTime)
			{
				Source.volume = Mathf.Lerp(from, options.Final, time / options.Duration);
				yield return null;
			}
			
			Source.volume = options.Final;
			
			if (options.Final <= 0.0f)
			{
				Source.Stop();
			}
		}
		
	}
}
