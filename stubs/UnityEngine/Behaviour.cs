// Stand-in for the Unity engine: Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>True between OnEnable and OnDisable: enabled, on an active object, awake.</summary>
		internal bool m_Running;

		/// <summary>Setting it fires OnEnable / OnDisable; coroutines and Invoke go on.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				EngineSync();
			}
		}

		/// <summary>Awake once on an active object, then OnEnable or OnDisable as enabled and active say; coroutines end on an inactive object.</summary>
		internal void EngineSync()
		{
			if (GameObject.s_Deferring || m_Destroyed || m_GameObject.m_Dying) return;
			MonoBehaviour behaviour = this as MonoBehaviour;
			if (behaviour is not null && !behaviour.m_Awoken && m_GameObject.activeInHierarchy)
			{
				behaviour.m_Awoken = true;
				behaviour.EngineCall("Awake", null);
				if (m_Destroyed || m_GameObject.m_Dying) return;
			}
			bool active = m_GameObject.activeInHierarchy;
			bool run = m_Enabled && active;
			if (run && !m_Running)
			{
				m_Running = true;
				behaviour?.EngineCall("OnEnable", null);
			}
			else if (!run && m_Running)
			{
				EngineDisable();
			}
			if (!active) behaviour?.EngineStopAll();
		}

		internal void EngineDisable()
		{
			if (!m_Running) return;
			m_Running = false;
			(this as MonoBehaviour)?.EngineCall("OnDisable", null);
		}
	}
}
