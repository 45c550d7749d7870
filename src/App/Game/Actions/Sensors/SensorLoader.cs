/*
 * Loads and unloads what a sensor needs. Awake finds the parent SensorController and the Flow
 * under it. Load is a coroutine that loads each unloaded piece in turn. Unload releases the idle
 * animator and the flow elements, then returns the sensor to Idle.
 */
using App.Game.Flows;
using System.Collections;
using UnityEngine;

namespace App.Game.Actions.Sensors {
	public class SensorLoader : ActionLoader {
		protected Flow m_Flow;
		protected SensorController m_Sensor;

		protected override void Awake() {
			base.Awake();

			m_Sensor = GetComponentInParent<SensorController>();
			m_Flow = m_Sensor.GetComponentInChildren<Flow>();
		}

		protected override IEnumerator Load() {
			yield return null;

			// Each yield waits for that load to finish, so the loads run strictly one at a time.
			if (m_Sensor.AppearAnimator && !m_Sensor.AppearAnimator.IsLoaded) {
				yield return m_Sensor.AppearAnimator.Load();
			}

			if (m_Sensor.IdleAnimator && !m_Sensor.IdleAnimator.IsLoaded) {
				yield return m_Sensor.IdleAnimator.Load();
			}

			if (m_Flow.Next && !m_Flow.Next.IsLoaded) {
				yield return m_Flow.Next.Load();
			}

			foreach (FlowElement element in m_Flow.Elements) {
				if (!element.IsLoaded) {
					yield return element.Load();
				}
			}
		}

		protected override void Unload() {
			if (m_Sensor.IdleAnimator) {
				m_Sensor.IdleAnimator.Unload();
			}

			m_Sensor.Idle();

			foreach (FlowElement element in m_Flow.Elements) {
				element.Unload();
			}
		}
	}
}
