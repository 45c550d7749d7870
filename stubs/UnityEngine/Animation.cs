// Stand-in for the Unity engine's legacy animation: clips of linear curves on local positions, played by an Animation's states.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	// The stand-in interpolates linearly between keys and holds the end values outside them.
	public class AnimationCurve
	{
		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys { get; set; }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time <= b.time) return b.time > a.time ? Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public sealed class AnimationClip : Object
	{
		private struct Binding
		{
			public string path;
			public int axis;
			public AnimationCurve curve;
		}

		private readonly List<Binding> m_Bindings = new List<Binding>();

		// The time of the last key of any curve.
		public float length
		{
			get
			{
				float length = 0f;
				foreach (Binding b in m_Bindings)
				{
					if (b.curve.keys.Length > 0) length = Mathf.Max(length, b.curve.keys[b.curve.keys.Length - 1].time);
				}
				return length;
			}
		}

		// Only Transform "localPosition.x", ".y" and ".z" are animated by the stand-in.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			int axis = Array.IndexOf(new[] { "localPosition.x", "localPosition.y", "localPosition.z" }, propertyName);
			if (type != typeof(Transform) || axis < 0) return;
			m_Bindings.RemoveAll(b => b.path == relativePath && b.axis == axis);
			if (curve != null) m_Bindings.Add(new Binding { path = relativePath, axis = axis, curve = curve });
		}

		internal void Apply(Transform root, float time)
		{
			foreach (Binding b in m_Bindings)
			{
				Transform target = b.path == "" ? root : root.Find(b.path);
				if (target == null) continue;
				Vector3 p = target.localPosition;
				if (b.axis == 0) p.x = b.curve.Evaluate(time);
				else if (b.axis == 1) p.y = b.curve.Evaluate(time);
				else p.z = b.curve.Evaluate(time);
				target.localPosition = p;
			}
		}
	}

	public sealed class AnimationState
	{
		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public string name { get; private set; }
		public AnimationClip clip { get; private set; }
		// An enabled state plays: its time advances.
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float time { get; set; }
		public float length { get { return clip.length; } }

		public float normalizedTime
		{
			set { time = value * length; }
		}
	}

	public class Animation : Behaviour
	{
		internal static readonly List<Animation> s_All = new List<Animation>();

		private readonly List<AnimationState> m_States = new List<AnimationState>();
		private AnimationClip m_Clip;
		[System.NonSerialized]
		private bool m_WasOn;

		public Animation()
		{
			s_All.Add(this);
		}

		// The default clip; it has a state of its own name.
		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null) AddClip(value, value.name);
			}
		}

		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name]
		{
			get { return m_States.Find(s => s.name == name); }
		}

		public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			m_States.RemoveAll(s => s.name == newName);
			m_States.Add(new AnimationState(newName, clip));
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		// Stops the other states; the state plays on from its time at full weight.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState other in m_States)
			{
				if (other != state) Stop(other);
			}
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		private static void Stop(AnimationState state)
		{
			state.enabled = false;
			state.time = 0f;
		}

		// Every state back to time 0, applied at once.
		public void Rewind()
		{
			foreach (AnimationState state in m_States) state.time = 0f;
			Sample();
		}

		// Applies each enabled state with weight at its time.
		public void Sample()
		{
			foreach (AnimationState state in m_States)
			{
				if (state.enabled && state.weight > 0f) state.clip.Apply(transform, state.time);
			}
		}

		// Plays the default clip on becoming enabled and active when playAutomatically; advances the
		// playing states, applies them, and stops those past their end.
		private void Tick(float dt)
		{
			bool on = enabled && gameObject.activeInHierarchy;
			if (on != m_WasOn)
			{
				m_WasOn = on;
				if (on && playAutomatically) Play();
			}
			if (!on || !isPlaying) return;
			foreach (AnimationState state in m_States)
			{
				if (state.enabled) state.time += dt;
			}
			Sample();
			foreach (AnimationState state in m_States)
			{
				if (state.enabled && state.time >= state.length) Stop(state);
			}
		}

		internal static void TickAll(float dt)
		{
			s_All.RemoveAll(a => a == null);
			foreach (Animation animation in s_All.ToArray()) animation.Tick(dt);
		}
	}
}
