/*
 * A named set of sounds. Each entry (key, clips, loop, volume) plays on its own AudioSource, on a
 * child object made when the entry is first used. Play picks one of the entry's clips at random;
 * FadeIn and FadeOut ramp its volume over the given seconds, FadeOut stopping it at 0. An unknown
 * key does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalteTra
{

	public class AudioSet : MonoBehaviour
	{

		[Serializable]
		public class Entry
		{
			[SerializeField]
			public string Key;
			[SerializeField]
			public AudioClip[] Clips;
			[SerializeField]
			public bool Loop;
			[SerializeField]
			public float Volume = 1f;
		}

		#region Fields

		[SerializeField] protected Entry[] m_Entries;

		[NonSerialized] protected Dictionary<string, AudioSource> m_Sources = new Dictionary<string, AudioSource>();
		/// <summary>
		/// A counter per key; each Fade keeps the value Cancel gave it and stops once the counter
		/// moves on.
		/// </summary>
		[NonSerialized] protected Dictionary<string, int> m_Versions = new Dictionary<string, int>();

		#endregion

		#region Methods

		public void Play(string key)
		{
			Entry entry = Find(key);
			// An entry without clips returns before any child object is made.
			if (entry == null || entry.Clips == null || entry.Clips.Length == 0) {
				return;
			}
			AudioSource source = GetSource(entry);
			// Ends any fade first, so it cannot overwrite the volume set next.
			Cancel(key);
			// The int overload of Random.Range excludes the maximum, so the index runs from 0 to
			// Length - 1.
			source.clip = entry.Clips[UnityEngine.Random.Range(0, entry.Clips.Length)];
			source.loop = entry.Loop;
			source.volume = entry.Volume;
			source.Play();
		}

		public void Stop(string key)
		{
			AudioSource source = FindSource(key);
			if (source) {
				Cancel(key);
				source.Stop();
			}
		}

		public bool IsPlaying(string key)
		{
			AudioSource source = FindSource(key);
			return source && source.isPlaying;
		}

		public void FadeIn(string key, float seconds)
		{
			Entry entry = Find(key);
			if (entry == null) {
				return;
			}
			// A silent key starts playing at volume 0; one already playing ramps from its current
			// volume.
			if (!IsPlaying(key)) {
				Play(key);
				AudioSource silent = FindSource(key);
				if (!silent) {
					return;
				}
				silent.volume = 0f;
			}
			StartCoroutine(Fade(key, entry.Volume, seconds));
		}

		public void FadeOut(string key, float seconds)
		{
			if (IsPlaying(key)) {
				StartCoroutine(Fade(key, 0f, seconds));
			}
		}

		protected Entry Find(string key)
		{
			if (m_Entries != null) {
				foreach (Entry entry in m_Entries) {
					if (entry != null && entry.Key == key) {
						return entry;
					}
				}
			}
			return null;
		}

		protected AudioSource FindSource(string key)
		{
			AudioSource source;
			return key != null && m_Sources.TryGetValue(key, out source) ? source : null;
		}

		protected AudioSource GetSource(Entry entry)
		{
			AudioSource source = FindSource(entry.Key);
			// Also true when the source's object was destroyed, so a new child replaces it.
			if (!source) {
				GameObject child = new GameObject();
				child.name = entry.Key;
				child.transform.parent = transform;
				child.transform.localPosition = Vector3.zero;
				source = child.AddComponent<AudioSource>();
				source.playOnAwake = false;
				m_Sources[entry.Key] = source;
			}
			return source;
		}

		// Ends any fade running on the key.
		protected int Cancel(string key)
		{
			int version;
			m_Versions.TryGetValue(key, out version);
			// The first call on a key stores and returns 1.
			m_Versions[key] = ++version;
			return version;
		}

		protected IEnumerator Fade(string key, float volume, float seconds)
		{
			int version = Cancel(key);
			AudioSource source = FindSource(key);
			float initial = source.volume;
			// With seconds at 0 or below the loop is skipped and the target volume is set at once.
			// At 60 frames a second, 0.5 seconds takes about 30 steps.
			for (float time = 0f; time < seconds; time += Time.deltaTime) {
				source.volume = Mathf.Lerp(initial, volume, time / seconds);
				yield return null;
				// Checked after each frame: Play, Stop or a newer fade on the key changes the
				// counter, and a destroyed source also ends the ramp.
				if (m_Versions[key] != version || !source) {
					yield break;
				}
			}
			source.volume = volume;
			// Reaching 0 stops the source, so a finished FadeOut leaves the key not playing.
			if (volume <= 0f) {
				source.Stop();
			}
		}

		#endregion

	}

}
