/*
 * Turns the engine's pointer into one Touch at a time and dispatches it to observers. A new touch
 * is offered to observers by descending priority, in order of Add among equals; each observer that
 * accepts it owns it and gets its moves and its end, and after an owner that swallows touches no one
 * else is offered it. Disabled, the dispatcher dispatches nothing; disabling it cancels the touch in
 * progress, and its owners get that cancel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PelneTra
{

	public class TouchDispatcher : MonoBehaviour
	{

		#region Static

		private static TouchDispatcher s_Instance;

		public static TouchDispatcher Instance
		{
			get { return s_Instance; }
		}

		#endregion

		#region Fields

		[System.NonSerialized] protected List<ISingleTouchObserver> m_Observers = new List<ISingleTouchObserver>();
		[System.NonSerialized] protected List<int> m_Priorities = new List<int>();
		[System.NonSerialized] protected List<bool> m_Swallows = new List<bool>();
		[System.NonSerialized] protected List<ISingleTouchObserver> m_Owners = new List<ISingleTouchObserver>();
		[System.NonSerialized] protected Touch m_Touch;

		#endregion

		#region Observers

		public void Add(ISingleTouchObserver observer)
		{
			Add(observer, 0, false);
		}

		public void Add(ISingleTouchObserver observer, int priority)
		{
			Add(observer, priority, false);
		}

		public void Add(ISingleTouchObserver observer, int priority, bool swallowsTouches)
		{
			Remove(observer);
			int index = 0;
			while (index < m_Priorities.Count && m_Priorities[index] >= priority) {
				index++;
			}
			m_Observers.Insert(index, observer);
			m_Priorities.Insert(index, priority);
			m_Swallows.Insert(index, swallowsTouches);
		}

		public void Remove(ISingleTouchObserver observer)
		{
			int index = m_Observers.IndexOf(observer);
			if (index >= 0) {
				m_Observers.RemoveAt(index);
				m_Priorities.RemoveAt(index);
				m_Swallows.RemoveAt(index);
			}
			m_Owners.Remove(observer);
		}

		#endregion

		#region Dispatch

		protected void Began(Vector2 position)
		{
			Touch touch = new Touch(position);
			m_Touch = touch;
			m_Owners.Clear();
			foreach (ISingleTouchObserver observer in m_Observers.ToArray()) {
				int index = m_Observers.IndexOf(observer);
				if (index < 0) {
					continue;
				}
				bool swallows = m_Swallows[index];
				if (observer.OnTouchBegan(touch)) {
					m_Owners.Add(observer);
					if (swallows) {
						break;
					}
				}
			}
		}

		protected void Moved(Vector2 position)
		{
			Touch touch = m_Touch;
			touch.Position = position;
			touch.Phase = TouchPhase.Moved;
			foreach (ISingleTouchObserver observer in m_Owners.ToArray()) {
				if (m_Owners.Contains(observer)) {
					observer.OnTouchMoved(touch);
				}
			}
		}

		protected void Ended(Vector2 position, TouchPhase phase)
		{
			Touch touch = m_Touch;
			ISingleTouchObserver[] owners = m_Owners.ToArray();
			m_Touch = null;
			m_Owners.Clear();
			touch.Position = position;
			touch.Phase = phase;
			foreach (ISingleTouchObserver observer in owners) {
				if (!m_Observers.Contains(observer)) {
					continue;
				}
				if (phase == TouchPhase.Cancelled) {
					observer.OnTouchCancelled(touch);
				}
				else {
					observer.OnTouchEnded(touch);
				}
			}
		}

		#endregion

		#region MonoBehaviour

		protected void OnEnable()
		{
			s_Instance = this;
		}

		protected void OnDisable()
		{
			if (m_Touch != null) {
				Ended(m_Touch.Position, TouchPhase.Cancelled);
			}
		}

		protected void OnDestroy()
		{
			if (ReferenceEquals(s_Instance, this)) {
				s_Instance = null;
			}
		}

		protected void Update()
		{
			Vector2 position = Input.mousePosition;
			if (m_Touch == null && Input.GetMouseButtonDown(0)) {
				Began(position);
			}
			else if (m_Touch != null && Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0)) {
				if ((position - m_Touch.Position).sqrMagnitude > 0f) {
					Moved(position);
				}
				else {
					m_Touch.Phase = TouchPhase.Stationary;
				}
			}
			if (m_Touch != null && (Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0))) {
				Ended(position, TouchPhase.Ended);
			}
		}

		#endregion

	}

}
