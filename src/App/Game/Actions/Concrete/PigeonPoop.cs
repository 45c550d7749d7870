/*
 * Drops an optional dropping from a pigeon and returns it to the bird once it is out of view.
 * Awake hides the dropping and remembers its parent and local offset. Poop, called by the pigeon
 * on take-off, may detach it and start Fall, which moves it down to a fixed ground height, swaps
 * in a landed mesh and then polls until the dropping is off screen. Reset reattaches it and
 * re-arms Poop through IsReset.
 */
using IxneTro;
using System;
using System.Collections;
using UnityEngine;

namespace App.Game.Actions.Concrete {
	
	public class PigeonPoop : MonoBehaviour {

		[SerializeField] protected MeshAnimationAsset[] m_FallingPoops;
		[SerializeField] protected MeshAnimationAsset[] m_GroundedPoops;

		[NonSerialized] protected MeshAnimator m_MeshAnimator;
		[NonSerialized] protected MeshRenderer m_MeshRenderer;
		[NonSerialized] protected Transform m_Transform;
		[NonSerialized] protected Wrap m_Wrap;
		[NonSerialized] protected MeshFilter m_MeshFilter;
		[NonSerialized] protected JalteTra.AudioSet m_AudioSet;

		protected MeshAnimator MeshAnimator {
			get {
				m_MeshAnimator = m_MeshAnimator ?? GetComponent<MeshAnimator>();
				return m_MeshAnimator;
			}
		}
		protected MeshRenderer MeshRenderer {
			get {
				m_MeshRenderer = m_MeshRenderer ?? GetComponent<MeshRenderer>();
				return m_MeshRenderer;
			}
		}
		protected Transform Transform {
			get {
				m_Transform = m_Transform ?? GetComponent<Transform>();
				return m_Transform;
			}
		}
		protected Wrap Wrap {
			get {
				m_Wrap = m_Wrap ?? GetComponent<Wrap>();
				return m_Wrap;
			}
		}
		protected MeshFilter MeshFilter {
			get {
				m_MeshFilter = m_MeshFilter ?? GetComponent<MeshFilter>();
				return m_MeshFilter;
			}
		}
		protected Transform ParentPigeon { get; set; }
		protected Vector3 LocalStartPosition { get; set; }
		/// <summary>
		/// Guards against a second drop while one is falling or still lying in view; cleared by
		/// Poop and set again only by Awake and Reset.
		/// </summary>
		protected bool IsReset { get; set; }
		public JalteTra.AudioSet AudioSet {
			get {
				m_AudioSet = m_AudioSet ?? GetComponentInChildren<JalteTra.AudioSet>();
				return m_AudioSet;
			}
		}

		/// <summary>
		/// Drops only when armed and Random.value is at most 0.3, roughly three take-offs in ten.
		/// Both mesh arrays must be non-empty, as an index is drawn from each with Random.Range(0,
		/// Length).
		/// </summary>
		public void Poop() {

			float probability = 0.3f;
			if (IsReset && UnityEngine.Random.value <= probability) {
				AudioSet.Play("Poop");
				// Reparenting to the pigeon's own parent keeps the dropping in the scene while no
				// longer following the bird as it flies off.
				Transform.parent = ParentPigeon.parent;
				int i = UnityEngine.Random.Range(0, m_FallingPoops.Length);
				// Only the first mesh of the chosen animation asset is used, so the dropping is
				// shown as a still mesh, not animated.
				MeshFilter.mesh = m_FallingPoops[i].Meshes[0];
				MeshRenderer.enabled = true;
				StartCoroutine("Fall");
				Wrap.enabled = true;
				IsReset = false;
			}
		}

		protected void Awake() {
			MeshRenderer.enabled = false;
			LocalStartPosition = Transform.localPosition;
			ParentPigeon = Transform.parent;
			IsReset = true;
		}

		protected IEnumerator Fall() {
			float velocity = 2.5f;
			// Falls at 2.5 units per second until world y is at or below 6.4; starting at y = 9
			// that takes about a second.
			float ground = 6.4f;
			var translation = new Vector3(0, -velocity, 0);
			while (Transform.position.y > ground) {
				Transform.Translate(translation * Time.deltaTime);
				yield return null;
			}
			Splat();
			StartCoroutine("CheckIfOkayToReset");
		}
		protected void Splat() {
			int i = UnityEngine.Random.Range(0, m_GroundedPoops.Length);
			MeshFilter.mesh = m_GroundedPoops[i].Meshes[0];
		}
		/// <summary>
		/// Checks once a second and resets on the first check where no camera renders the dropping,
		/// then stops.
		/// </summary>
		protected IEnumerator CheckIfOkayToReset() {
			while (true) {
				if (!MeshRenderer.isVisible) {
					Reset();
					break;
				}
				yield return new WaitForSeconds(1.0f);
			}
		}
		protected void Reset() {
			Transform.parent = ParentPigeon;
			Transform.localPosition = LocalStartPosition;
			MeshRenderer.enabled = false;
			Wrap.enabled = false;
			IsReset = true;
		}
	}
}
