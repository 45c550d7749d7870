/*
 * Plays a finishing effect: a "Done" sound, the parent's particle systems, and this mesh shown
 * while it shrinks to nothing over half a second with a back ease-in. Afterwards the mesh is
 * hidden and its scale restored. Each component is looked up on first use and cached.
 */
using System;
using System.Collections;
using JalteTra;
using SagoEasing;
using UnityEngine;

namespace App.Game.Actions.Concrete.CarrotCopter
{
	public class CarrotCopterDone : MonoBehaviour
	{
		[NonSerialized] protected MeshRenderer m_MeshRenderer;
		[NonSerialized] protected ParticleSystem[] m_ParticleSystems;
		[NonSerialized] protected Transform m_Transform;
		[NonSerialized] protected AudioSet m_AudioSet;
		
		public AudioSet AudioSet
		{
			get
			{
				m_AudioSet = m_AudioSet ?? GetComponentInChildren<AudioSet>();
				return m_AudioSet;
			}
		}
		
		protected MeshRenderer MeshRenderer
		{
			get
			{
				m_MeshRenderer = m_MeshRenderer ?? GetComponent<MeshRenderer>();
				return m_MeshRenderer;
			}
		}
		
		protected ParticleSystem[] ParticleSystems
		{
			get
			{
				// Searches from the parent, so sibling particle systems are included, not only
				// those under this object.
				m_ParticleSystems = m_ParticleSystems ?? transform.parent.GetComponentsInChildren<ParticleSystem>();
				return m_ParticleSystems;
			}
		}

		protected Transform Transform
		{
			get
			{
				m_Transform = m_Transform ?? GetComponent<Transform>();
				return m_Transform;
			}
		}
		
		public void Play()
		{
			AudioSet.Play("Done");
			StartCoroutine("PlayCoroutine");
		}

		protected IEnumerator PlayCoroutine()
		{
			foreach (ParticleSystem ps in ParticleSystems) {
				ps.Play();
			}

			MeshRenderer.enabled = true;
			
			float duration = 0.5f;
			float elapsed = 0f;
			Vector3 startScale = Transform.localScale;
			Vector3 targetScale = Vector3.zero;
			
			while (elapsed < duration)
			{
				float lerp = elapsed / duration;
				Vector3 lerpedScale = Back.EaseIn(startScale, targetScale, lerp);
				Transform.localScale = lerpedScale;
				elapsed += Time.deltaTime;
				yield return null;
			}
			
			MeshRenderer.enabled = false;
			// Restoring the original scale lets the next Play start from full size.
			Transform.localScale = startScale;
		}
	}
}
