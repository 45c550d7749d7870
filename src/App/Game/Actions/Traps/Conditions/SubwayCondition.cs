/*
 * Gates a trap's flow on the subway. When the trap is Done and the next flow element is loaded, a
 * touch while the subway is Stopped, or once it stops, halts the subway and sets a flag. The next
 * Apply call then advances the flow and calls Trap. With no next element, Apply idles the trap
 * once the current element has no player colliding or touching.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelneTra;
using App.Game.Flows;
using App.Game.Subway;

namespace App.Game.Actions.Traps.Conditions
{
	public class SubwayCondition : ContinueCondition, ISingleTouchObserver
	{
#region Member Variables

		/// <summary>
		/// When true, a flagged advance also waits for the current element's DoneAnimator to stop
		/// playing; see CheckDoneHasStopped.
		/// </summary>
		public bool m_WaitUntilDoneStopped = false;
		/// <summary>
		/// Set by a touch, either directly or through WaitUntilStopped, and cleared in Apply once
		/// the flow advances; it links touch input to the per-call Apply check.
		/// </summary>
		private bool m_ShouldAdvanceFlow = false;
		private TrapController m_Trap;
		protected Subway.Subway m_Subway;
		
#endregion

#region Properties

		protected Subway.Subway Subway
		{
			get
			{
				// Cached on first access; it searches everything under the scene root, so the
				// first Subway found there is the one used.
				m_Subway = m_Subway ?? transform.root.GetComponentInChildren<Subway.Subway>();
				return m_Subway;
			}
		}
		
		protected bool SubwayStopped
		{
			get
			{
				if (this.Subway.State == App.Game.Subway.Subway.SubwayState.Stopped)
				{
					return true;
				}
				return false;
			}
		}
		
#endregion

#region Public Methods
		
		public override bool Apply(TrapController trap)
		{
			if (m_Trap == null)
			{
				m_Trap = trap;
			}
			if(trap.State == TrapState.Done)
			{
				FlowElement currentElement = trap.Flow.Current;
				FlowElement nextElement = trap.Flow.Next;
				if(nextElement != null)
				{
					if(nextElement.IsLoaded)
					{
						// With no current element the flow advances without a touch; otherwise a
						// touch must first have set m_ShouldAdvanceFlow.
						if(currentElement == null || m_ShouldAdvanceFlow) 
						{
							if(CheckDoneHasStopped(currentElement))
							{
								// The flag is cleared before advancing, so the following element
								// needs a touch of its own.
								m_ShouldAdvanceFlow = false;
								trap.Flow.Advance();
								trap.Trap();
								return true;
							}
						}
					}
				}
				else if(currentElement == null || !(currentElement.IsColliding || currentElement.IsTouching))
				{
					// Reached only when there is no next element: the trap idles once there is no
					// current element, or the current one has no player colliding with or touching
					// it.
					trap.Idle();
					return true;
				}
			}
			return false;
		}
		
#endregion
		
#region Protected Methods
		
		void Awake() 
		{
			// Takes the TrapController on this object or its parents, so touches can be checked
			// before Apply has ever run.
			m_Trap = GetComponentInParent<TrapController>();
		}
		
		void OnEnable()
		{
			if (TouchDispatcher.Instance)
			{
				// Registers with priority 1 and swallowing on; OnDisable removes it, so a disabled
				// condition receives no touches.
				TouchDispatcher.Instance.Add(this,1,true);
			}
		}
		
		void OnDisable() 
		{
			if (TouchDispatcher.Instance)
			{
				TouchDispatcher.Instance.Remove(this);
			}
		}

		/// <summary>
		/// A touch counts only while the trap is Done and the next element is loaded. If the subway
		/// is already Stopped, it is halted at once and true is returned. If it is still running,
		/// WaitUntilStopped halts it later and false is returned.
		/// </summary>
		public bool OnTouchBegan(Touch touch)
		{
			if (SubwayStopped && m_Trap != null && m_Trap.State == TrapState.Done && m_Trap.Flow.Next != null && m_Trap.Flow.Next.IsLoaded)
			{
				this.Subway.StopMoving();
				m_ShouldAdvanceFlow = true;
				return true;
			}
			else if (!SubwayStopped && m_Trap.State == TrapState.Done && m_Trap.Flow.Next != null && m_Trap.Flow.Next.IsLoaded)
			{
				StartCoroutine(WaitUntilStopped());
				return false;
			}
			return false;
		}
		public void OnTouchMoved(Touch touch) {}
		public void OnTouchEnded(Touch touch) {}
		public void OnTouchCancelled(Touch touch) {}

		/// <summary>
		/// Polls once per frame until the subway reaches Stopped, then halts it and sets the flag.
		/// StopMoving sets Idle, which stops WaitingForStop, so the subway does not restart from
		/// this station on its own.
		/// </summary>
		protected IEnumerator WaitUntilStopped()
		{
			while (true)
			{
				if (SubwayStopped)
				{
					this.Subway.StopMoving();
					m_ShouldAdvanceFlow = true;
					break;
				}
				else
				{
					yield return null;
				}
			}
		}	
		
		/// <summary>
		/// Returns false only when waiting is enabled and the element exists with a DoneAnimator
		/// still playing; a missing element or animator counts as stopped.
		/// </summary>
		private bool CheckDoneHasStopped(FlowElement element)
		{
			if(!m_WaitUntilDoneStopped)
				return true;
			
			if(!element || !element.DoneAnimator || !element.DoneAnimator.IsPlaying)
				return true;			

			return false;
		}

		/// <summary>
		/// True from the touch that requests an advance until Apply performs it, and only when the
		/// done-animator wait is enabled.
		/// </summary>
		public bool IsWaitingUntilDoneStopped
		{
			get
			{
				return m_WaitUntilDoneStopped && m_ShouldAdvanceFlow;
			}
		}

#endregion
	}
}
