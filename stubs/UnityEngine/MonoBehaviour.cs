// Stand-in for the Unity engine: MonoBehaviour, a script component; its messages are found by reflection, coroutines and Invoke run in the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal bool m_Awoken;
		internal bool m_Started;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		sealed class PendingInvoke
		{
			public MonoBehaviour Target;
			public string Method;
			public double Due;
			public int Frame;
		}

		#region Coroutines and Invoke

		/// <summary>Runs the first step at once; null when the object is inactive.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutine.EngineStart(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartByName(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartByName(methodName, value, true);
		}

		Coroutine StartByName(string methodName, object value, bool hasValue)
		{
			MethodInfo method = EngineFindMethod(GetType(), methodName, hasValue ? 1 : 0) ?? EngineFindMethod(GetType(), methodName, hasValue ? 0 : 1);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
			IEnumerator routine = (IEnumerator)method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			return Coroutine.EngineStart(this, routine, methodName);
		}

		/// <summary>Stops every coroutine of this behaviour that was started with that name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine coroutine in m_Coroutines.ToArray())
			{
				if (coroutine.m_Name == methodName) coroutine.EngineStop();
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (m_Coroutines.Contains(routine)) routine.EngineStop();
		}

		public void StopAllCoroutines()
		{
			EngineStopAll();
		}

		internal void EngineStopAll()
		{
			foreach (Coroutine coroutine in m_Coroutines.ToArray()) coroutine.EngineStop();
		}

		/// <summary>Calls the method after that many seconds of scaled time, even if the behaviour is disabled.</summary>
		public void Invoke(string methodName, float time)
		{
			s_Invokes.Add(new PendingInvoke { Target = this, Method = methodName, Due = Time.s_Time + time, Frame = Time.frameCount });
		}

		#endregion

		#region Messages

		/// <summary>
		/// The most derived declaration of an instance method with that name and parameter count, of any access level,
		/// from the type up to (not including) MonoBehaviour.
		/// </summary>
		internal static MethodInfo EngineFindMethod(Type type, string name, int parameterCount)
		{
			(Type, string, int) key = (type, name, parameterCount);
			if (s_Methods.TryGetValue(key, out MethodInfo cached)) return cached;
			MethodInfo found = null;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (method.Name == name && !method.IsGenericMethodDefinition && !method.IsAbstract && method.GetParameters().Length == parameterCount)
					{
						found = method;
						break;
					}
				}
			}
			s_Methods[key] = found;
			return found;
		}

		/// <summary>
		/// Calls a message: with arg (when not null) if a one-parameter declaration accepts it, else the parameterless one.
		/// A message that returns an IEnumerator (Start) runs as a coroutine.
		/// </summary>
		internal void EngineCall(string name, object arg)
		{
			MethodInfo method = arg == null ? null : EngineFindMethod(GetType(), name, 1);
			object[] args = null;
			if (method != null && method.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
			{
				args = new[] { arg };
			}
			else
			{
				method = EngineFindMethod(GetType(), name, 0);
			}
			if (method == null) return;
			object result = method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			if (result is IEnumerator routine) StartCoroutine(routine);
		}

		#endregion

		#region Frame loop

		internal static void EngineRegister(MonoBehaviour behaviour)
		{
			s_Behaviours.Add(behaviour);
		}

		/// <summary>Start, once, for every awake behaviour that is enabled on an active object (also those added meanwhile).</summary>
		internal static void EngineStartPhase()
		{
			for (int i = 0; i < s_Behaviours.Count; i++)
			{
				MonoBehaviour behaviour = s_Behaviours[i];
				if (behaviour.m_Started || !behaviour.m_Running || behaviour.m_Destroyed) continue;
				behaviour.m_Started = true;
				behaviour.EngineCall("Start", null);
			}
		}

		/// <summary>Update or LateUpdate on every started behaviour that is enabled on an active object.</summary>
		internal static void EngineUpdatePhase(string message)
		{
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (behaviour.m_Started && behaviour.m_Running && !behaviour.m_Destroyed) behaviour.EngineCall(message, null);
			}
		}

		internal static void EngineInvokePhase()
		{
			foreach (PendingInvoke invoke in s_Invokes.ToArray())
			{
				if (invoke.Target.m_Destroyed)
				{
					s_Invokes.Remove(invoke);
				}
				else if (Time.frameCount > invoke.Frame && Time.s_Time >= invoke.Due - Time.Epsilon)
				{
					s_Invokes.Remove(invoke);
					MethodInfo method = EngineFindMethod(invoke.Target.GetType(), invoke.Method, 0);
					if (method != null) method.Invoke(invoke.Target, BindingFlags.DoNotWrapExceptions, null, null, null);
				}
			}
		}

		internal static void EngineCompact()
		{
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Invokes.RemoveAll(i => i.Target.m_Destroyed);
		}

		internal static void EngineReset()
		{
			s_Behaviours.Clear();
			s_Invokes.Clear();
		}

		#endregion
	}
}
