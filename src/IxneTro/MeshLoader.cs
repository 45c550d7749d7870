/*
 * The scene's loader of mesh animations. Loads are queued and run one a frame through Resources,
 * most urgent priority first (first queued among equals). An asset stays while anyone who asked for
 * it has not unloaded it; after dropping assets, the loader calls OnUnloadUnusedAssets and waits on
 * what it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IxneTro
{

	public class MeshLoader : MonoBehaviour
	{

		#region Static

		/// <summary>
		/// Set by the latest Awake; OnDestroy clears it only while it still refers to this loader.
		/// </summary>
		private static MeshLoader s_Instance;

		public static MeshLoader Instance
		{
			get { return s_Instance; }
		}

		#endregion

		#region Fields

		[SerializeField] protected MeshLoadOperationSortOrder m_SortOrder;

		public Func<YieldInstruction> OnUnloadUnusedAssets;

		[NonSerialized] protected Dictionary<string, MeshAnimationAsset> m_Assets = new Dictionary<string, MeshAnimationAsset>();
		/// <summary>
		/// Count of Load calls not yet matched by Unload, per path, whether the asset is loaded or
		/// still queued.
		/// </summary>
		[NonSerialized] protected Dictionary<string, int> m_Users = new Dictionary<string, int>();
		/// <summary>
		/// Holds a path only while it waits in m_Queue, which is what IsLoading reports.
		/// </summary>
		[NonSerialized] protected Dictionary<string, int> m_Priorities = new Dictionary<string, int>();
		[NonSerialized] protected List<string> m_Queue = new List<string>();
		[NonSerialized] protected bool m_IsRunning;
		[NonSerialized] protected bool m_IsUnloadPending;

		#endregion

		#region Methods

		public void Load(string path, int priority)
		{
			if (string.IsNullOrEmpty(path)) {
				return;
			}
			int users;
			m_Users.TryGetValue(path, out users);
			m_Users[path] = users + 1;
			if (m_Assets.ContainsKey(path)) {
				return;
			}
			int queuedPriority;
			// A path already queued is not queued twice, and a new request can only make it more
			// urgent. In ascending order, a path queued at 5 becomes 2 after Load with 2 but stays
			// 5 after Load with 7.
			if (!m_Priorities.TryGetValue(path, out queuedPriority)) {
				m_Queue.Add(path);
				m_Priorities[path] = priority;
			}
			else if (Compare(priority, queuedPriority) < 0) {
				m_Priorities[path] = priority;
			}
			Run();
		}

		public void Unload(string path)
		{
			int users;
			if (string.IsNullOrEmpty(path) || !m_Users.TryGetValue(path, out users)) {
				return;
			}
			if (users > 1) {
				m_Users[path] = users - 1;
				return;
			}
			m_Users.Remove(path);
			// Dropping the last user also cancels a load that has not run yet.
			m_Queue.Remove(path);
			m_Priorities.Remove(path);
			m_Assets.Remove(path);
			// Removing from m_Assets only drops this loader's reference; the flag makes the
			// coroutine call OnUnloadUnusedAssets before its next load.
			m_IsUnloadPending = true;
			Run();
		}

		public bool IsLoading(string path)
		{
			return path != null && m_Priorities.ContainsKey(path);
		}

		public MeshAnimationAsset Find(string path)
		{
			MeshAnimationAsset asset;
			return path != null && m_Assets.TryGetValue(path, out asset) ? asset : null;
		}

		// Negative when a is more urgent than b.
		protected int Compare(int a, int b)
		{
			// Descending puts larger numbers first: Compare(3, 1) gives 1.CompareTo(3), which is
			// -1.
			return m_SortOrder == MeshLoadOperationSortOrder.Descending ? b.CompareTo(a) : a.CompareTo(b);
		}

		protected void Run()
		{
			if (!m_IsRunning) {
				m_IsRunning = true;
				StartCoroutine(RunCoroutine());
			}
		}

		protected IEnumerator RunCoroutine()
		{
			while (m_Queue.Count > 0 || m_IsUnloadPending) {
				// Waits a frame before each step, so loads requested in the same frame are all
				// queued before one is picked.
				yield return null;
				if (m_IsUnloadPending) {
					m_IsUnloadPending = false;
					if (OnUnloadUnusedAssets != null) {
						yield return OnUnloadUnusedAssets();
					}
				}
				if (m_Queue.Count > 0) {
					string path = m_Queue[0];
					foreach (string other in m_Queue) {
						// Strict less-than keeps the earliest queued path among equal priorities.
						if (Compare(m_Priorities[other], m_Priorities[path]) < 0) {
							path = other;
						}
					}
					m_Queue.Remove(path);
					m_Priorities.Remove(path);
					// The result is stored even when Resources.Load finds nothing, so Find returns
					// null and a repeated Load does not queue the path again.
					m_Assets[path] = Resources.Load<MeshAnimationAsset>(path);
				}
			}
			m_IsRunning = false;
		}

		#endregion

		#region MonoBehaviour

		protected void Awake()
		{
			s_Instance = this;
		}

		protected void OnDestroy()
		{
			if (ReferenceEquals(s_Instance, this)) {
				s_Instance = null;
			}
		}

		#endregion

	}

}
