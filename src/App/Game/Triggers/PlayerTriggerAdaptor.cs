/*
 * Sits on a collider and forwards its trigger enter, stay and exit messages to the PlayerTrigger
 * on this object or its parents; if none is found, the messages are dropped.
 */
using UnityEngine;

namespace App.Game.Triggers
{
	public class PlayerTriggerAdaptor : MonoBehaviour
	{
		public PlayerTrigger PlayerTrigger { get; set; }

		public void Awake()
		{
			this.PlayerTrigger = GetComponentInParent<PlayerTrigger>();

			// Unity sends trigger messages only when one of the two colliders has a Rigidbody; a
			// kinematic one is added so physics does not move this object.
			Rigidbody rigidBody = GetComponent<Rigidbody>();

			if (rigidBody == null)
			{
				rigidBody = gameObject.AddComponent<Rigidbody>();
				rigidBody.isKinematic = true;
			}
		}

		public void OnTriggerEnter(Collider collider)
		{
			if (this.PlayerTrigger != null)
			{
				this.PlayerTrigger.OnAdaptorEnter(this, collider);
			}
		}
		
		public void OnTriggerStay(Collider collider)
		{
			if (this.PlayerTrigger != null)
			{
				this.PlayerTrigger.OnAdaptorStay(this, collider);
			}
		}
		
		public void OnTriggerExit(Collider collider)
		{
			if (this.PlayerTrigger != null)
			{
				this.PlayerTrigger.OnAdaptorExit(this, collider);
			}
		}
	}
}
