// Stand-in for the Unity engine: Component, anything attached to a GameObject (its name and tag are the GameObject's).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public Component()
		{
			m_GameObject = GameObject.s_Attaching;
		}

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject.transform; } }

		/// <summary>
		/// In this stub tag is read-only, unlike Unity, where setting a component's tag sets its
		/// GameObject's tag.
		/// </summary>
		public string tag { get { return m_GameObject.tag; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
	}
}
