/*
 * A portal: the player goes into the next element of the "Disappear" flow and comes out at the
 * next element of the "Appear" flow. On each side camera and player snap to the element, are
 * trapped while its hit animation plays, are released at its exit frame (or its end) and wait
 * for its done animation; then the appear side follows, and the portal idles again. Each flow's
 * MeshSet holds its animations.
 */
using App.Game.Flows;
using App.Game.Triggers;
using IxneTro;
using PelneTra;

namespace App.Game.Actions.Portals {
	/// <summary>
	/// Runs a portal as a state machine over PortalState. Update, only while Idle, preloads the
	/// next element of both flows and starts a crossing when the next disappear element is loaded
	/// and colliding or touching. Snap hands Trap to ActionSnap as its callback, and the animator
	/// frame and stop callbacks then move the state through Release, Done and Continue. Current and
	/// the MeshSet in use switch between the two flows depending on whether the state lies in the
	/// appear range. Awake must find both flows before Start wires the delegates and idles.
	/// </summary>
	public class PortalController : ActionController<PortalState>, ITouchTriggerDelegate {
		public Flow DisappearFlow { get; private set; }
		public MeshSet DisappearMeshSet { get; private set; }
		public Flow AppearFlow { get; private set; }
		public MeshSet AppearMeshSet { get; private set; }

		/// <summary>
		/// Relies on the appear states forming one contiguous range in PortalState, from AppearSnap
		/// to AppearDone; a state added inside or outside that range changes which flow Current
		/// reads.
		/// </summary>
		protected bool IsAppearing {
			get { return State >= PortalState.AppearSnap && State <= PortalState.AppearDone; }
		}

		/// <summary>
		/// Every step (snap, trap, release, done) reads its element through this, so a flow must
		/// already have been advanced before the state moves to its side.
		/// </summary>
		protected FlowElement Current {
			get { return IsAppearing ? AppearFlow.Current : DisappearFlow.Current; }
		}

		#region Interface

		public virtual void Idle() {
			State = PortalState.Idle;

			DisappearFlow.RewindUnlessNextExists();
			AppearFlow.RewindUnlessNextExists();
			Play(DisappearMeshSet, "Idle");
			Play(AppearMeshSet, "Idle");
		}

		protected void Snap(PortalState state) {
			State = state;

			ActionSnap actionSnap = GetComponent<ActionSnap>();
			// ActionSnap is given Trap as its callback, and the camera and player snaps report to
			// its CameraComplete and PlayerComplete, so trapping waits on ActionSnap rather than
			// running here.
			actionSnap.Reset(Trap);

			CameraController.Snap(Current.CameraBlocking, actionSnap.CameraComplete);
			PlayerController.Snap(Current.PlayerBlocking, actionSnap.PlayerComplete);
		}

		protected void Trap() {
			State = IsAppearing ? PortalState.AppearTrapped : PortalState.DisappearTrapped;

			CameraController.Trap(Current.CameraBlocking);
			PlayerController.Trap(Current.PlayerBlocking);

			// The hit animator's frames and stop come back through OnMeshAnimatorFrame and
			// OnMeshAnimatorStop because Start made this controller its delegate.
			Play(IsAppearing ? AppearMeshSet : DisappearMeshSet, Current.HitKey);
		}

		protected void Release() {
			State = IsAppearing ? PortalState.AppearReleased : PortalState.DisappearReleased;

			CameraController.Release(Current.CameraBlocking);
			PlayerController.Release(Current.PlayerBlocking);
		}

		protected void Done() {
			State = IsAppearing ? PortalState.AppearDone : PortalState.DisappearDone;

			// An element with no done animator skips the wait and continues at once, so the appear
			// side or idle follows within this same call.
			if (Current.DoneAnimator) {
				Play(IsAppearing ? AppearMeshSet : DisappearMeshSet, Current.DoneKey);
			}
			else {
				Continue();
			}
		}

		protected void Continue() {
			if (State == PortalState.DisappearDone) {
				// The appear flow is advanced before the snap, so Current already reads the appear
				// element once the state is AppearSnap.
				AppearFlow.Advance();
				Snap(PortalState.AppearSnap);
			}
			else {
				Idle();
			}
		}

		protected void Play(MeshSet meshSet, string key) {
			meshSet.Activate(key, (MeshSetElement e) => {
				// Animators that are already playing are left running, so calling Idle again does
				// not reset a looping idle.
				if (e.Animator && !e.Animator.IsPlaying) {
					e.Animator.Play();
				}
			});
		}

		protected void Load(FlowElement element) {
			// A null, loaded or loading element is skipped, so calling this on every idle frame
			// requests each load only once.
			if (element != null && !element.IsLoaded && !element.IsLoading) {
				element.Load();
			}
		}

		protected Flow FindFlow(string name) {
			// Searches inactive children too and returns the first flow with exactly this name;
			// Awake uses the result without a null check, so both named flows must exist.
			foreach (Flow flow in GetComponentsInChildren<Flow>(true)) {
				if (flow.name == name) {
					return flow;
				}
			}
			return null;
		}

		#endregion

		#region IActionControllerDelegate

		public override void OnMeshAnimatorFrame(MeshAnimator animator) {
			base.OnMeshAnimatorFrame(animator);

			// Release fires on the hit animator's exit frame, or, when ExitFrame is negative, on
			// completion. Completion raises no frame callback, so that case is reached only
			// through OnMeshAnimatorStop.
			bool isTrapped = State == PortalState.DisappearTrapped || State == PortalState.AppearTrapped;
			if (isTrapped && animator == Current.HitAnimator) {
				if (animator.CurrentFrame == Current.ExitFrame || (animator.IsComplete && Current.ExitFrame < 0)) {
					Release();
				}
			}
		}

		public override void OnMeshAnimatorStop(MeshAnimator animator) {
			// The frame check runs first so that a hit with no exit frame is released on its stop
			// and then reaches Done below in the same call.
			OnMeshAnimatorFrame(animator);

			bool isReleased = State == PortalState.DisappearReleased || State == PortalState.AppearReleased;
			bool isDone = State == PortalState.DisappearDone || State == PortalState.AppearDone;
			// Done requires the hit animator to be complete, so a hit halted by a plain Stop()
			// does not end the crossing.
			if (isReleased && animator == Current.HitAnimator && animator.IsComplete) {
				Done();
			}
			else if (isDone && animator == Current.DoneAnimator) {
				Continue();
			}
		}

		#endregion

		#region ITouchTriggerDelegate

		public bool OnTouchBegan(TouchTrigger trigger, Touch touch) {
			FlowElement next = DisappearFlow.Next;
			// A touch is accepted only on a trigger inside the next disappear element, and only
			// while idle, with that element loaded and the player allowed to snap.
			return State == PortalState.Idle && next != null && next.IsLoaded && PlayerController.IsAllowedToSnap && trigger.GetComponentInParent<FlowElement>() == next;
		}

		public void OnTouchMoved(TouchTrigger trigger, Touch touch) {
		}

		public void OnTouchEnded(TouchTrigger trigger, Touch touch) {
		}

		public void OnTouchCancelled(TouchTrigger trigger, Touch touch) {
		}

		#endregion

		#region MonoBehaviour

		public virtual void Awake() {
			DisappearFlow = FindFlow("Disappear");
			DisappearMeshSet = DisappearFlow.GetComponent<MeshSet>();
			AppearFlow = FindFlow("Appear");
			AppearMeshSet = AppearFlow.GetComponent<MeshSet>();
		}

		public override void Start() {
			base.Start();

			foreach (MeshSet meshSet in new MeshSet[] { DisappearMeshSet, AppearMeshSet }) {
				meshSet.Each((MeshSetElement e) => {
					if (e.Animator) {
						e.Animator.Delegate = this;
					}
				});
			}

			// Snap fetches ActionSnap with GetComponent, so one is added here when the object has
			// none.
			if (GetComponent<ActionSnap>() == null) {
				gameObject.AddComponent<ActionSnap>();
			}

			// Only the disappear flow's touch triggers report here; the appear side is reached
			// only through Continue.
			foreach (TouchTrigger touchTrigger in DisappearFlow.GetComponentsInChildren<TouchTrigger>(true)) {
				touchTrigger.Delegate = this;
			}

			Idle();
		}

		public override void Update() {
			base.Update();

			// Loading and the start check run only while idle, so a crossing already under way
			// cannot start another.
			if (State != PortalState.Idle) {
				return;
			}

			Load(DisappearFlow.Next);
			Load(AppearFlow.Next);

			FlowElement next = DisappearFlow.Next;
			if (PlayerController.IsAllowedToSnap && next != null && next.IsLoaded && (next.IsColliding || next.IsTouching)) {
				DisappearFlow.Advance();
				Snap(PortalState.DisappearSnap);
			}
		}

		#endregion
	}
}
