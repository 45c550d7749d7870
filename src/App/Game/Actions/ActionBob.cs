/*
 * Makes an object bob up and down and rock about its z axis each frame, on top of the position its
 * Wrap component reports. A random starting phase keeps bobbing objects out of step. A multiplier
 * eases toward a target and scales both motions. A sibling sensor or trap controller in its Idle
 * or Done state sets that target to full strength.
 */
using System;
using UnityEngine;
using App.Game.Actions.Sensors;
using App.Game.Actions.Traps;

namespace App.Game.Actions
{
	public class ActionBob : MonoBehaviour
	{	
		[NonSerialized] private SensorController m_SensorController;
		[NonSerialized] private TrapController m_TrapController;
		
		[SerializeField]
		private  float m_Amplitude;
		[NonSerialized]
		private  float m_Multiplier;
		[NonSerialized]
		private  float m_MultiplierEasing;
		[NonSerialized]
		private  float m_MultiplierTarget;
		[SerializeField]
		private  float m_Rotation;
		[SerializeField]
		private  float m_Speed;
		[NonSerialized]
		private  float m_Radians;
		[NonSerialized]
		private  Transform m_Transform;
		[NonSerialized]
		private  Wrap m_Wrap;

		public void Reset()
		{
			m_Amplitude = 0.1f;
			m_Rotation = 3f;
			m_Speed = 0.02f;
		}
		
		public void Start()
		{	
			m_Radians = UnityEngine.Random.value * 360f * Mathf.Deg2Rad;
			m_SensorController = GetComponent<SensorController>();
			m_TrapController = GetComponent<TrapController>();
			m_Transform = GetComponent<Transform>();
			m_Wrap = GetComponent<Wrap>();
		}
		
		public void LateUpdate()
		{
			if (m_SensorController) {
				switch (m_SensorController.State) {
				case SensorState.Idle:
				case SensorState.Done:
					m_MultiplierEasing = 0.01f;
					m_MultiplierTarget = 1.0f;
					break;
				}
			}

			if (m_TrapController) {
				switch (m_TrapController.State) {
				case TrapState.Idle:
				case TrapState.Done:
					m_MultiplierEasing = 0.01f;
					m_MultiplierTarget = 1.0f;
					break;
				}
			}

			// Closes 1% of the remaining gap each frame: from 0 toward 1 it reaches 0.01, then
			// about 0.02, approaching 1 gradually.
			m_Multiplier += (m_MultiplierTarget - m_Multiplier) * m_MultiplierEasing;
			
			// When the target is zero and the motion has nearly faded, the phase is parked at zero
			// instead of advancing.
			if (m_MultiplierTarget == 0f && m_Multiplier < 0.01f) {
				m_Radians = 0f;
			}
			else {
				m_Radians += m_Speed;
				// Keeps the phase within one cycle, 0 to 2π.
				m_Radians %= Mathf.PI * 2f;
			}
			
			// Starting from Wrap's display position each frame keeps the offset from building up.
			Vector3 position = m_Wrap.DisplayPosition;
			position.y += Mathf.Sin(m_Radians) * m_Amplitude * m_Multiplier;
			m_Transform.position = position;
			
			Vector3 eulerAngles = m_Transform.localEulerAngles;
			eulerAngles.z = Mathf.Cos(m_Radians) * m_Rotation * m_Multiplier;
			m_Transform.localEulerAngles = eulerAngles;
		}
	}
}
