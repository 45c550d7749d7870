/*
 * Sweeps a spotlight back and forth around z and can be powered on and off. Awake records the
 * starting angle and begins the sweep. PowerOn resets to that angle, shows the mesh and starts the
 * sweep, and PowerOff stops it and hides the mesh. Each half of m_Duration is one smoothed sweep
 * in one direction.
 */
using UnityEngine;
using TalsaVio;
using System.Collections;

namespace App.Game.Environment {
	public class CitySpotlightRotation : MonoBehaviour, IPowered {
		public enum SpotlightStartDirection {
			Right,
			Left,
		}

		[SerializeField] protected SpotlightStartDirection m_StartDirection = SpotlightStartDirection.Right;
		[SerializeField] protected float m_Duration = 0;
		[SerializeField] protected float m_MaxRotation = 0;

		protected Transform Transform {
			get {
				m_Transform = m_Transform ?? GetComponent<Transform>();
				return m_Transform;
			}
		}
		[System.NonSerialized]
		protected Transform m_Transform;


		protected float DirectionMod {
			get {
				// Computed once: π for a Right start and 0 for a Left start.
				m_DirectionMod = (m_DirectionMod == null) ? ((m_StartDirection == SpotlightStartDirection.Right) ? Mathf.PI : 0f) : m_DirectionMod;
				return (float)m_DirectionMod;
			}
		}
		[System.NonSerialized]
		protected float? m_DirectionMod;

		protected MeshRenderer MeshRenderer {
			get {
				m_MeshRenderer = m_MeshRenderer ?? GetComponent<MeshRenderer>();
				return m_MeshRenderer;
			}
		}
		[System.NonSerialized]
		protected MeshRenderer m_MeshRenderer;

		protected float StartAngle {
			get; set;
		}

        public void PowerOn() {
			// Resets to the angle recorded in Awake, so every power-on sweep begins from the same
			// place.
			Transform.rotation = Quaternion.Euler(0, 0, StartAngle);
			MeshRenderer.enabled = true;
			StartCoroutine("Rotate");
		}
        
        public void PowerOff() {
            StopCoroutine("Rotate");
			MeshRenderer.enabled = false;
		}
		
		protected void Awake() {
			StartAngle = Transform.rotation.eulerAngles.z;
			StartCoroutine("Rotate");
		}
		
		protected IEnumerator Rotate() {
			float startAngle = Transform.localRotation.eulerAngles.z;
			// Example: startAngle 10, m_MaxRotation 30 and a Right start give endAngle 40. The
			// light then swings 10→40, 40→10, and so on.
			float endAngle = startAngle + ((m_StartDirection == SpotlightStartDirection.Left) ? -m_MaxRotation : m_MaxRotation);
			float duration = m_Duration * 0.5f;
			float elapsed = 0;

			float angleA = startAngle;
			float angleB = endAngle;

			// A zero or negative m_Duration ends the coroutine at once, leaving the light still.
			if (duration <= 0f) {
				yield break;
			}

			while (true) {
				elapsed = 0;
				while (elapsed < duration) {
					// SmoothStep eases in and out at both ends, so the light slows down at each
					// turn.
					float lerpRotation = Mathf.SmoothStep(angleA, angleB, elapsed / duration);
					Transform.rotation = Quaternion.Euler(0f, 0f, lerpRotation);
					elapsed += Time.deltaTime;
					yield return null;
				}

				elapsed = 0;
				// Swaps the endpoints so the next sweep runs back the other way. Exact comparison
				// is reliable here because these values are only ever copied from startAngle and
				// endAngle.
				angleA = (angleA == startAngle) ? endAngle : startAngle;
				angleB = (angleB == endAngle) ? startAngle : endAngle;
			}
		}
	}
}
