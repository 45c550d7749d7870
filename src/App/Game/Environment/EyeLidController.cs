/*
 * Animates a pair of eyelids. It opens them, closes them, or blinks them by moving the top and
 * bottom lids' local positions. Every State change stops all running coroutines and starts the
 * matching animation. After any open that finishes, a master eye starts a random blink cycle, and
 * each blink ends with another open, so blinking repeats until the state is changed. A slave eye
 * is marked in the master's Start and only blinks when its master tells it to.
 */
using UnityEngine;
using System.Collections;
using JalteTra;

namespace App.Game.Environment {

	public class EyeLidController : MonoBehaviour {
		public enum EyeLidState {
			Open,
			Closed,
			Blink,
		}

		[SerializeField] protected EyeLidController m_Slave;

		[System.NonSerialized]
		protected Transform m_TopLid;
		[System.NonSerialized]
		protected Transform m_BottomLid;

		[System.NonSerialized]
		protected Transform m_Transform;

		[System.NonSerialized]
		protected EyeLidState m_State;
		[System.NonSerialized]
		protected AudioSet m_AudioSet;

		protected Transform TopLid {
			get {
				// Looks up child transforms named "Top" and "Bottom" under this object.
				m_TopLid = m_TopLid ?? Transform.FindChild("Top");
				return m_TopLid;
			}
		}

		protected Transform BottomLid {
			get {
				m_BottomLid = m_BottomLid ?? Transform.FindChild("Bottom");
				return m_BottomLid;
			}
		}

		protected Transform Transform {
			get {
				m_Transform = m_Transform ?? GetComponent<Transform>();
				return m_Transform;
			}
		}

		protected EyeLidState State {
			get {
				return m_State;
			}
			set {
				m_State = value;
				UpdateState();
			}
		}

		/// <summary>
		/// These are the open positions, captured in Start. Open moves back to them, so Start must
		/// have run before the first Open.
		/// </summary>
		protected Vector3 TopStart {
			get;
			set;
		}
		protected Vector3 BottomStart {
			get;
			set;
		}

		public bool IsSlave {
			get; set;
		}

		public AudioSet AudioSet {
			get {
				m_AudioSet = m_AudioSet ?? GetComponentInChildren<AudioSet>();
				return m_AudioSet;
			}
		}

		public void TurnOn() {
			State = EyeLidState.Open;
		}

		public void TurnOff() {
			State = EyeLidState.Closed;
		}

		public void Blink() {
			State = EyeLidState.Blink;
		}

		protected void Start() {
			TopStart = TopLid.localPosition;
			BottomStart = BottomLid.localPosition;
			// Marks the linked eye as a slave, so that it never starts a blink cycle of its own.
			if (m_Slave) {
				m_Slave.IsSlave = true;
			}
		}

		protected void UpdateState() {
			StopAllCoroutines();
			if (State == EyeLidState.Open) {
				// The sound only plays on an open requested through State. The quick open at the
				// end of a blink is started directly and stays silent.
				AudioSet.Play("Open");
				StartCoroutine(Open(false));
			}

			if (State == EyeLidState.Closed) {
				StartCoroutine(Close(false));
			}
			
			if (State == EyeLidState.Blink) {
				StartCoroutine(Close(true));
			}
		}

		protected IEnumerator Open(bool blink) {
			// Lerps from wherever the lids are now, so an open started midway through a close
			// continues smoothly.
			Vector3 topStart = TopLid.localPosition;
			Vector3 bottomStart = BottomLid.localPosition;
			Vector3 topTarget = TopStart;
			Vector3 bottomTarget = BottomStart;
			float elapsed = 0;
			float duration = blink ? 0.05f : 0.2f;

			while (elapsed < duration) {
				float t = elapsed / (duration);
				Vector3 topPosition = Vector3.Lerp(topStart, topTarget, t);
				Vector3 bottomPosition = Vector3.Lerp(bottomStart, bottomTarget, t);
				
				TopLid.localPosition = topPosition;
				BottomLid.localPosition = bottomPosition;
				
				elapsed += Time.deltaTime;
				yield return null;
			}
			
			// Snaps to the exact target, since the loop can stop with t just under 1.
			TopLid.localPosition = topTarget;
			BottomLid.localPosition = bottomTarget;
			
			if (!IsSlave) {
				StartCoroutine("BlinkCycle");
			}
		}

		protected IEnumerator Close(bool blink) {
			Vector3 topStart = TopLid.localPosition;
			Vector3 bottomStart = BottomLid.localPosition;
			// Closed means the top lid's local y is 0.1 and the bottom lid's is -0.1. x and z are
			// kept.
			Vector3 topTarget = new Vector3(TopLid.localPosition.x, 0.1f, TopLid.localPosition.z);
			Vector3 bottomTarget = new Vector3(BottomLid.localPosition.x, -0.1f, BottomLid.localPosition.z);
			float elapsed = 0;
			float duration = blink ? 0.05f : 0.2f;

			while (elapsed < duration) {
				float t = elapsed / (duration);
				Vector3 topPosition = Vector3.Lerp(topStart, topTarget, t);
				Vector3 bottomPosition = Vector3.Lerp(bottomStart, bottomTarget, t);
				
				TopLid.localPosition = topPosition;
				BottomLid.localPosition = bottomPosition;
				
				elapsed += Time.deltaTime;
				yield return null;
			}
			
			TopLid.localPosition = topTarget;
			BottomLid.localPosition = bottomTarget;

			// A blink holds the lids shut for 0.15 s, then reopens in 0.05 s. Including the 0.05 s
			// close, one blink takes about 0.25 s.
			if (blink) {
				yield return new WaitForSeconds(0.15f);
				StartCoroutine(Open(true));
			}
		}

		protected IEnumerator BlinkCycle() {
			float minWait = 0.2f;
			float maxWait = 3;			
			
			// The wait between blinks is random, from 0.2 s to 3 s.
			float waitTime = Random.Range(minWait, maxWait);
			yield return new WaitForSeconds(waitTime);
			// Setting Blink stops all coroutines, including this one. Because no yield follows,
			// the slave is still told to blink in the same frame, so both eyes blink together.
			State = EyeLidState.Blink;
			
			if (m_Slave) {
				m_Slave.Blink();
			}
		}
	}
}
