// Stand-in for the Unity engine: Object, the base of everything the engine owns (identity, null after Destroy, Destroy, Instantiate).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal string m_Name = "";
		internal bool m_Destroyed;

		static readonly List<Object> s_PendingDestroy = new List<Object>();

		/// <summary>On a component, the name of its GameObject.</summary>
		public string name
		{
			get { return this is Component c && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name; }
			set
			{
				if (this is Component c && c.m_GameObject is not null) c.m_GameObject.m_Name = value;
				else m_Name = value;
			}
		}

		public HideFlags hideFlags { get; set; }

		public static implicit operator bool(Object obj)
		{
			return obj is not null && !obj.m_Destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a;
			bool bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other) { return ReferenceEquals(this, other); }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>Destroyed at the end of the frame: OnDisable, then OnDestroy; afterwards the object is == null.</summary>
		public static void Destroy(Object obj)
		{
			if (obj && !s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
		}

		/// <summary>
		/// A component's GameObject is cloned with its whole subtree (serialized fields copied, references
		/// inside the subtree remapped), put at the root with the original's world pose, and woken before this returns.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			Component component = original as Component;
			return (T)GameObject.EngineClone(component.gameObject)[component];
		}

		/// <summary>Runs the destroys asked for during the frame (and those their OnDestroy asks for).</summary>
		internal static void EngineFlushDestroys()
		{
			while (s_PendingDestroy.Count > 0)
			{
				Object[] pending = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object obj in pending)
				{
					EngineDestroyNow(obj);
				}
			}
			GameObject.EngineCompact();
		}

		internal static void EngineDestroyNow(Object obj)
		{
			if (obj is null || obj.m_Destroyed) return;
			if (obj is GameObject gameObject) gameObject.EngineDestroyTree();
			else if (obj is Component component) component.m_GameObject.EngineDestroyComponent(component);
			else obj.m_Destroyed = true;
		}

		internal static void EngineForgetPendingDestroys()
		{
			s_PendingDestroy.Clear();
		}
	}
}
