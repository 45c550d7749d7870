/*
 * Callbacks for a collider entering, staying in or leaving a PlayerTrigger, each passing both the
 * trigger and the collider.
 */
using UnityEngine;

namespace App.Game.Triggers
{

	public interface IPlayerTriggerDelegate
	{

		void OnPlayerEnter(PlayerTrigger trigger, Collider collider);
		void OnPlayerStay(PlayerTrigger trigger, Collider collider);
		void OnPlayerExit(PlayerTrigger trigger, Collider collider);

	}

}
