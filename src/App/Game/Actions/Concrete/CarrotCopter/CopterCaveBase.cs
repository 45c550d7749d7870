/*
 * Switches two child objects named RedLight and GreenLight so that one is active and the other
 * inactive, starting with red when the object wakes.
 */
using System;
using UnityEngine;

namespace App.Game.Actions.Concrete.CarrotCopter
{
	public class CopterCaveBase : MonoBehaviour
	{
		[NonSerialized] protected Transform m_Transform;
		[NonSerialized] protected GameObject m_RedLight;
		[NonSerialized] protected GameObject m_GreenLight;
		
		protected Transform Transform
		{
			get
			{
				m_Transform = m_Transform ?? GetComponent<Transform>();
				return m_Transform;
			}
		}
			
		protected GameObject RedLight
		{
			get
			{
				m_RedLight = Transform.Find("RedLight").gameObject;
				return m_RedLight;
			}
		}
		
		protected GameObject GreenLight
		{
			get
			{
				m_GreenLight = Transform.Find("GreenLight").gameObject;
				return m_GreenLight;
			}
		}

		public void GreenLightOn()
		{
			GreenLight.SetActive(true);
			RedLight.SetActive(false);
		}

		public void RedLightOn()
		{
			RedLight.SetActive(true);
			GreenLight.SetActive(false);
		}

		protected void Awake()
		{
			// Red is the starting state; CarrotCopterController switches to green in its Done.
			RedLightOn();
		}
	}
}
