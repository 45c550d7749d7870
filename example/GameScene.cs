// The game scene built in code, as a scene file would hold it, with blank placeholder art.
using App.Game;
using App.Game.Actions.Concrete;
using App.Game.Actions.Concrete.CarrotCopter;
using App.Game.Actions.Traps.Conditions;
using App.Game.Audio;
using App.Game.Cameras;
using App.Game.Flows;
using App.Game.Players;
using App.Game.Triggers;
using IxneTro;
using JalteTra;
using TalsaVio;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	public static class GameScene
	{
		public const string Name = "Game";

		// Where the house stands (its door on the street) and where the camera starts.
		static readonly Vector3 HousePosition = new Vector3(12f, 7f, 0f);

		static GameObject s_Root;

		public static void Register(System.Action<Transform> addActions = null, bool house = true)
		{
			Host.RegisterScene(Name, () => Build(addActions, house));
		}

		public static void Load(System.Action<Transform> addActions = null, bool house = true)
		{
			Host.Reset();
			Register(addActions, house);
			SceneManager.LoadScene(Name);
		}

		public static GameObject Build(System.Action<Transform> addActions = null, bool house = true)
		{
			GameObject root = s_Root = new GameObject(Name);
			root.AddComponent<MeshLoader>();
			root.AddComponent<GameController>();

			GameObject contents = Art.Child(root.transform, "Contents", Vector3.zero);
			contents.AddComponent<WrapController>();

			GameObject cameraController = Art.Child(contents.transform, "CameraController", HousePosition + new Vector3(0f, 1f, -7.5f));
			cameraController.AddComponent<CameraController>();
			GameObject camera = Art.Child(cameraController.transform, "Camera", Vector3.zero);
			camera.AddComponent<Camera>();
			camera.AddComponent<SceneCamera>();
			GameObject home = Art.Quad(camera.transform, "HomeButton", new Vector3(-1.3f, 0.95f, 2f), 0.3f, 0.3f);
			Art.Box(home, new Vector3(0.3f, 0.3f, 0.1f));
			home.AddComponent<HomeButton>();

			BuildPlayer(contents.transform);
			Art.Child(contents.transform, "AudioController", Vector3.zero).AddComponent<AudioController>();
			GameObject music = Art.Child(contents.transform, "MusicController", Vector3.zero);
			AudioSource source = music.AddComponent<AudioSource>();
			source.clip = Art.Clip("Music", 60f);
			source.loop = true;
			source.playOnAwake = false;
			music.AddComponent<MusicController>();

			Transform actions = Art.Child(contents.transform, "Actions", Vector3.zero).transform;
			if (house) BuildHouse(actions);
			if (addActions != null) addActions(actions);
			return root;
		}

		static void BuildPlayer(Transform contents)
		{
			GameObject player = Art.Child(contents, "Player", HousePosition);
			player.tag = "Player";
			player.AddComponent<PlayerController>();
			CapsuleCollider capsule = player.AddComponent<CapsuleCollider>();
			capsule.radius = 0.4f;
			capsule.height = 1.2f;
			Art.Set(player.AddComponent<AudioSet>(), "m_Entries", new[] { Art.Entry("Copter", 1f, true) });

			Transform animations = Art.Child(player.transform, "Animations", Vector3.zero).transform;
			foreach (var (name, frames, loop) in new[] { ("Idle", 30, -1), ("IdleToTurn", 6, 0), ("Turn", 9 * 16, 0), ("TurnToIdle", 6, 0),
				("Timeout0", 45, 0), ("Timeout1", 45, 0), ("CarrotCopterExitLeft", 10, 0), ("CarrotCopterExitRight", 10, 0),
				("CarrotCopterIdle", 20, -1), ("CarrotCopterTimeout0", 30, 0), ("CarrotCopterTimeout1", 30, 0) })
			{
				Art.Animator(animations, name, frames, 1.2f, 1.2f, loop);
			}

			Art.Child(player.transform, "CarrotCopterParticles", new Vector3(-0.5f, 0f, 0f)).AddComponent<ParticleSystem>();
			GameObject doneFrame = Art.Quad(Art.Child(player.transform, "CarrotCopterDone", Vector3.zero).transform, "DoneFrame", Vector3.zero, 1f, 1f);
			doneFrame.GetComponent<MeshRenderer>().enabled = false;
			Art.Set(doneFrame.AddComponent<AudioSet>(), "m_Entries", new[] { Art.Entry("Done", 1f, false) });
			doneFrame.AddComponent<CarrotCopterDone>();
		}

		// The house: the hero at home (Element1), then the hero coming out (Element2); a tap brings him out.
		static void BuildHouse(Transform actions)
		{
			GameObject house = Art.Child(actions, "House", HousePosition);
			house.AddComponent<HouseController>();
			house.AddComponent<Wrap>();
			GameObject flow = Art.Child(house.transform, "Flow", Vector3.zero);
			flow.AddComponent<FixedFlow>();
			flow.AddComponent<MeshSet>();
			flow.AddComponent<IdleWhenLastElementNotTriggeredCondition>();
			flow.AddComponent<ReleaseOnLastElementCondition>();
			Art.Animator(flow.transform, "Idle", 2, 2f, 2.5f, -1);
			Element(flow.transform, "Element1", 10, Vector3.zero);
			Element(flow.transform, "Element2", 20, new Vector3(1.2f, 0f, 0f));
		}

		// A flow element as a trap holds it: hit and done animators, player and camera blockings, and a
		// trigger box the player collides with or taps.
		public static FlowElement Element(Transform flow, string name, int hitFrames, Vector3 playerOut)
		{
			GameObject element = Art.Child(flow, name, Vector3.zero);
			FlowElement flowElement = element.AddComponent<FlowElement>();
			Art.Animator(element.transform, "Hit", hitFrames, 2f, 2.5f);
			Art.Animator(element.transform, "Done", 10, 2f, 2.5f);
			GameObject blocking = Art.Child(element.transform, "PlayerBlocking", Vector3.zero);
			Art.Child(blocking.transform, "PlayerOut", playerOut);
			blocking.AddComponent<PlayerBlocking>();
			Art.Child(element.transform, "CameraBlocking", new Vector3(0f, 1f, 0f)).AddComponent<CameraBlocking>();
			GameObject trigger = Art.Child(element.transform, "Trigger", Vector3.zero);
			Art.Box(trigger, new Vector3(3f, 2.5f, 1f)).isTrigger = true;
			trigger.AddComponent<PlayerTrigger>();
			trigger.AddComponent<PlayerTriggerAdaptor>();
			trigger.AddComponent<TouchTrigger>();
			return flowElement;
		}

		#region Lookups

		static T Find<T>() where T : Component
		{
			return s_Root ? s_Root.GetComponentInChildren<T>() : null;
		}

		public static GameController Controller { get { return Find<GameController>(); } }
		public static PlayerController Player { get { return Find<PlayerController>(); } }
		public static CameraController CameraController { get { return Find<CameraController>(); } }
		public static Camera Camera { get { return Find<Camera>(); } }
		public static WrapController Wrap { get { return Find<WrapController>(); } }
		public static HouseController House { get { return Find<HouseController>(); } }
		public static HomeButton HomeButton { get { return Find<HomeButton>(); } }

		public static Vector2 ScreenOf(Vector3 world)
		{
			return Camera.WorldToScreenPoint(world);
		}

		public static void Tap(Vector3 world)
		{
			Host.PointerDown(ScreenOf(world));
			Host.Step(1f / 30f);
			Host.PointerUp();
			Host.Step(1f / 30f);
		}

		#endregion
	}
}
