/*
 * A button that stays hidden and ignores touches until Show. Once shown, a touch that begins and
 * ends on its collider runs Action. It listens above every other touch observer and swallows the
 * touches it takes.
 */
using System;
using PelneTra;
using UnityEngine;

namespace TalsaVio
{

	public class HomeButton : MonoBehaviour, ISingleTouchObserver
	{

		#region Fields

		[NonSerialized]
		private Camera m_Camera;

		[NonSerialized]
		private bool m_IsShown;

		[NonSerialized]
		private Touch m_Touch;

		#endregion

		#region Properties

		public Action Action { get; set; }

		/// <summary>
		/// The camera the button sits on, which renders it.
		/// </summary>
		private Camera Camera
		{
			get
			{
				if (m_Camera == null)
				{
					m_Camera = GetComponentInParent<Camera>();
				}
				return m_Camera;
			}
		}

		#endregion

		#region Methods

		public void Show()
		{
			m_IsShown = true;
			SetRenderersEnabled(true);
			if (enabled)
			{
				AddToDispatcher();
			}
		}

		private void AddToDispatcher()
		{
			if (TouchDispatcher.Instance)
			{
				TouchDispatcher.Instance.Add(this, int.MaxValue, true);
			}
		}

		private bool HitTest(Touch touch)
		{
			return App.Game.Game.HitTest(GetComponentInChildren<Collider>(), Camera, touch.Position);
		}

		private void SetRenderersEnabled(bool isEnabled)
		{
			foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
			{
				renderer.enabled = isEnabled;
			}
		}

		#endregion

		#region MonoBehaviour

		private void Awake()
		{
			SetRenderersEnabled(false);
		}

		private void OnEnable()
		{
			if (m_IsShown)
			{
				AddToDispatcher();
			}
		}

		private void OnDisable()
		{
			m_Touch = null;
			if (TouchDispatcher.Instance)
			{
				TouchDispatcher.Instance.Remove(this);
			}
		}

		#endregion

		#region ISingleTouchObserver

		public bool OnTouchBegan(Touch touch)
		{
			if (!m_IsShown || m_Touch != null || !HitTest(touch))
			{
				return false;
			}
			m_Touch = touch;
			return true;
		}

		public void OnTouchMoved(Touch touch)
		{
		}

		public void OnTouchEnded(Touch touch)
		{
			if (touch != m_Touch)
			{
				return;
			}
			m_Touch = null;
			if (HitTest(touch) && Action != null)
			{
				Action();
			}
		}

		public void OnTouchCancelled(Touch touch)
		{
			if (touch == m_Touch)
			{
				m_Touch = null;
			}
		}

		#endregion

	}

}
