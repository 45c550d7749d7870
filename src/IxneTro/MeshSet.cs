/*
 * A set of mesh elements below this object, keyed by their path from it ("Idle", "Element1/Hit").
 * Activating one element shows it and hides the others. The elements are gathered when first asked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxneTro
{

	public class MeshSet : MonoBehaviour
	{

		#region Fields

		/// <summary>
		/// Null until Build first runs; Build gathers the elements only once, so descendants added
		/// later are not included.
		/// </summary>
		[NonSerialized] protected List<MeshSetElement> m_Elements;
		[NonSerialized] protected Dictionary<string, MeshSetElement> m_ElementsByKey;

		#endregion

		#region Properties

		public MeshSetElement ActiveElement { get; protected set; }

		#endregion

		#region Methods

		protected void Build()
		{
			if (m_Elements != null) {
				return;
			}
			m_Elements = new List<MeshSetElement>();
			m_ElementsByKey = new Dictionary<string, MeshSetElement>();
			Transform root = GetComponent<Transform>();
			// Passing true includes inactive descendants.
			foreach (Transform child in GetComponentsInChildren<Transform>(true)) {
				MeshAnimator animator = child.GetComponent<MeshAnimator>();
				MeshRenderer renderer = child.GetComponent<MeshRenderer>();
				// The root itself and objects with neither a MeshAnimator nor a MeshRenderer are
				// skipped.
				if (child == root || (!animator && !renderer)) {
					continue;
				}
				string key = child.name;
				// Prepends each ancestor's name up to the root, so root/Element1/Hit gets the key
				// "Element1/Hit".
				for (Transform parent = child.parent; parent != null && parent != root; parent = parent.parent) {
					key = parent.name + "/" + key;
				}
				MeshSetElement element = new MeshSetElement(animator, renderer);
				m_Elements.Add(element);
				// Two elements with the same key both stay in m_Elements, but Find returns only
				// the later one.
				m_ElementsByKey[key] = element;
			}
		}

		public void Each(Action<MeshSetElement> action)
		{
			Build();
			foreach (MeshSetElement element in m_Elements) {
				action(element);
			}
		}

		public MeshSetElement Find(string key)
		{
			Build();
			MeshSetElement element;
			return key != null && m_ElementsByKey.TryGetValue(key, out element) ? element : null;
		}

		public MeshAnimator FindAnimator(string key)
		{
			MeshSetElement element = Find(key);
			return element != null ? element.Animator : null;
		}

		public void Activate(string key, Action<MeshSetElement> then)
		{
			Activate(Find(key), then);
		}

		public void Activate(MeshSetElement element, Action<MeshSetElement> then)
		{
			Build();
			// A null element, as from an unknown key, hides every element and leaves ActiveElement
			// null without calling then.
			foreach (MeshSetElement other in m_Elements) {
				// Toggle only enables or disables the renderer, so an element with just an
				// animator is unaffected.
				other.Toggle(other == element);
			}
			ActiveElement = element;
			if (element != null && then != null) {
				then(element);
			}
		}

		#endregion

	}

}
