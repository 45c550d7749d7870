/*
 * Makes a star pulse between full and faded brightness and size, optionally switched by power
 * events. Start records the material's colour and the object's scale as one end of the cycle and a
 * 40% alpha, 60% scale copy as the other; Update then eases between them and swaps the ends at
 * each half-cycle. A star marked powered starts hidden and still, and PowerOn and PowerOff toggle
 * its visibility and twinkling.
 */
using App.Game.Environment;
using UnityEngine;

namespace App.Game.Actions.Concrete.StarTwinkle {
	
	public class StarTwinkle : MonoBehaviour, IPowered {

		/// <summary>
		/// When false the star twinkles from the start and both power calls are ignored.
		/// </summary>
		[SerializeField] protected bool m_Powered;

		private Material m_Material;
		private Color m_StartColor;
		private Color m_EndColor;
		private int m_TwinkleLength;
		private int m_TwinkleCounter;
		private float m_PulseAmount;
		private Vector3 m_StartScale;
		private Vector3 m_EndScale;
		private bool m_Enabled;
		private MeshRenderer m_MeshRenderer;

		protected MeshRenderer MeshRenderer {
			get {
				m_MeshRenderer = m_MeshRenderer ?? GetComponent<MeshRenderer>();
				return m_MeshRenderer;
			}
		}
		#region IPowered implementation
		public void PowerOn() {
			if (m_Powered) {
				StartCoroutine("PowerUp");
			}
		}
		public void PowerOff() {
			if (m_Powered) {
				StartCoroutine("PowerDown");
			}
		}
		#endregion
		private void Start() {
			// Reading renderer.material gives this renderer its own material instance, so colour
			// changes do not spread to other stars sharing the asset.
			m_Material = GetComponent<MeshRenderer>().material;
			m_StartColor = m_Material.color;
			m_EndColor = new Color(m_StartColor.r, m_StartColor.g, m_StartColor.b, 0.4f);
			// Each half-cycle lasts 100 to 149 Update calls, and the counter starts at a random
			// point in it, so neighbouring stars stay out of step.
			m_TwinkleLength = Random.Range(100, 150);
			m_TwinkleCounter = Random.Range(0, m_TwinkleLength);
			m_StartScale = transform.localScale;
			m_EndScale = m_StartScale * 0.6f;
			// PowerOn hides the star and stops the twinkle, while PowerOff shows it and starts it,
			// the reverse of the initial powered state.
			m_Enabled = !m_Powered;
			if (m_Powered) {
				MeshRenderer.enabled = false;
			}
		}
		private void Update() {
			if (m_Enabled) {
				UpdateAlphaAndScale();
			}
		}
		/// <summary>
		/// Counts frames, not seconds, so the speed follows the frame rate. With a length of 120
		/// and the counter at 60, the raw t is 0.5 before sine easing, halfway between the two
		/// colours and scales.
		/// </summary>
		private void UpdateAlphaAndScale() {
			if (m_TwinkleCounter < m_TwinkleLength) {
				m_TwinkleCounter++;
				float t = (float)m_TwinkleCounter / m_TwinkleLength;
				t = SagoEasing.Sine.EaseInOut(0.0f, 1.0f, t);
				Color color = Color.Lerp(m_StartColor, m_EndColor, t);
				m_Material.color = color;
				Vector3 scale = Vector3.Lerp(m_StartScale, m_EndScale, t);
				transform.localScale = scale;
			} else {
				// Swapping the ends makes the next half-cycle run backwards, giving a continuous
				// fade-out and fade-in.
				m_TwinkleCounter = 0;
				Color tmpColor = m_StartColor;
				m_StartColor = m_EndColor;
				m_EndColor = tmpColor;
				Vector3 tmpScale = m_StartScale;
				m_StartScale = m_EndScale;
				m_EndScale = tmpScale;
			}
		}
		protected System.Collections.IEnumerator PowerUp() {
			MeshRenderer.enabled = false;
			m_Enabled = false;
			yield return null;
		}
		protected System.Collections.IEnumerator PowerDown() {
			MeshRenderer.enabled = true;
			m_Enabled = true;
			yield return null;
		}
	}
}
