/*
 * Makes a pigeon take off and fly away when it is touched or its trigger is entered, then reset it
 * out of sight so it can be disturbed again. Start builds one FlyAway iterator and registers this
 * object as delegate of both the touch trigger and the mesh animator. The first trigger or touch
 * steps that iterator by hand through its take-off setup; when the animator reports the last
 * take-off frame, the same iterator is handed to StartCoroutine to continue the climb. Once the
 * pigeon is above the screen, Reset parks it at its start position with an invisible material and
 * a fresh iterator, and only returns it to Idle after its renderer stops being visible.
 */
using App.Game.Triggers;
using IxneTro;
using System.Collections;
using UnityEngine;

namespace App.Game.Actions.Concrete {
	
	public class PigeonFlyAway : MonoBehaviour, IMeshAnimatorDelegate, ITouchTriggerDelegate {

		[SerializeField] protected FlightDirection m_FlightDirection;

		[SerializeField] protected MeshAnimationAsset m_TakeOff;
		[SerializeField] protected MeshAnimationAsset m_FlightLoop;
		[SerializeField] protected MeshAnimationAsset m_Idle;
		[SerializeField] protected Material m_NormalMaterial;
		[SerializeField] protected Material m_InvisibleMaterial;

		[System.NonSerialized] protected Transform m_Transform;
		[System.NonSerialized] protected TouchTrigger m_TouchTrigger;
		[System.NonSerialized] protected MeshAnimator m_MeshAnimator;
		[System.NonSerialized] protected Wrap m_Wrap;
		[System.NonSerialized] protected WrapController m_WrapController;
		[System.NonSerialized] protected PigeonPoop m_PigeonPoop;
		[System.NonSerialized] protected JalteTra.AudioSet m_AudioSet;

		protected enum FlightDirection {
			Left,
			Right
		}
		protected enum PigeonState {
			Idle,
			FlyingAway
		}

		/// <summary>
		/// Idle is the only state in which a touch or trigger starts a flight, so a pigeon already
		/// flying, or waiting to become visible again, ignores further input.
		/// </summary>
		protected PigeonState State { get; set; }
		protected Transform Transform {
			get {
				m_Transform = m_Transform ?? GetComponent<Transform>();
				return m_Transform;
			}
		}
		protected MeshAnimator MeshAnimator {
			get {
				m_MeshAnimator = m_MeshAnimator ?? GetComponent<MeshAnimator>();
				return m_MeshAnimator;
			}
		}
		protected TouchTrigger TouchTrigger {
			get {
				m_TouchTrigger = m_TouchTrigger ?? GetComponent<TouchTrigger>();
				return m_TouchTrigger;
			}
		}
		protected Wrap Wrap {
			get {
				m_Wrap = m_Wrap ?? GetComponent<Wrap>();
				return m_Wrap;
			}
		}
		/// <summary>
		/// Shared between the input handlers, the animator callback and Reset: input runs it to its
		/// first yield, the animator callback resumes it as a coroutine, and Reset replaces it with
		/// a new iterator for the next flight.
		/// </summary>
		protected IEnumerator FlyAwayCoroutine { get; set; }
		protected Vector3 StartPosition { get; set; }
		protected WrapController WrapController {
			get {
				m_WrapController = m_WrapController ?? GetComponentInParent<WrapController>();
				return m_WrapController;
			}
		}
		protected PigeonPoop PigeonPoop {
			get {
				m_PigeonPoop = m_PigeonPoop ?? GetComponentInChildren<PigeonPoop>();
				return m_PigeonPoop;
			}
		}
		public JalteTra.AudioSet AudioSet {
			get {
				m_AudioSet = m_AudioSet ?? GetComponentInChildren<JalteTra.AudioSet>();
				return m_AudioSet;
			}
		}

		protected void Start() {
			State = PigeonState.Idle;
			FlyAwayCoroutine = FlyAway();
			StartPosition = Transform.position;
			TouchTrigger.Delegate = this;
			MeshAnimator.Delegate = this;
		}
		public void OnTriggerEnter() {

			if (State == PigeonState.Idle) {
				// Runs FlyAway only up to its first yield, which sets FlyingAway and starts the
				// take-off animation; the rest waits for OnMeshAnimatorFrame.
				FlyAwayCoroutine.MoveNext();
				if (PigeonPoop) {
					PigeonPoop.Poop();
				}
			}
		}
		public bool OnTouchBegan(TouchTrigger trigger, PelneTra.Touch touch) {

			if (State == PigeonState.Idle) {
				FlyAwayCoroutine.MoveNext();
				if (PigeonPoop) {
					PigeonPoop.Poop();
				}
			}
			return false;
		}
		public void OnTouchMoved(TouchTrigger trigger, PelneTra.Touch touch) {
		}
		public void OnTouchEnded(TouchTrigger trigger, PelneTra.Touch touch) {
		}
		public void OnTouchCancelled(TouchTrigger trigger, PelneTra.Touch touch) {
		}

		/// <summary>
		/// Resumes the flight once the take-off clip reaches its last frame. The Loop check
		/// excludes frames from the looping flight clip, which FlyAway sets to -1.
		/// </summary>
		public void OnMeshAnimatorFrame(MeshAnimator animator) {
			if (animator.Loop != -1 && animator.Animation == m_TakeOff && animator.CurrentFrame == animator.LastFrame) {
				StartCoroutine(FlyAwayCoroutine);
			}
		}
		public void OnMeshAnimatorPlay(MeshAnimator animator) {
		}
		public void OnMeshAnimatorStop(MeshAnimator animator) {
		}

		protected IEnumerator FlyAway() {

			float speed = 1.0f;

			State = PigeonState.FlyingAway;
			MeshAnimator.Animation = m_TakeOff;
			AudioSet.Play("Fly");
			MeshAnimator.Play();

			yield return null;

			MeshAnimator.Animation = m_FlightLoop;
			MeshAnimator.Loop = -1;
			MeshAnimator.Play();

			// With speed 1 the translation is (1, 1) metres per second going right or (-1, 1)
			// going left, so the pigeon climbs at 45 degrees either way.
			speed = m_FlightDirection == FlightDirection.Right ? speed : -speed;

			var translation = new Vector3(speed, Mathf.Abs(speed));
			// The flight ends 10% above the screen height; for a height of 10 m the pigeon stops
			// at y = 11.
			float maxAltitude = Game.HeightInMeters + Game.HeightInMeters * 0.1f;
			while (Transform.position.y < maxAltitude) {
			
				var position = Wrap.Position + translation * Time.deltaTime;
				bool forceWrap = false;
				// Crossing the right edge moves x back by one screen width, e.g. 10.02 becomes
				// 0.02 for a width of 10, and the wrap controller is then told to wrap this Wrap
				// at once.
				if (position.x > Game.WidthInMeters) {
					forceWrap = true;
					position.x -= Game.WidthInMeters;
				}
				Wrap.Position = position;
				if (forceWrap) {
					WrapController.WrapImmediate(Wrap);
				}
				yield return null;
			}

			StartCoroutine("Reset");
		}
		/// <summary>
		/// Hides the pigeon with the invisible material while it is moved home and given the idle
		/// clip, so the jump back is not seen.
		/// </summary>
		protected IEnumerator Reset() {

			GetComponent<MeshRenderer>().material = m_InvisibleMaterial;
			MeshAnimator.Stop();
			MeshAnimator.Loop = 0;
			MeshAnimator.Animation = m_Idle;
			MeshAnimator.Play();
			Wrap.Position = StartPosition;
			// A fresh iterator is required because the previous one has already run to its end and
			// cannot be stepped again.
			FlyAwayCoroutine = FlyAway();

			yield return null;

			// Visibility is polled once a second; the normal material and Idle state only come
			// back after no camera renders the pigeon, so it never reappears in view.
			while (GetComponent<MeshRenderer>().isVisible) {
				yield return new WaitForSeconds(1.0f);
			}

			GetComponent<MeshRenderer>().material = m_NormalMaterial;
			State = PigeonState.Idle;
		}
	}
}
