/*
 * Holds a generic state, running the will-change and did-change hooks around each change, and acts
 * as delegate for the mesh animators in its child MeshSet; subclasses override the hooks.
 */
using IxneTro;
using System;
using UnityEngine;

namespace App.Game.Actions
{
	public class ActionController<StateEnum> : AbstractController, IMeshAnimatorDelegate where StateEnum : struct, IConvertible
	{	
		private StateEnum m_State;
		
		public StateEnum State 
		{
			get
			{
				return m_State;
			}
			set
			{
				// Setting the current state again is ignored, so the hooks run only on a real
				// change.
				if (!m_State.Equals(value)) {
					OnStateWillChange();
					m_State = value;
					OnStateDidChange();
				}
			}
		}

		public virtual void OnStateWillChange()
		{
			
		}
		
		public virtual void OnStateDidChange()
		{
			
		}
		
		public virtual void OnMeshAnimatorPlay(MeshAnimator animator)
		{
			
		}
		
		public virtual void OnMeshAnimatorFrame(MeshAnimator animator)
		{
			// Perform cascade
			Component component = animator.GetComponent(typeof(IMeshAnimatorDelegate));
			if (component != null) {
				((IMeshAnimatorDelegate)component).OnMeshAnimatorFrame(animator);
			}
		}
		
		public virtual void OnMeshAnimatorStop(MeshAnimator animator)
		{
			
		}

		public virtual void Start()
		{
			// Elements without an animator are skipped; the rest report play, frame and stop to
			// this controller.
			GetComponentInChildren<MeshSet>().Each(element => {
                if (element.Animator)
                {
                    element.Animator.Delegate = this;
                }
			});
		}

		public virtual void Update()
		{
			
		}
	}
}
