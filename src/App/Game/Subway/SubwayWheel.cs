/*
 * A wheel that Subway turns every frame according to its speed; each wheel starts at its own
 * random z angle from Awake.
 */
using UnityEngine;
using System;

namespace App.Game.Subway 
{
	public class SubwayWheel : MonoBehaviour 
	{
#region Member Variables

		[System.NonSerialized] protected Transform m_Transform;
	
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

#region Monobehaviours
		protected void Awake()
		{
			RotateToRandomAngle();
		}

#endregion
		
#region Public Methods
		
		public void RotateWheel(float speed)
		{
			// Turns speed × -150 degrees per second about z; at MaxSpeed 5 that is 750 degrees per
			// second in the negative direction, and 0 at rest.
			float flip = -150f;
			Transform.Rotate(0, 0, speed*flip*Time.deltaTime);
		}
		
#endregion
	
#region Protected Methods
	
		protected void RotateToRandomAngle()
		{
			float randomZ = UnityEngine.Random.Range(0f, 360f);
			Quaternion newRotation = Quaternion.Euler(0, 0, randomZ);
			Transform.rotation = newRotation;
		}	
		
#endregion
	}
}
