using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System;
using IxneTro;
using UnityEngine;
using JalteTra;
using App.Game.Actions.Traps;

namespace App.Game.Actions.Concrete.CarrotCopter
{
	public class CarrotCopterController : TrapController
	{
		[NonSerialized] protected Transform m_Transform;
		[NonSerialized] protected CopterCaveBase m_CopterCaveBase;

		protected Transform Transform
		{
			get
			{
				m_Transform = m_Transform ?? GetComponent<Transform>();
				return m_Transform;
			}
		}
		
		protected CopterCaveBase CopterCaveBase
		{
			get
			{
				m_CopterCaveBase = m_CopterCaveBase ?? GetComponentInChildren<CopterCaveBase>();
				return m_CopterCaveBase;
			}
		}

		/// <summary>
		/// Duplicate of being trapped - When the player is picked up onto the carrot that they
		/// were trapped on, they have exited the carrot copter
		/// </summary>
		public virtual void PlayerHasExitedCarrotCopter()
		{
			// call trap method
			base.Done();
		}
		
		public override void Trap()
		{
			base.Trap();
			
			// Notify player that they are a part of this carrot copter
			PlayerController.CarrotCopterController = this;
		}
		
		public override void Done()
		{
			CopterCaveBase.GreenLightOn();
			
			MeshSet.Each(element => {
				element.Toggle(false);
            });
		}
		
		public override void Update()
		{
			base.Update();

			if (State == TrapState.Done && 
				Flow.Current &&
			    Flow.Current.DoneAnimator != null && 
				Flow.Current.DoneAnimator.IsComplete) {
				Idle();
			}
		}
	}
}
