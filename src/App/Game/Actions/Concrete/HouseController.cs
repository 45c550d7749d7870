/*
 * Jumps a house trap straight to its done state. It activates the done key on its MeshSet and
 * stops each animator on its last frame, logging when the done animator is disabled.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using IxneTro;
using UnityEngine;
using JalteTra;
using App.Game.Actions.Traps;

namespace App.Game.Actions.Concrete
{
	public class HouseController : TrapController
	{
		public void FastForwardDone()
		{			
			State = TrapState.Done;

			if (MeshSet == null) {
				return;
			}
			
			if (Flow.Current == null || Flow.Current.DoneAnimator == null) {
				return;
			}
			
			if (!Flow.Current.DoneAnimator.enabled) {
				Debug.Log(string.Format("{0}: Done animator is disabled", name));
			}
			
			MeshSet.Activate(Flow.Current.DoneKey, element => {
				if (element.Animator) {
					element.Animator.Stop(element.Animator.LastIndex);
				}
			});
		}
	}
}
