/*
 * Base for rules that free a trapped player. It is also a touch observer that lets a touch on the
 * trap start that release. OnTouchBegan claims one touch at a time, and only while both trap and
 * player are Trapped and the touch lands near the current element's PlayerBlocking point.
 * Subclasses decide when to release. On an early release they turn on m_ForwardTouches, so the
 * rest of the held touch reaches the player controller. Ending or cancelling the touch clears the
 * touch and the forwarding.
 */
using App.Game.Players;
using PelneTra;
using UnityEngine;

namespace App.Game.Actions.Traps.Conditions {
	public abstract class ReleaseCondition : Condition, ISingleTouchObserver {
		protected Camera m_Camera;
		/// <summary>
		/// Off until a subclass releases early; cleared again when the held touch ends or is
		/// cancelled.
		/// </summary>
		protected bool m_ForwardTouches = false;
		protected PlayerController m_PlayerController;
		protected Touch m_Touch;
		protected TrapController m_TrapController;

		// Touch handlers

		public bool OnTouchBegan(Touch touch) {
			// Only one touch is held at a time; later touches are refused until it ends.
			if (m_Touch != null) {
				return false;
			}

			if (m_TrapController == null || m_TrapController.State != TrapState.Trapped) {
				return false;
			}

			if (m_PlayerController == null || m_PlayerController.State != PlayerState.Trapped) {
				return false;
			}

			if (!HitTest(touch)) {
				return false;
			}

			m_ForwardTouches = false;
			m_Touch = touch;
			return true;
		}


		public void OnTouchMoved(Touch touch) {
			if (m_PlayerController && m_ForwardTouches) {
				m_PlayerController.OnTouchMoved(touch);
			}
		}

		public void OnTouchEnded(Touch touch) {
			if (m_PlayerController && m_ForwardTouches) {
				m_PlayerController.OnTouchEnded(touch);
			}
			m_ForwardTouches = false;
			m_Touch = null;
		}

		public void OnTouchCancelled(Touch touch) {
			if (m_PlayerController && m_ForwardTouches) {
				m_PlayerController.OnTouchCancelled(touch);
			}
			m_ForwardTouches = false;
			m_Touch = null;
		}

		// Helpers

		/// <summary>
		/// A local Start method is needed because the action's objects are being
		/// activated and deactivated, so we need a specific hook to reset things
		/// when that action is loaded.
		/// </summary>
		protected void Start() {
			m_Camera = this.GetComponentInParent<GameController>().CameraController.Camera;
			m_PlayerController = this.GetComponentInParent<GameController>().PlayerController;
			m_Touch = null;
			m_TrapController = this.GetComponentInParent<TrapController>();
		}

		protected void OnEnable() {
			if (TouchDispatcher.Instance) {
				// Registers with priority -1, while the other conditions here call Add without a
				// priority.
				TouchDispatcher.Instance.Add(this, -1);
			}
		}

		protected void OnDisable() {
			if (TouchDispatcher.Instance) {
				TouchDispatcher.Instance.Remove(this);
			}
		}

		protected bool HitTest(Touch touch) {
			if (!m_TrapController) {
				return false;
			}
			if (!m_TrapController.Flow) {
				return false;
			}
			if (!m_TrapController.Flow.Current) {
				return false;
			}
			if (!m_TrapController.Flow.Current.PlayerBlocking) {
				return false;
			}
			Vector3 blockingLocation = m_TrapController.Flow.Current.PlayerBlocking.OutPosition;
			Vector3 touchLocation = ScreenToWorld(touch.Position);
			Vector3 initialDist = blockingLocation - touchLocation;
			// Only the offset in the screen plane counts; depth is discarded.
			initialDist.z = 0f;

			// The threshold is 1.5 times the player's capsule radius. With radius 0.4 the limit is
			// 0.6: a touch 0.5 away hits and one 0.7 away misses.
			return initialDist.magnitude < m_PlayerController.GetComponent<CapsuleCollider>().radius * 1.5f;
		}

		private Vector3 ScreenToWorld(Vector3 point) {
			return m_Camera.ScreenToWorldPoint(new Vector3(point.x, point.y, -m_Camera.GetComponent<Transform>().position.z));
		}
	}
}
