// Stand-in for the Unity engine: GameObject, the holder of components in the hierarchy, with activation and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> s_All = new List<GameObject>();

		/// <summary>While set (a scene builder or a clone is being made), new objects get no Awake/OnEnable yet.</summary>
		internal static bool s_Deferring;

		/// <summary>The object a component being constructed is attached to (read by Component's constructor).</summary>
		internal static GameObject s_Attaching;

		internal readonly List<Component> m_Components = new List<Component>();
		readonly Transform m_Transform;
		bool m_ActiveSelf = true;
		internal bool m_Dying;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_Name = name;
			s_All.Add(this);
			m_Transform = (Transform)EngineAttach(typeof(Transform));
		}

		public Transform transform { get { return m_Transform; } }

		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && (m_Transform.m_Parent is null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineSync();
		}

		#region Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds the [RequireComponent] types first; Awake and OnEnable run at once on an active object.</summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
			{
				Type required = require.m_Type0;
				if (!required.IsAbstract && GetComponent(required) is null) AddComponent(required);
			}
			Component component = EngineAttach(componentType);
			if (component is Behaviour behaviour) behaviour.EngineSync();
			return component;
		}

		/// <summary>Constructs a component on this object, with no message.</summary>
		internal Component EngineAttach(Type componentType)
		{
			GameObject previous = s_Attaching;
			s_Attaching = this;
			Component component;
			try
			{
				component = (Component)Activator.CreateInstance(componentType, true);
			}
			finally
			{
				s_Attaching = previous;
			}
			component.m_GameObject = this;
			m_Components.Add(component);
			if (component is MonoBehaviour behaviour) MonoBehaviour.EngineRegister(behaviour);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in m_Components)
			{
				if (component is T found) return found;
			}
			return default(T);
		}

		/// <summary>The first component that is (or implements) the type, or null.</summary>
		public Component GetComponent(Type type)
		{
			foreach (Component component in m_Components)
			{
				if (type.IsInstanceOfType(component)) return component;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in m_Components)
			{
				if (component is T match) found.Add(match);
			}
			return found.ToArray();
		}

		/// <summary>This object first, then its children depth-first; active objects only.</summary>
		public T GetComponentInChildren<T>()
		{
			List<T> found = new List<T>();
			if (activeInHierarchy) Collect(this, found, false, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		/// <summary>This object first, then its ancestors; active objects only.</summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t is not null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		/// <summary>Depth-first, then component order; this object included; inactive objects only when asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(this, found, includeInactive, false);
			return found.ToArray();
		}

		static void Collect<T>(GameObject gameObject, List<T> found, bool includeInactive, bool firstOnly)
		{
			foreach (Component component in gameObject.m_Components)
			{
				if (component is T match)
				{
					found.Add(match);
					if (firstOnly) return;
				}
			}
			foreach (Transform child in gameObject.m_Transform.m_Children)
			{
				if (!includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
				Collect(child.m_GameObject, found, includeInactive, firstOnly);
				if (firstOnly && found.Count > 0) return;
			}
		}

		#endregion

		#region Lifecycle

		/// <summary>
		/// Brings this subtree's behaviours in line with their state: on active objects Awake (once) and OnEnable for
		/// enabled behaviours; OnDisable for those no longer active and enabled; coroutines end on inactive objects.
		/// Depth-first, this object's components in order before its children.
		/// </summary>
		internal void EngineSync()
		{
			if (s_Deferring || m_Destroyed || m_Dying) return;
			foreach (Component component in m_Components.ToArray())
			{
				if (component is Behaviour behaviour) behaviour.EngineSync();
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				child.m_GameObject.EngineSync();
			}
		}

		/// <summary>Sends a message to every MonoBehaviour of this object, enabled or not, with arg when the method takes one.</summary>
		internal void EngineSendMessage(string method, object arg)
		{
			foreach (Component component in m_Components.ToArray())
			{
				if (component is MonoBehaviour behaviour && !behaviour.m_Destroyed) behaviour.EngineCall(method, arg);
			}
		}

		/// <summary>OnDisable, then OnDestroy, over the whole subtree; then it is destroyed and leaves its parent.</summary>
		internal void EngineDestroyTree()
		{
			List<GameObject> tree = new List<GameObject>();
			AddTree(this, tree);
			foreach (GameObject gameObject in tree) gameObject.m_Dying = true;
			foreach (GameObject gameObject in tree)
			{
				foreach (Component component in gameObject.m_Components.ToArray())
				{
					if (component is Behaviour behaviour) behaviour.EngineDisable();
				}
			}
			foreach (GameObject gameObject in tree)
			{
				foreach (Component component in gameObject.m_Components.ToArray())
				{
					if (component is MonoBehaviour behaviour && behaviour.m_Awoken) behaviour.EngineCall("OnDestroy", null);
				}
			}
			foreach (GameObject gameObject in tree)
			{
				foreach (Component component in gameObject.m_Components)
				{
					component.m_Destroyed = true;
					if (component is MonoBehaviour behaviour) behaviour.EngineStopAll();
				}
				gameObject.m_Destroyed = true;
			}
			m_Transform.m_Parent?.m_Children.Remove(m_Transform);
		}

		static void AddTree(GameObject gameObject, List<GameObject> tree)
		{
			tree.Add(gameObject);
			foreach (Transform child in gameObject.m_Transform.m_Children) AddTree(child.m_GameObject, tree);
		}

		internal void EngineDestroyComponent(Component component)
		{
			if (component is Transform) return;
			if (component is Behaviour behaviour) behaviour.EngineDisable();
			if (component is MonoBehaviour mono && mono.m_Awoken) mono.EngineCall("OnDestroy", null);
			component.m_Destroyed = true;
			if (component is MonoBehaviour stopped) stopped.EngineStopAll();
			m_Components.Remove(component);
		}

		/// <summary>Destroys every object at once (scene load, host reset); swallow keeps a failing OnDisable/OnDestroy from stopping it.</summary>
		internal static void EngineDestroyAll(bool swallow)
		{
			EngineForgetPendingDestroys();
			for (int pass = 0; pass < 10 && s_All.Exists(g => !g.m_Destroyed); pass++)
			{
				foreach (GameObject gameObject in s_All.ToArray())
				{
					if (gameObject.m_Destroyed || gameObject.m_Transform.m_Parent is not null) continue;
					try
					{
						gameObject.EngineDestroyTree();
					}
					catch (Exception e) when (swallow)
					{
						Console.Error.WriteLine(e);
					}
				}
			}
			EngineForgetPendingDestroys();
			EngineCompact();
		}

		internal static void EngineCompact()
		{
			s_All.RemoveAll(g => g.m_Destroyed);
			MonoBehaviour.EngineCompact();
		}

		internal static void EngineReset()
		{
			foreach (GameObject gameObject in s_All)
			{
				gameObject.m_Destroyed = true;
				foreach (Component component in gameObject.m_Components) component.m_Destroyed = true;
			}
			s_All.Clear();
			s_Deferring = false;
			s_Attaching = null;
		}

		/// <summary>Wakes the roots made while deferring, in creation order, each depth-first.</summary>
		internal static void EngineActivateRoots()
		{
			foreach (GameObject gameObject in s_All.ToArray())
			{
				if (gameObject.m_Transform.m_Parent is null) gameObject.EngineSync();
			}
		}

		#endregion

		#region Cloning

		/// <summary>Clones the subtree; returns the map from each original object and component to its clone.</summary>
		internal static Dictionary<Object, Object> EngineClone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool deferring = s_Deferring;
			s_Deferring = true;
			GameObject root;
			try
			{
				root = CloneTree(original, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component component && !(component is Transform)) CopyFields(component, (Component)pair.Value, map);
				}
			}
			finally
			{
				s_Deferring = deferring;
			}
			root.m_Name = original.m_Name + "(Clone)";
			root.m_Transform.m_LocalPosition = original.m_Transform.position;
			root.m_Transform.m_LocalRotation = original.m_Transform.rotation;
			root.m_Transform.m_LocalScale = original.m_Transform.lossyScale;
			root.EngineSync();
			return map;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(original.m_Name);
			clone.m_ActiveSelf = original.m_ActiveSelf;
			clone.tag = original.tag;
			clone.layer = original.layer;
			clone.hideFlags = original.hideFlags;
			map[original] = clone;
			map[original.m_Transform] = clone.m_Transform;
			Transform t = clone.m_Transform;
			t.m_LocalPosition = original.m_Transform.m_LocalPosition;
			t.m_LocalRotation = original.m_Transform.m_LocalRotation;
			t.m_LocalScale = original.m_Transform.m_LocalScale;
			if (parent is not null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component component in original.m_Components)
			{
				if (!(component is Transform)) map[component] = clone.EngineAttach(component.GetType());
			}
			foreach (Transform child in original.m_Transform.m_Children)
			{
				CloneTree(child.m_GameObject, t, map);
			}
			return clone;
		}

		/// <summary>
		/// Copies what the engine serializes: on script types public fields and [SerializeField] ones, never
		/// [NonSerialized]; on the engine's own components every field of a serializable kind. Enabled is kept.
		/// </summary>
		static void CopyFields(Component original, Component clone, Dictionary<Object, Object> map)
		{
			if (original is Behaviour behaviour) ((Behaviour)clone).m_Enabled = behaviour.m_Enabled;
			for (Type type = original.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				CopyDeclaredFields(type, original, clone, map, 0, type.Assembly == typeof(Object).Assembly);
			}
		}

		static void CopyDeclaredFields(Type type, object original, object clone, Dictionary<Object, Object> map, int depth, bool allFields)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(field.FieldType)) continue;
				if (!allFields && !field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) continue;
				field.SetValue(clone, CloneValue(field.GetValue(original), map, depth));
			}
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
			if (type.IsValueType) return true;
			return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
				&& type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type);
		}

		static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value is null) return null;
			if (value is Object obj) return map.TryGetValue(obj, out Object clone) ? clone : obj;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string) return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(CloneValue(item, map, depth));
				return copy;
			}
			if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return value;
			object result = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
			if (!type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				result = Activator.CreateInstance(type, true);
			}
			if (depth < 8)
			{
				for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				{
					CopyDeclaredFields(t, value, result, map, depth + 1, false);
				}
			}
			return result;
		}

		#endregion
	}
}
