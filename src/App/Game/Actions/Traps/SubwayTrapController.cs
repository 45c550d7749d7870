/*
 * Trap controller for the subway. When an animation whose parent object is named "Element1" stops
 * while the trap is Trapped, it plays the subway's start animation. On every state change it
 * updates PlayerController.IsInSubway.
 */
using App.Game.Subway;
using IxneTro;
using UnityEngine;

namespace App.Game.Actions.Traps 
{
	public class SubwayTrapController : TrapController 
	{
#region Member Variables

		[System.NonSerialized] protected Subway.Subway m_Subway;
		[System.NonSerialized] protected Transform m_Transform;
	
#endregion

#region Properties
	
		protected Transform Transform
		{
			get
			{
				m_Transform = m_Transform ?? GetComponent<Transform>();
				return m_Transform;
			}
		}

		protected Subway.Subway Subway
		{
			get
			{
				m_Subway = m_Subway ?? GetComponentInParent<Subway.Subway>();
				return m_Subway;
			}
		}
	
#endregion

#region Public Methods

		public override void OnMeshAnimatorStop(MeshAnimator animator)
		{
			if (animator.transform.parent.name == "Element1" && State == TrapState.Trapped)
			{
				this.Subway.EnableStartAnimation();
			}
			base.OnMeshAnimatorStop(animator);
		}

		public override void OnStateDidChange()
		{
			base.OnStateDidChange();
			// The player counts as in the subway while the trap is Trapped, and also after it is
			// Done for as long as the player itself is still Trapped.
			PlayerController.IsInSubway = State == TrapState.Trapped || (State == TrapState.Done && PlayerController.State == Players.PlayerState.Trapped);
		}

#endregion
	}
}
