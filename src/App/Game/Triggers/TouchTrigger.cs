/*
 * Turns single touches on its collider into delegate calls. While enabled it is registered with
 * the TouchDispatcher. It takes a touch that begins over a child box or sphere collider if the
 * delegate accepts it, then forwards the move, end and cancel events for that touch only. Only one
 * touch is held at a time, and Touch is cleared again on end or cancel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace App.Game.Triggers
{
	using PelneTra;

	public class TouchTrigger : MonoBehaviour, ISingleTouchObserver
	{
#region ISingleTouchObserver
		
		public bool OnTouchBegan(Touch touch)
		{
			// Returns true and stores the touch only when no touch is held, the hit test passes
			// and the delegate accepts; the delegate is asked last, so it sees only hits.
			if (Touch == null && HitTest(touch) && Delegate != null && Delegate.OnTouchBegan(this, touch))
			{
				Touch = touch;	
				return true;
			}
			return false;
		}
		
		public void OnTouchMoved(Touch touch)
		{
			if (Touch == touch && Delegate != null)
			{
				Delegate.OnTouchMoved(this, touch);
			}
		}

		public void OnTouchEnded(Touch touch)
		{
			if (Touch == touch)
			{			
				if (Delegate != null)
				{
					Delegate.OnTouchEnded(this, touch);	
				}
				// Cleared after the delegate call, so the delegate can still read Touch during
				// OnTouchEnded.
				Touch = null;
			}
		}
		
		public void OnTouchCancelled(Touch touch)
		{
			if (Touch == touch)
			{
				if (Delegate != null)
				{
					Delegate.OnTouchCancelled(this, touch);	
				}
				Touch = null;
			}
		}
		
#endregion

#region Member Variables

		[NonSerialized] protected GameController m_GameController;

#endregion
		
#region Editor Variables

		[SerializeField] private int _priority;
		[SerializeField] private bool _swallowsTouches;

#endregion
		
#region Monobehaviours

		/// <summary>
		/// Defaults for a new component; Unity then overwrites the serialized fields with the saved
		/// inspector values.
		/// </summary>
		public TouchTrigger()
		{
			_priority = 0;
			_swallowsTouches = true;
		}

		protected void OnEnable()
		{
			if (TouchDispatcher.Instance)
			{
				// Priority and SwallowTouches are read only here, so changing them takes effect on
				// the next enable.
				TouchDispatcher.Instance.Add(this, this.Priority, this.SwallowTouches);
			}
		}
		
		protected void OnDisable()
		{
			if (TouchDispatcher.Instance)
			{
				TouchDispatcher.Instance.Remove(this);
			}
		}

#endregion
		
#region Properties

		public ITouchTriggerDelegate Delegate { get; set; }

		public GameController GameController
		{
			get
			{
				if (m_GameController == null)
				{
					m_GameController = GetComponentInParent<GameController>();
				}
				return m_GameController;
			}
		}

		public bool IsTouching { get { return Touch != null; } }
		public int Priority { get { return _priority; } set { _priority = value; } }	
		public bool SwallowTouches { get { return _swallowsTouches; } set { _swallowsTouches = value; } }
		public Touch Touch {get; protected set;}

#endregion
		
#region Methods
			
		public bool HitTest(Touch touch)
		{
			Camera camera = this.GameController.CameraController.Camera;
			
			// Tests the first BoxCollider and the first SphereCollider found on this object or its
			// children; a hit on either counts.
			bool boxHit = Game.HitTest(this.GetComponentInChildren<BoxCollider>(), camera, touch.Position);
			bool sphereHit = Game.HitTest(this.GetComponentInChildren<SphereCollider>(), camera, touch.Position);
			return boxHit || sphereHit;
		}

		public bool IsPlayer(Collider collider)
		{
			return collider.tag == "Player";
		}
		
#endregion
	}
}
