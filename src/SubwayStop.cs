/*
 * Marks a subway stop object and caches its Transform; SubwayStationController keeps an array of
 * these and activates one at a time.
 */
using UnityEngine;
using System;

public class SubwayStop : MonoBehaviour 
{
#region Member Variables

	[NonSerialized] protected Transform m_Transform;
	
#endregion
	
#region Properties
	
	public Transform Transform
	{
		get
		{
			m_Transform = m_Transform ?? GetComponent<Transform>();
			return m_Transform;
		}
	}

#endregion
}
