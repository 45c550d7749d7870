/*
 * The sound table of a mesh animation: the clips to play when an animator reaches an index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxneTro
{

	[Serializable]
	public class MeshAnimationAudio
	{

		#region Fields

		protected Dictionary<int, AudioClip[]> m_AudioClips = new Dictionary<int, AudioClip[]>();

		#endregion

		#region Methods

		public AudioClip[] GetAudioClips(int index)
		{
			AudioClip[] clips;
			return m_AudioClips.TryGetValue(index, out clips) ? clips : null;
		}

		#endregion

	}

}
