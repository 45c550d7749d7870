/*
 * Steps a Done trap through its flow and idles it after the last element. A touch that begins
 * while the next element is loaded sets m_ShouldAdvanceFlow. Apply then advances the flow and
 * re-traps, optionally waiting for the current element's done animation to stop. With no next
 * element, the trap idles once the current element is absent or untouched.
 */
using PelneTra;
using UnityEngine;

namespace App.Game.Actions.Traps.Conditions {
	public class IdleWhenLastElementNotTriggeredCondition : ContinueCondition, ISingleTouchObserver {
		/// <summary>
		/// When true, a queued advance waits until the current element's DoneAnimator stops
		/// playing.
		/// </summary>
		public bool m_WaitUntilDoneStopped = false;
		private bool m_ShouldAdvanceFlow = false;
		private TrapController m_Trap;

		public bool IsWaitingUntilDoneStopped {
			get {
				return m_WaitUntilDoneStopped && m_ShouldAdvanceFlow;
			}
		}

		public override bool Apply(TrapController trap) {
			// Covers a condition whose Awake found no parent TrapController.
			if (m_Trap == null) {
				m_Trap = trap;
			}

			if (trap.State == TrapState.Done) {
				var currElement = trap.Flow.Current;
				var nextElement = trap.Flow.Next;

				if (nextElement != null) {
					if (nextElement.IsLoaded) {
						// A missing current element advances without a touch; otherwise a queued
						// touch is required.
						if (currElement == null || m_ShouldAdvanceFlow) {
							if (CheckDoneHasStopped(currElement)) {
								// The flag is cleared only here, so a queued touch stays pending
								// until an advance actually happens.
								m_ShouldAdvanceFlow = false;
								trap.Flow.Advance();
								trap.Trap();
								return true;
							}
						}
					}
				} else if(currElement == null || (!currElement.IsColliding && !currElement.IsTouching)) {
					trap.Idle();
					return true;
				}
			}
			return false;
		}

		private void Awake() {
			m_Trap = this.GetComponentInParent<TrapController>();
		}

		private void OnEnable() {
			if (TouchDispatcher.Instance) {
				TouchDispatcher.Instance.Add(this);
			}
		}

		private void OnDisable() {
			if (TouchDispatcher.Instance) {
				TouchDispatcher.Instance.Remove(this);
			}
		}

		public bool OnTouchBegan(Touch touch) {
			if (m_Trap != null && m_Trap.State == TrapState.Done && m_Trap.Flow.Next != null && m_Trap.Flow.Next.IsLoaded) {
				m_ShouldAdvanceFlow = true;
				return true;
			}
			return false;
		}

		public void OnTouchMoved(Touch touch) {
		}

		public void OnTouchEnded(Touch touch) {
		}

		public void OnTouchCancelled(Touch touch) {
		}

		private bool CheckDoneHasStopped(App.Game.Flows.FlowElement element) {
			return !m_WaitUntilDoneStopped || (!element || !element.DoneAnimator || !element.DoneAnimator.IsPlaying);
		}
	}
}
