// The stand-in's host side, not Unity API: frame steps, scenes built by code, and reset.
//
// How it runs:
// - Host.Step(dt) is one frame: Time advances; EngineServices.BeginFrame (pointer latch) and FixedStep (triggers,
//   Rigidbody2D); coroutines waiting on WaitForFixedUpdate; Start for awake, enabled behaviours not yet started
//   (also those added meanwhile); Update; the other coroutines (null, WaitForSeconds, Coroutine, AsyncOperation)
//   whose wait is over; Invoke; EngineServices.Tick (audio, particles, animation); LateUpdate;
//   EngineServices.VisibilityStep; the destroys asked for during the frame; a scene load asked for during the frame.
//   A coroutine resumes at the earliest in the frame after the one it yielded in.
// - Outside a scene load, the engine behaves as Unity does at run time: new GameObject() is active at the root,
//   AddComponent and Instantiate run Awake and OnEnable before they return, SetActive and enabled fire their messages.
// - Scenes: RegisterScene(name, build) keeps a builder. SceneManager.LoadScene(name) (at once outside a frame, at
//   the end of the frame inside one) destroys every object at once (OnDisable, then OnDestroy), makes name the
//   active scene and runs its builder, if any, while lifecycle is deferred: objects and components it makes get no
//   message. Then the scene wakes: each root in creation order, depth-first (an object's components in order, then
//   its children in order), gets Awake then OnEnable on each of its components on active objects. So a builder
//   puts what others register with (WrapController) on an earlier root or on an ancestor of them. Start follows
//   in the next Step, before Update.
// - Reset() forgets everything (objects, coroutines, invokes, scenes, time) and calls EngineServices.Reset();
//   Random is left alone. OnDisable/OnDestroy still run on the objects it destroys; their failures are only logged.
// - Exceptions from scripts are not swallowed: they leave Step, as a test wants to see them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Host
	{
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		internal static string s_ActiveScene = "";
		static string s_PendingScene;
		static bool s_InFrame;

		/// <summary>Steps one frame of dt seconds.</summary>
		public static void Step(float dt)
		{
			s_InFrame = true;
			try
			{
				Time.EngineAdvance(dt);
				EngineServices.BeginFrame();
				EngineServices.FixedStep(dt);
				Coroutine.EngineResume(true);
				MonoBehaviour.EngineStartPhase();
				MonoBehaviour.EngineUpdatePhase("Update");
				Coroutine.EngineResume(false);
				MonoBehaviour.EngineInvokePhase();
				EngineServices.Tick(dt);
				MonoBehaviour.EngineUpdatePhase("LateUpdate");
				EngineServices.VisibilityStep();
				Object.EngineFlushDestroys();
			}
			finally
			{
				s_InFrame = false;
			}
			if (s_PendingScene != null)
			{
				string scene = s_PendingScene;
				s_PendingScene = null;
				EngineLoadScene(scene);
			}
		}

		/// <summary>Steps frames of dt seconds until that much time has passed.</summary>
		public static void Run(float seconds, float dt = 1f / 30f)
		{
			int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
			for (int i = 0; i < frames; i++) Step(dt);
		}

		/// <summary>Registers the code that builds a scene; SceneManager.LoadScene(name) runs it.</summary>
		public static void RegisterScene(string name, Action build)
		{
			s_Scenes[name] = build;
		}

		/// <summary>Destroys every object at once and forgets scenes, time, coroutines and invokes.</summary>
		public static void Reset()
		{
			try
			{
				GameObject.EngineDestroyAll(true);
			}
			finally
			{
				GameObject.EngineReset();
				MonoBehaviour.EngineReset();
				Coroutine.EngineReset();
				Object.EngineForgetPendingDestroys();
				Time.EngineReset();
				Application.targetFrameRate = -1;
				s_Scenes.Clear();
				s_ActiveScene = "";
				s_PendingScene = null;
				s_InFrame = false;
				EngineServices.Reset();
			}
		}

		internal static void EngineLoadScene(string name)
		{
			if (s_InFrame)
			{
				s_PendingScene = name;
				return;
			}
			GameObject.EngineDestroyAll(false);
			s_ActiveScene = name;
			if (!s_Scenes.TryGetValue(name, out Action build) || build == null) return;
			GameObject.s_Deferring = true;
			try
			{
				build();
			}
			finally
			{
				GameObject.s_Deferring = false;
			}
			GameObject.EngineActivateRoots();
		}
	}
}
