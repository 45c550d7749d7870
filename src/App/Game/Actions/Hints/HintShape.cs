/*
 * Draws a hint marker that grows in, spins, pulses and shrinks out based on a show or hide state.
 * Hint modes call Show, Hide and HideImmediately and may set Element; Start then runs an endless
 * per-frame loop that reads that state, moves the shape to the element's player blocking position
 * and writes rotation and scale. Awake must find a GameController above it, since audio and camera
 * come from it.
 */
using App.Game.Audio;
using App.Game.Flows;
using IxneTro;
using System.Collections;
using UnityEngine;

namespace App.Game.Actions.Hints {

	[RequireComponent(typeof(MeshRenderer))]
	public class HintShape : MonoBehaviour {
		
		[SerializeField] AudioClip m_AudioClip;
		
		AudioController m_AudioController;
		Camera m_Camera;
		Transform m_Transform;
		[SerializeField] FlowElement m_Element;
		HintState m_State;

		public AudioClip AudioClip { get { return m_AudioClip; } set { m_AudioClip = value; } }
		public FlowElement Element { get { return m_Element; } set { m_Element = value; } }
		/// <summary>
		/// Tests the shape's screen position against the camera's pixel rect shrunk by 20 pixels
		/// each side; for a 1024 by 768 view, x must lie within 20 to 1004 and y within 20 to 748.
		/// </summary>
		public bool IsOnCamera {
			get {
				
				float cameraEdgeMargin = 20.0f;
				Rect screenRect = m_Camera.pixelRect;
				screenRect.xMin += cameraEdgeMargin;
				screenRect.xMax -= cameraEdgeMargin;
				screenRect.yMin += cameraEdgeMargin;
				screenRect.yMax -= cameraEdgeMargin;

				Vector2 position = m_Camera.WorldToScreenPoint(m_Transform.position);

				return screenRect.Contains(position);
			}
		}
		public HintState State { get { return m_State; } private set { m_State = value; } }

		/// <summary>
		/// Acts only on a change to Show, so the sound plays once per showing; it also cancels a
		/// pending delayed hide started by name.
		/// </summary>
		public void Show() {
			if (State != HintState.Show) {
				StopCoroutine("HideAfterDelay");
				State = HintState.Show;
				PlaySound();
			}
		}
		/// <summary>
		/// The state only becomes Hide after one second, so a brief failing check does not make the
		/// shape vanish.
		/// </summary>
		public void Hide() {
			StartCoroutine("HideAfterDelay", 1.0f);
		}
		public void HideImmediately() {
			StopCoroutine("HideAfterDelay");
			State = HintState.Hide;
		}
		public void PlaySound() {

			bool hasAudioClip = m_AudioClip;
			bool hasAudioController = m_AudioController;
			bool hasAudioSource = GetComponentInChildren<AudioSourceController>();

			// Plays the clip only with both a clip and an audio controller, and only when no
			// AudioSourceController sits under this shape.
			if (hasAudioClip && hasAudioController && !hasAudioSource) {
				m_AudioController.Play(m_AudioClip, GetComponent<Transform>());
			}
		}

		IEnumerator HideAfterDelay(float delay) {
			yield return new WaitForSeconds(delay);
			State = HintState.Hide;
		}

		public void Awake() {
			m_AudioController = GetComponentInParent<GameController>().AudioController;
			m_Camera = GetComponentInParent<GameController>().CameraController.Camera;
			m_Transform = GetComponent<Transform>();
		}
		public IEnumerator Start() {

			MeshRenderer renderer = GetComponent<MeshRenderer>();
			Transform transform = GetComponent<Transform>();

			transform.localScale = Vector3.zero;

			yield return null;

			float rotationDegrees = 0.0f;
			float rotationSpeed = -30.0f;
			float pulseScaleMax = 1.1f;
			float pulseScaleMin = 0.9f;
			float pulseScaleRadians = 0.0f;
			float pulseScaleSpeed = 300.0f;
			float rotation = 0.0f;
			float pulseScale = 0.0f;
			float targetBaseScale = 0.0f;
			float baseScale = 0.0f;
			float thresholdScale = 0.25f;
			Vector3 localEulerAngles = Vector3.zero;
			Vector3 localScale = Vector3.zero;
			Vector3 worldPosition = Vector3.zero;

			while (true) {

				// Once hidden and shrunk below 0.25, the renderer is switched off and all
				// animation is skipped, leaving baseScale frozen until Show is called.
				if (m_State == HintState.Hide && baseScale < thresholdScale) {
					if (renderer.enabled) {
						renderer.enabled = false;
					}
					yield return null;
					continue;
				}

				// Growing from 0, baseScale goes 0.1, 0.19 then 0.271, so the renderer turns on in
				// the fourth frame after Show.
				if (baseScale > thresholdScale && !renderer.enabled) {
					renderer.enabled = true;
				}

				// Follows the element's player blocking in position in x and y but keeps the
				// shape's own z.
				if (m_Element && m_Element.PlayerBlocking) {
					worldPosition.x = m_Element.PlayerBlocking.InPosition.x;
					worldPosition.y = m_Element.PlayerBlocking.InPosition.y;
					worldPosition.z = transform.position.z;
					if (transform.position != worldPosition) {
						transform.position = worldPosition;
					}
				}

				// Spins 30 degrees per second, kept within one turn by the modulo.
				rotationDegrees += rotationSpeed * Time.deltaTime;
				rotationDegrees %= 360.0f;
				rotation = rotationDegrees;
				localEulerAngles.Set(0, 0, rotation);
				if (transform.localEulerAngles != localEulerAngles) {
					transform.localEulerAngles = localEulerAngles;
				}

				targetBaseScale = m_State == HintState.Hide ? 0.0f : 1.0f;
				// Moves 10% of the remaining gap each frame; shrinking from 1 it passes below the
				// 0.25 threshold after 14 frames.
				baseScale += (targetBaseScale - baseScale) * 0.1f;
				baseScale = Mathf.Clamp(baseScale, 0.0f, 1.0f);

				pulseScaleRadians += pulseScaleSpeed * Mathf.Deg2Rad * Time.deltaTime;
				pulseScaleRadians %= 2.0f * Mathf.PI;
				// Turns 300 degrees of phase per second, one pulse every 1.2 seconds, with the
				// pulse scale ranging from 0.9 to 1.1.
				pulseScale = 1.0f + (Mathf.Sin(pulseScaleRadians) * (pulseScaleMax - pulseScaleMin) * 0.5f);

				// Scales by the pixels to metres ratio; the inequality checks around each
				// assignment skip writes of unchanged values.
				localScale = Vector3.one * baseScale * pulseScale * Game.PixelsToMetersRatio;
				if (transform.localScale != localScale) {
					transform.localScale = localScale;
				}

				yield return null;
			}
		}
	}
}
