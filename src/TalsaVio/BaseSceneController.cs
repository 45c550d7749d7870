/*
 * Base of the app's scene controllers: lifecycle methods that subclasses extend (Start comes from
 * the navigation SceneController, which transitions in there), a cached transform, and
 * ReceiveTouches, which makes sure the scene has a touch dispatcher.
 */
using PelneTra;
using UnityEngine;

namespace TalsaVio
{

	public class BaseSceneController : CalterelNavigation.SceneController
	{

		#region Fields

		[System.NonSerialized]
		private Transform m_Transform;

		[System.NonSerialized]
		private bool m_ReceiveTouches;

		#endregion

		#region Properties

		public Transform Transform
		{
			get
			{
				if (m_Transform == null)
				{
					m_Transform = GetComponent<Transform>();
				}
				return m_Transform;
			}
		}

		/// <summary>
		/// Set true, adds a TouchDispatcher to this object unless the scene already has one.
		/// </summary>
		public bool ReceiveTouches
		{
			get { return m_ReceiveTouches; }
			set
			{
				m_ReceiveTouches = value;
				if (m_ReceiveTouches && TouchDispatcher.Instance == null)
				{
					gameObject.AddComponent<TouchDispatcher>();
				}
			}
		}

		#endregion

		#region MonoBehaviour

		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		#endregion

	}

}
