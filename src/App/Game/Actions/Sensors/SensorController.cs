/*
 * A sensor reacts when the player flies into one of its flow's player triggers: while idle and
 * enabled it advances its flow and plays the element's hit animation, then its done animation if
 * it has one, then idles again. Appear, idle, hit and done meshes come from the flow's MeshSet.
 */
using App.Game.Flows;
using App.Game.Triggers;
using IxneTro;
using UnityEngine;

namespace App.Game.Actions.Sensors {
	/// <summary>
	/// Moves through SensorState. Start plays Appear when the MeshSet has an "Appear" animator and
	/// idles otherwise. A player entering any trigger under the flow calls Hit while the sensor is
	/// idle and enabled. The hit animator's stop sets Done, and the state-change hook then plays
	/// the done key or idles; the done animator's stop idles again. Awake caches the animators that
	/// these state checks compare against.
	/// </summary>
	public class SensorController : ActionController<SensorState>, IPlayerTriggerDelegate {
		/// <summary>
		/// Read by Awake and Idle; a subclass that changes it must also refresh IdleAnimator.
		/// </summary>
		protected string m_IdleKey = "Idle";

		public Flow Flow { get; private set; }
		public MeshSet MeshSet { get; private set; }
		public MeshAnimator AppearAnimator { get; protected set; }
		public MeshAnimator IdleAnimator { get; protected set; }

		#region Interface

		public virtual void Hit() {
			// After the last element the flow is rewound before advancing, so repeated hits cycle
			// through the elements.
			if (Flow.Next == null) {
				Flow.Rewind();
			}
			Flow.Advance();

			State = SensorState.Hit;
			Play(Flow.Current.HitKey);
		}

		public virtual void Idle() {
			State = SensorState.Idle;

			if (MeshSet != null) {
				MeshSet.Activate(m_IdleKey, (MeshSetElement e) => {
					if (e.Animator && !e.Animator.IsPlaying) {
						e.Animator.Play();
					}
				});
			}
		}

		protected void Appear() {
			State = SensorState.Appear;
			Play("Appear");
		}

		protected void Play(string key) {
			if (MeshSet != null) {
				MeshSet.Activate(key, (MeshSetElement e) => {
					if (e.Animator) {
						// Unlike Idle, this restarts every activated animator from frame 0, so a
						// repeated hit plays from its start.
						e.Animator.Play(0);
					}
				});
			}
		}

		#endregion

		#region IActionControllerDelegate

		public override void OnStateDidChange() {
			base.OnStateDidChange();

			// Setting State to Done from OnMeshAnimatorStop lands here; an element with no done
			// animator goes straight back to Idle.
			if (State == SensorState.Done) {
				if (Flow.Current != null && Flow.Current.DoneAnimator) {
					Play(Flow.Current.DoneKey);
				}
				else {
					Idle();
				}
			}
		}

		public override void OnMeshAnimatorStop(MeshAnimator animator) {
			base.OnMeshAnimatorStop(animator);

			// Each branch matches a specific animator, so stops from any other animator, such as
			// the idle loop, leave the state unchanged.
			if (State == SensorState.Appear && animator == AppearAnimator) {
				Idle();
			}
			else if (State == SensorState.Hit && Flow.Current != null && animator == Flow.Current.HitAnimator) {
				State = SensorState.Done;
			}
			else if (State == SensorState.Done && Flow.Current != null && animator == Flow.Current.DoneAnimator) {
				Idle();
			}
		}

		#endregion

		#region IPlayerTriggerDelegate

		public void OnPlayerEnter(PlayerTrigger trigger, Collider collider) {
			// Outside Idle, entries are ignored, so entering again during a hit or done animation
			// does nothing.
			if (State == SensorState.Idle && enabled) {
				Hit();
			}
		}

		public void OnPlayerStay(PlayerTrigger trigger, Collider collider) {
		}

		public void OnPlayerExit(PlayerTrigger trigger, Collider collider) {
		}

		#endregion

		#region MonoBehaviour

		public virtual void Awake() {
			Flow = GetComponentInChildren<Flow>();
			MeshSet = Flow ? Flow.GetComponent<MeshSet>() : null;
			AppearAnimator = MeshSet ? MeshSet.FindAnimator("Appear") : null;
			IdleAnimator = MeshSet ? MeshSet.FindAnimator(m_IdleKey) : null;
		}

		public override void Start() {
			base.Start();

			// Assumes Awake found a Flow; every player trigger under it, active or not, reports to
			// this controller.
			foreach (PlayerTrigger trigger in Flow.GetComponentsInChildren<PlayerTrigger>(true)) {
				trigger.Delegate = this;
			}

			if (AppearAnimator) {
				Appear();
			}
			else {
				Idle();
			}
		}

		#endregion
	}
}
