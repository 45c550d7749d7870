/*
 * Trigger gives the transform a short, fading scale wobble that ends at the scale it had before
 * the first of any overlapping bounces.
 */
using System.Collections;
using UnityEngine;

namespace TalsaVio
{

	public class BounceScaleBehaviour : MonoBehaviour
	{

		#region Fields

		[SerializeField]
		private float m_Duration = 0.5f;

		[SerializeField]
		private float m_Amount = 0.2f;

		[System.NonSerialized]
		private bool m_IsBouncing;

		[System.NonSerialized]
		private Vector3 m_StartScale;

		#endregion

		#region Methods

		public void Trigger()
		{
			if (!m_IsBouncing)
			{
				m_StartScale = GetComponent<Transform>().localScale;
			}
			StopCoroutine("Bounce");
			StartCoroutine("Bounce");
		}

		private IEnumerator Bounce()
		{
			Transform transform = GetComponent<Transform>();
			m_IsBouncing = true;

			for (float time = 0.0f; time < m_Duration; time += Time.deltaTime)
			{
				float progress = time / m_Duration;
				float factor = 1.0f + m_Amount * Mathf.Sin(progress * 3.0f * Mathf.PI) * (1.0f - progress);
				transform.localScale = m_StartScale * factor;
				yield return null;
			}

			transform.localScale = m_StartScale;
			m_IsBouncing = false;
		}

		#endregion

	}

}
