/*
 * A mesh flip-book: one mesh per index, shown at a frame rate, with an optional per-index sound table.
 */
using UnityEngine;

namespace IxneTro
{

	public class MeshAnimationAsset : ScriptableObject
	{

		#region Fields

		[SerializeField] protected Mesh[] m_Meshes;
		[SerializeField] protected int m_FrameRate = 30;
		[SerializeField] protected MeshAnimationAudio m_Audio;

		#endregion

		#region Properties

		public Mesh[] Meshes
		{
			get { return m_Meshes; }
		}

		public int FrameRate
		{
			get { return m_FrameRate; }
		}

		public MeshAnimationAudio Audio
		{
			get { return m_Audio; }
		}

		#endregion

	}

}
