/*
 * Belongs to one of the subway's mesh animations and reports back to the Subway above it. When its
 * MeshAnimator stops, an object named Start calls StartMoving and one named Brake calls
 * DoneBraking, while any other name does nothing. Subway uses MeshRenderer and MeshAnimator to
 * show and play it.
 */
using UnityEngine;
using System;
using IxneTro;

namespace App.Game.Subway
{
	public class SubwayAnimation : MonoBehaviour, IMeshAnimatorDelegate
	{
#region Member Variables

		[NonSerialized] protected MeshAnimator m_MeshAnimator;
		[NonSerialized] protected MeshRenderer m_MeshRenderer;
		[NonSerialized] protected Subway m_Subway;

#endregion
		
#region IMeshAnimatorDelegate

		public void OnMeshAnimatorFrame(MeshAnimator animator)
		{}

		public void OnMeshAnimatorPlay(MeshAnimator animator)
		{}
		
		public void OnMeshAnimatorStop(MeshAnimator animator)
		{
			if (name == "Start")
			{
				Subway.StartMoving();
			}
			
			if (name == "Brake")
			{
				Subway.DoneBraking();
			}
		}
		
#endregion
		
#region Properties

		public MeshAnimator MeshAnimator
		{
			get
			{
				m_MeshAnimator = m_MeshAnimator ?? GetComponent<MeshAnimator>();
				return m_MeshAnimator;
			}
		}
		
		public MeshRenderer MeshRenderer
		{
			get
			{
				m_MeshRenderer = m_MeshRenderer ?? GetComponent<MeshRenderer>();
				return m_MeshRenderer;
			}
		}
		
		protected Subway Subway
		{
			get
			{
				// The nearest Subway on this object or its parents, cached after the first lookup.
				m_Subway = m_Subway ?? GetComponentInParent<Subway>();
				return m_Subway;
			}
		}
		
#endregion
	}
}
