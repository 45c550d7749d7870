// Stand-in for the Unity engine: coroutines and what they yield (YieldInstruction, WaitForSeconds, WaitForFixedUpdate, Coroutine, AsyncOperation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>Resumes once that much scaled time has passed, no earlier than the next frame.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	/// <summary>Resumes in the next frame's fixed-update stage.</summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>Done on the frame given (Resources.UnloadUnusedAssets: the next one).</summary>
	public class AsyncOperation : YieldInstruction
	{
		readonly int m_DoneFrame;

		internal AsyncOperation(int doneFrame)
		{
			m_DoneFrame = doneFrame;
		}

		public bool isDone { get { return Time.frameCount >= m_DoneFrame; } }
	}

	/// <summary>
	/// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested, its first step at once) and
	/// what the top one waits for. Yielding a Coroutine waits until it ends; null or any other value waits a frame.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		readonly MonoBehaviour m_Owner;
		internal readonly string m_Name;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		bool m_Done;
		object m_Wait;
		int m_WaitFrame;
		double m_ResumeAt;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			m_Owner = owner;
			m_Name = name;
			m_Stack.Push(routine);
		}

		internal static Coroutine EngineStart(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null || owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started on '" + owner.name + "': " + (routine == null ? "no routine" : "the game object is inactive or destroyed"));
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine, name);
			owner.m_Coroutines.Add(coroutine);
			s_Running.Add(coroutine);
			coroutine.Advance();
			return coroutine;
		}

		internal void EngineStop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		/// <summary>Steps until something is yielded that must be waited for, or the coroutine ends or is stopped.</summary>
		void Advance()
		{
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch
				{
					EngineStop();
					throw;
				}
				if (m_Done) return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) EngineStop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					m_Stack.Push(nested);
					continue;
				}
				m_Wait = yielded;
				m_WaitFrame = Time.frameCount;
				if (yielded is WaitForSeconds seconds) m_ResumeAt = Time.s_Time + seconds.m_Seconds;
				return;
			}
		}

		bool Ready
		{
			get
			{
				if (Time.frameCount <= m_WaitFrame) return false;
				if (m_Wait is WaitForSeconds) return Time.s_Time >= m_ResumeAt - Time.Epsilon;
				if (m_Wait is Coroutine other) return other.m_Done;
				if (m_Wait is AsyncOperation operation) return operation.isDone;
				return true;
			}
		}

		/// <summary>Resumes, in start order, the coroutines whose wait is over: those on WaitForFixedUpdate in the fixed stage, the others after Update.</summary>
		internal static void EngineResume(bool fixedStage)
		{
			foreach (Coroutine coroutine in s_Running.ToArray())
			{
				if (!coroutine.m_Done && (coroutine.m_Wait is WaitForFixedUpdate) == fixedStage && coroutine.Ready) coroutine.Advance();
			}
			s_Running.RemoveAll(c => c.m_Done);
		}

		internal static void EngineReset()
		{
			foreach (Coroutine coroutine in s_Running) coroutine.m_Done = true;
			s_Running.Clear();
		}
	}
}
