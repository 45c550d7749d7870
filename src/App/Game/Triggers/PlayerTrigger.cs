/*
 * Counts the colliders tagged Player inside the trigger volumes whose PlayerTriggerAdaptor
 * forwards to it, and tells its delegate only on the edges. OnPlayerEnter fires when the count
 * goes from 0 to 1 and OnPlayerExit when it returns to 0, while OnPlayerStay is passed on for
 * every stay message.
 */
using UnityEngine;
using System;

namespace App.Game.Triggers
{
	public class PlayerTrigger : MonoBehaviour
	{
		public IPlayerTriggerDelegate Delegate { get; set; }
		public bool IsColliding { get { return CollidingCount > 0; } }
		public int CollidingCount { get; protected set; }	
		
		public void Awake()
		{
			CollidingCount = 0;
		}

		public void Start()
		{
			// Makes this object's own box and sphere colliders triggers, so they raise trigger
			// messages instead of blocking.
			if(GetComponent<BoxCollider>())
			{
				GetComponent<BoxCollider>().isTrigger = true;
			}
			
			if(GetComponent<SphereCollider>())
			{
				GetComponent<SphereCollider>().isTrigger = true;
			}
		}
		
		public void OnAdaptorEnter(PlayerTriggerAdaptor adaptor, Collider collider)
		{
			if (IsPlayer(collider))
			{
				bool wasColliding = IsColliding;
				
				// Example: two player colliders entering give a count of 2 but only one
				// OnPlayerEnter; the delegate hears of the exit only after both have left.
				CollidingCount ++;
				
				bool isColliding = IsColliding;
				
				if (!wasColliding && isColliding && Delegate != null)
				{
					Delegate.OnPlayerEnter(this, collider);
				}
			}
		}
		
		public void OnAdaptorStay(PlayerTriggerAdaptor adaptor, Collider collider)
		{
			if (IsPlayer(collider) && Delegate != null)
			{
				Delegate.OnPlayerStay(this, collider);
			}
		}
		
		public void OnAdaptorExit(PlayerTriggerAdaptor adaptor, Collider collider)
		{
			if (IsPlayer (collider))
			{
				bool wasColliding = IsColliding;
				
				CollidingCount --;
				
				bool isColliding = IsColliding;
				
				if (wasColliding && !isColliding && Delegate != null)
				{
					Delegate.OnPlayerExit(this, collider);
				}
			}
		}
	
		public bool IsPlayer(Collider collider)
		{
			return collider.tag == "Player";
		}
	}
}
