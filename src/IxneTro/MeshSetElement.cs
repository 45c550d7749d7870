/*
 * One element of a MeshSet: a descendant with a MeshAnimator or a MeshRenderer, shown or hidden
 * through its renderer.
 */
using UnityEngine;

namespace IxneTro
{

	public class MeshSetElement
	{

		#region Fields

		protected MeshRenderer m_Renderer;

		#endregion

		#region Constructors

		internal MeshSetElement(MeshAnimator animator, MeshRenderer renderer)
		{
			Animator = animator;
			m_Renderer = renderer;
		}

		#endregion

		#region Properties

		public MeshAnimator Animator { get; private set; }

		#endregion

		#region Methods

		public void Toggle(bool on)
		{
			if (m_Renderer) {
				m_Renderer.enabled = on;
			}
		}

		#endregion

	}

}
