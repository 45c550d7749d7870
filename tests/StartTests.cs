/*
 * Covers start-up of the game scene and the systems it wires together: the house trap, music, home
 * button, device settings and preloading, touch dispatch, the player's flight and idle animations,
 * camera snapping and trapping, and world wrapping. Most tests load through GameScene.Load and
 * advance time with Host. LoadOn instead resets the host with faked core and memory counts before
 * loading, and J3 registers a scene of its own. The helpers Watch, Press, MoveTo and Release step
 * the host themselves, so an assertion right after one of them already sees at least one more
 * frame.
 */
using System.Collections.Generic;
using System.Linq;
using App.Game;
using App.Game.Actions.Traps;
using App.Game.Cameras;
using App.Game.Players;
using Example;
using IxneTro;
using JalteTra;
using PelneTra;
using TalsaVio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Touch = PelneTra.Touch;

namespace Game.Tests
{
	public class StartTests
	{
		/// <summary>
		/// One frame at 30 fps, used by every helper step.
		/// </summary>
		const float Dt = 1f / 30f;

		// The player animator whose renderer shows.
		static string Shown()
		{
			// Takes the first animator under the player's Animations whose renderer is on, or "-"
			// when none is.
			MeshAnimator shown = GameScene.Player.transform.Find("Animations").GetComponentsInChildren<MeshAnimator>()
				.FirstOrDefault(a => a.GetComponent<MeshRenderer>().enabled);
			return shown ? shown.name : "-";
		}

		// Frames of seconds, noting each change of what f returns.
		static List<T> Watch<T>(float seconds, System.Func<T> f)
		{
			// Starts with the current value and appends a new one only when it differs from the
			// last, so a value held over many frames appears once. On a change f is called twice,
			// so it must give the same answer within a frame. Three seconds come to about 90
			// steps.
			List<T> seen = new List<T> { f() };
			for (float t = 0f; t < seconds; t += Dt)
			{
				Host.Step(Dt);
				if (!Equals(seen[seen.Count - 1], f())) seen.Add(f());
			}
			return seen;
		}

		/// <summary>
		/// Converts the world point to a screen point and steps one frame, so the event has been
		/// dispatched by the time it returns.
		/// </summary>
		static void Press(Vector3 world) { Host.PointerDown(GameScene.ScreenOf(world)); Host.Step(Dt); }
		static void MoveTo(Vector3 world) { Host.PointerMove(GameScene.ScreenOf(world)); Host.Step(Dt); }
		static void Release() { Host.PointerUp(); Host.Step(Dt); }
		static string Scene() { return SceneManager.GetActiveScene().name; }

		static void Near(Vector3 expected, Vector3 actual)
		{
			// Passes when the two vectors are within 0.01 m of each other, naming both on failure.
			Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
		}

		static void LoadOn(int? cores, int? memory, System.Action<Transform> addActions)
		{
			// Resets the host, then sets the faked processor count and memory size before
			// registering and loading, since start-up reads them; null leaves the default.
			Host.Reset();
			Host.ProcessorCount = cores;
			Host.SystemMemorySize = memory;
			GameScene.Register(addActions);
			SceneManager.LoadScene(GameScene.Name);
		}

		[Fact]
		public void J1_GameSceneStartsTheHouseMusicHomeAndDeviceSettings()
		{
			LoadOn(null, null, a => Art.Animator(a, "Sign", 2, asyncPath: "Signs/Sign"));
			TrapController house = GameScene.House;
			// On the first frame the house is still Idle; on the second it is Done on Element1,
			// with the player trapped and the camera idle at the house's out position.
			Host.Step(Dt);
			Assert.Equal(TrapState.Idle, house.State);
			Host.Step(Dt);
			Assert.Equal(TrapState.Done, house.State);
			Assert.Equal("Element1", house.Flow.Current.name);
			Assert.True(house.Flow.Current.DoneAnimator.IsComplete);
			Assert.Equal(PlayerState.Trapped, GameScene.Player.State);
			Assert.Equal(CameraState.Idle, GameScene.CameraController.State);
			Near(house.Flow.Current.CameraBlocking.OutPosition, GameScene.Camera.transform.position);
			// The music starts near silent and fades up to 0.3–0.8 within 0.5 s.
			AudioSource music = GameScene.Controller.MusicController.Source;
			Assert.True(music.volume < 0.1f);
			HomeButton home = GameScene.HomeButton;
			Host.Run(0.5f);
			Assert.InRange(music.volume, 0.3f, 0.8f);
			Assert.True(music.isPlaying);
			// At 0.5 s the home button still has no action and is hidden; by 1.1 s it has both.
			Assert.Null(home.Action);
			Assert.False(home.GetComponent<MeshRenderer>().enabled);
			Host.Run(0.6f);
			Assert.NotNull(home.Action);
			Assert.True(home.GetComponent<MeshRenderer>().enabled);
			// The sign's async path has been preloaded, the frame rate is left at -1, and an
			// unload handler is set while the controller is enabled; disabling the controller
			// clears the handler.
			Assert.NotNull(MeshLoader.Instance.Find("Signs/Sign"));
			Assert.Equal(-1, Application.targetFrameRate);
			Assert.NotNull(MeshLoader.Instance.OnUnloadUnusedAssets);
			GameScene.Controller.enabled = false;
			Assert.Null(MeshLoader.Instance.OnUnloadUnusedAssets);

			// A slow device drops the pigeon wire and static one-mesh scenery, and lowers frame rate and detail.
			MeshAnimator one = null, two = null, async = null;
			// With one core, the PigeonWire action is removed and the one-mesh background animator
			// is disabled, while the two-mesh and async ones keep running.
			LoadOn(1, null, a =>
			{
				Art.Child(a, "PigeonWire", Vector3.zero);
				Transform background = Art.Child(a.parent, "Background", Vector3.zero).transform;
				one = Art.Animator(background, "One", 1);
				two = Art.Animator(background, "Two", 2);
				async = Art.Animator(background, "Async", 1, asyncPath: "Background/Async");
			});
			Host.Run(0.2f);
			Assert.Null(GameScene.Controller.transform.Find("Contents/Actions/PigeonWire"));
			Assert.False(one.enabled);
			Assert.True(two.enabled && async.enabled);
			Assert.Equal(30, Application.targetFrameRate);
			Assert.Equal(0, Shader.globalMaximumLOD);

			// A low-memory device preloads nothing.
			LoadOn(null, 512, a => Art.Animator(a, "Sign", 2, asyncPath: "Signs/Sign"));
			// With 512 the sign is neither loading nor loaded, and the handler still returns a
			// value when called.
			Host.Run(0.2f);
			Assert.False(MeshLoader.Instance.IsLoading("Signs/Sign") || MeshLoader.Instance.Find("Signs/Sign"));
			Assert.NotNull(MeshLoader.Instance.OnUnloadUnusedAssets());
		}

		[Fact]
		public void J2_HomeButtonFadesTheMusicAndGoesToTitle()
		{
			GameScene.Load();
			Host.Run(1.2f);
			TouchDispatcher dispatcher = TouchDispatcher.Instance;
			AudioSource music = GameScene.Controller.MusicController.Source;
			// Pressing and releasing the home button disables touch dispatch at once.
			Host.PointerDown(GameScene.ScreenOf(GameScene.HomeButton.transform.position));
			Host.Step(Dt);
			Release();
			Assert.False(dispatcher.enabled);
			// At 0.5 s the music is fading but still at 0.2–0.8, the house is still Done and the
			// game scene is still active; by 1.1 s Title is active, dispatch is back on and no
			// player remains.
			Host.Run(0.5f);
			Assert.InRange(music.volume, 0.2f, 0.8f);
			Assert.Equal(TrapState.Done, GameScene.House.State);
			Assert.Equal(GameScene.Name, Scene());
			Host.Run(0.6f);
			Assert.Equal("Title", Scene());
			Assert.True(dispatcher.enabled);
			Assert.Null(GameScene.Player);
		}

		[Fact]
		public void J3_PlainGameSceneShowsItsHomeButtonAndGoesToTitle()
		{
			// GameScene.Load is not used here, so the host is reset by hand before the bare scene
			// is registered: a GameSceneController, a camera, and a home button quad in front of
			// the camera.
			Host.Reset();
			HomeButton home = null;
			Host.RegisterScene("Plain", () =>
			{
				GameObject root = new GameObject("Plain");
				root.AddComponent<GameSceneController>();
				GameObject camera = Art.Child(root.transform, "Camera", new Vector3(0f, 0f, -10f));
				camera.AddComponent<Camera>();
				GameObject button = Art.Quad(camera.transform, "HomeButton", new Vector3(0f, 0f, 2f), 0.3f, 0.3f);
				home = button.AddComponent<HomeButton>();
			});
			SceneManager.LoadScene("Plain");
			Host.Step(Dt);
			// The button gets its action on the first frame, yet stays hidden until some time
			// between 0.9 and 1.1 s.
			Assert.NotNull(home.Action);
			Host.Run(0.9f);
			Assert.False(home.GetComponent<MeshRenderer>().enabled);
			Host.Run(0.2f);
			Assert.True(home.GetComponent<MeshRenderer>().enabled);
			// Invoking the action directly leads to Title within 1.1 s.
			home.Action();
			Host.Run(1.1f);
			Assert.Equal("Title", Scene());
		}

		/// <summary>
		/// Logs each callback under its name; OnTouchBegan returns Accepts, which decides whether
		/// the observer takes the touch.
		/// </summary>
		class Observer : ISingleTouchObserver
		{
			public string Name;
			public bool Accepts;
			public List<string> Log;

			public bool OnTouchBegan(Touch touch) { Log.Add(Name + " began"); return Accepts; }
			public void OnTouchMoved(Touch touch) { Log.Add(Name + " moved"); }
			public void OnTouchEnded(Touch touch) { Log.Add(Name + " ended"); }
			public void OnTouchCancelled(Touch touch) { Log.Add(Name + " cancelled"); }
		}

		[Fact]
		public void J4_TouchesGoByPriorityToOwnersUntilOneSwallows()
		{
			GameScene.Load(house: false);
			Host.Step(Dt);
			List<string> log = new List<string>();
			TouchDispatcher dispatcher = TouchDispatcher.Instance;
			// c, at priority 10, is asked first and declines; a and b share priority 5 and are
			// asked in the order they were added; b's extra true swallows the touch, so d at
			// priority 1 never hears it.
			dispatcher.Add(new Observer { Name = "a", Accepts = true, Log = log }, 5);
			dispatcher.Add(new Observer { Name = "d", Accepts = true, Log = log }, 1);
			dispatcher.Add(new Observer { Name = "b", Accepts = true, Log = log }, 5, true);
			dispatcher.Add(new Observer { Name = "c", Accepts = false, Log = log }, 10);
			Vector3 away = GameScene.Player.transform.position + new Vector3(3f, 0f, 0f);
			Press(away);
			MoveTo(away + Vector3.up);
			Release();
			Assert.Equal(new[] { "c began", "a began", "b began", "a moved", "b moved", "a ended", "b ended" }, log);
			// The player stays Idle, so the touch did not reach it either.
			Assert.Equal(PlayerState.Idle, GameScene.Player.State);

			log.Clear();
			// Disabling the dispatcher while the touch is down cancels it for a and b instead of
			// ending it.
			Press(away);
			dispatcher.enabled = false;
			Release();
			dispatcher.enabled = true;
			Host.Step(Dt);
			Assert.Equal(new[] { "c began", "a began", "b began", "a cancelled", "b cancelled" }, log);

			log.Clear();
			// A disabled dispatcher delivers nothing at all.
			dispatcher.enabled = false;
			GameScene.Tap(away);
			Assert.Empty(log);
		}

		[Fact]
		public void J5_AudioSetExamplePlaysTouchSounds()
		{
			AudioSet set = null;
			GameScene.Load(a =>
			{
				GameObject sounds = Art.Child(a, "Sounds", Vector3.zero);
				set = sounds.AddComponent<AudioSet>();
				// Two entries keyed TouchBegan and TouchEnded are set into the private m_Entries
				// field; the AudioSetExample added next plays the first on press and the second on
				// release.
				Art.Set(set, "m_Entries", new[]
				{
					new AudioSet.Entry { Key = "TouchBegan", Clips = new[] { Art.Clip("Began", 0.5f) } },
					new AudioSet.Entry { Key = "TouchEnded", Clips = new[] { Art.Clip("Ended", 0.5f) } }
				});
				sounds.AddComponent<AudioSetExample>();
			}, house: false);
			Host.Step(Dt);
			Press(new Vector3(5f, 5f, 0f));
			Assert.True(set.IsPlaying("TouchBegan"));
			Assert.False(set.IsPlaying("TouchEnded"));
			Release();
			Assert.True(set.IsPlaying("TouchEnded"));
		}

		[Fact]
		public void J6_PlayerTurnsAndFliesToATapAndFollowsADrag()
		{
			GameScene.Load(house: false);
			Host.Run(0.2f);
			PlayerController player = GameScene.Player;
			Vector3 target = player.transform.position + new Vector3(4f, 1.5f, 0f);
			// A tap 4 m right and 1.5 m up sets Move at once.
			GameScene.Tap(target);
			Assert.Equal(PlayerState.Move, player.State);
			bool tilted = false;
			// Over 3 s the shown animator goes IdleToTurn, Turn, TurnToIdle, Idle, and the body
			// tilts more than 1° at some point; the player ends Idle at the target x, compared to
			// one decimal.
			List<string> shown = Watch(3f, () =>
			{
				float z = player.transform.localEulerAngles.z;
				tilted |= z > 1f && z < 359f;
				return Shown();
			});
			Assert.Equal(new[] { "IdleToTurn", "Turn", "TurnToIdle", "Idle" }, shown.Skip(shown.IndexOf("IdleToTurn")));
			Assert.True(tilted);
			Assert.Equal(PlayerState.Idle, player.State);
			Assert.Equal(target.x, player.transform.position.x, 1);
			// While idle, the player hovers up and down by 0.05–0.11 m over 2 s.
			List<float> heights = Watch(2f, () => player.transform.position.y);
			Assert.InRange(heights.Max() - heights.Min(), 0.05f, 0.11f);

			// Twenty moves of 0.1 m drag the finger 2 m; held for 1 s, the player's x scale
			// reaches 1.25, and on release the player is under the finger.
			Vector3 finger = player.transform.position;
			Press(finger);
			for (int i = 0; i < 20; i++) MoveTo(finger += new Vector3(0.1f, 0f, 0f));
			Host.Run(1f);
			Assert.Equal(1.25f, player.transform.localScale.x, 2);
			Release();
			Assert.Equal(finger.x, player.transform.position.x, 1);

			// Four taps near the top of the screen, at depth 7.5, lift the player to at least 14 m
			// but stay 0.55 m short of HeightInMeters. The camera settles at HeightInMeters −
			// 4.33.
			for (int i = 0; i < 4; i++)
			{
				GameScene.Tap(GameScene.Camera.ScreenToWorldPoint(new Vector3(512f, 760f, 7.5f)));
				Host.Run(1.5f);
			}
			Assert.InRange(player.transform.position.y, 14f, App.Game.Game.HeightInMeters - 0.55f);
			Assert.Equal(App.Game.Game.HeightInMeters - 8.66f / 2f, GameScene.Camera.transform.position.y, 1);

			// Snapped to a plain point, it flies there and calls back.
			bool snapped = false;
			player.Snap(player.transform.position + new Vector3(-2f, 0f, 0f), () => snapped = true);
			// The callback fires within 3 s, and the state is then Snapped.
			Assert.True(Frames.Until(() => snapped, 3f));
			Assert.Equal(PlayerState.Snapped, player.State);
		}

		[Fact]
		public void J7_IdlePlayerPlaysTimeoutsInTurnAndATouchCutsThemShort()
		{
			GameScene.Load(house: false);
			// 14 s of idling play Timeout0 and then Timeout1, each between spells of Idle.
			List<string> shown = Watch(14f, Shown);
			Assert.Equal(new[] { "Idle", "Timeout0", "Idle", "Timeout1", "Idle" }, shown.Take(5));

			// Steps up to 300 frames (10 s) until some timeout shows; a press on the player then
			// replaces it within the press's one frame.
			for (int i = 0; i < 300 && !Shown().StartsWith("Timeout"); i++) Host.Step(Dt);
			string timeout = Shown();
			Press(GameScene.Player.transform.position);
			Assert.StartsWith("Timeout", timeout);
			Assert.NotEqual(timeout, Shown());
		}

		[Fact]
		public void J8_CameraSnapsIsTrappedOnATrackingAnimationIsReleasedAndShakes()
		{
			CameraBlocking snap = null, trap = null;
			GameScene.Load(a =>
			{
				// Snap is a plain blocking at (20, 9). Trap holds a CameraTracking child 7.5 m
				// toward the camera, whose Track clip moves it 3 m right over 1 s and does not
				// play on its own.
				snap = Art.Child(a, "Snap", new Vector3(20f, 9f, 0f)).AddComponent<CameraBlocking>();
				GameObject blocking = Art.Child(a, "Trap", new Vector3(30f, 8f, 0f));
				GameObject tracking = Art.Child(blocking.transform, "CameraTracking", new Vector3(0f, 0f, -7.5f));
				tracking.AddComponent<CameraTracking>();
				Animation animation = tracking.GetComponent<Animation>();
				animation.playAutomatically = false;
				AnimationClip clip = new AnimationClip { name = "Track" };
				clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, 1f, 3f));
				animation.clip = clip;
				trap = blocking.AddComponent<CameraBlocking>();
			}, house: false);
			Host.Run(0.5f);
			CameraController camera = GameScene.CameraController;
			bool snapped = false;
			// Snap sets Other and moves the camera over about a second: it is at 13–19 m at 0.5 s,
			// and by 1.1 s the callback has fired and it sits at (20, 9, −7.5).
			camera.Snap(snap, () => snapped = true);
			Assert.Equal(CameraState.Other, camera.State);
			Host.Run(0.5f);
			Assert.False(snapped);
			Assert.InRange(camera.transform.position.x, 13f, 19f);
			Host.Run(0.6f);
			Assert.True(snapped);
			Near(new Vector3(20f, 9f, -7.5f), camera.transform.position);

			// Trapping jumps the camera to x 30 and then follows the linear clip: 31.5 at 0.5 s
			// and 33 at the clip's end.
			camera.Trap(trap);
			Assert.Equal(30f, camera.transform.position.x, 2);
			Host.Run(0.5f);
			Assert.InRange(camera.transform.position.x, 31.2f, 31.8f);
			Host.Run(0.7f);
			Assert.Equal(33f, camera.transform.position.x, 2);

			// Release hands the camera back to the player at once, starting from the blocking's
			// out position; within 2 s it is over the player's x to the nearest meter.
			camera.Release(trap);
			Assert.Equal(CameraState.Player, camera.State);
			Near(trap.OutPosition, camera.transform.position);
			Host.Run(2f);
			Assert.Equal(GameScene.Player.transform.position.x, camera.transform.position.x, 0);

			Transform lens = GameScene.Camera.transform;
			// Shake(1, 0.5) offsets the lens at once; 0.6 s later both its local position and its
			// angles are back to zero.
			camera.Shake(1f, 0.5f);
			Host.Step(Dt);
			Assert.NotEqual(Vector3.zero, lens.localPosition);
			Host.Run(0.6f);
			Near(Vector3.zero, lens.localPosition);
			Near(Vector3.zero, lens.localEulerAngles);

			// A snap during a shake leaves the shake to reset the lens.
			camera.Shake(1f, 0.5f);
			Host.Step(Dt);
			// The snap lands within 1.2 s with the lens still zeroed.
			camera.Snap(snap, null);
			Host.Run(1.2f);
			Near(Vector3.zero, lens.localPosition);
			Near(Vector3.zero, lens.localEulerAngles);
		}

		/// <summary>
		/// Records each hard wrap as "dx,dy".
		/// </summary>
		class WrapObserver : IHardWrapObserver
		{
			public List<string> Wraps = new List<string>();
			public void OnHardWrap(int dx, int dy) { Wraps.Add(dx + "," + dy); }
		}

		[Fact]
		public void J9_WorldWrapsCameraPlayerItemsObserversAndParticles()
		{
			Wrap far = null, deep = null, bob = null, early = null;
			ParticleSystem particles = null;
			GameScene.Load(a =>
			{
				// Far sits at 40, away from the camera's start; Deep has its private m_UseZ turned
				// on by reflection; Bob also bobs; the particles stay still for 100 s, so one
				// emitted particle can be followed.
				far = Art.Child(a, "Far", new Vector3(40f, 7f, 0f)).AddComponent<Wrap>();
				deep = Art.Child(a, "Deep", new Vector3(10f, 7f, 2f)).AddComponent<Wrap>();
				typeof(Wrap).GetField("m_UseZ", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(deep, true);
				GameObject bobbing = Art.Child(a, "Bob", new Vector3(8f, 7f, 0f));
				bob = bobbing.AddComponent<Wrap>();
				bobbing.AddComponent<BobBehaviour>();
				particles = Art.Child(a, "Particles", new Vector3(11f, 7f, 0f)).AddComponent<ParticleSystem>();
				particles.startSpeed = 0f;
				particles.startLifetime = 100f;

				// An item that wakes before the WrapController: "Contents" moves after it.
				Transform contents = a.parent, root = contents.parent;
				early = Art.Child(root, "Early", new Vector3(40f, 7f, 0f)).AddComponent<Wrap>();
				// Detaching and reattaching Contents makes it the root's last child, behind Early.
				contents.parent = null;
				contents.parent = root;
			}, house: false);
			Host.Run(1.5f);
			WrapObserver observer = new WrapObserver();
			GameScene.Wrap.Add(observer);
			particles.Emit(1);
			// Before any hard wrap, items at x 40 are displayed 48 m lower, at −8.
			Assert.Equal(-8f, far.DisplayPosition.x, 3);
			Assert.Equal(-8f, early.DisplayPosition.x, 3);

			List<float> bobs = new List<float>();
			Transform camera = GameScene.Camera.transform;
			// Flies the player 5 m left of the camera, on the z = 0 plane, while watching Bob,
			// until the first hard wrap or six tries.
			for (int i = 0; i < 6 && observer.Wraps.Count == 0; i++)
			{
				GameScene.Tap(camera.position + new Vector3(-5f, 0f, 7.5f));
				bobs.AddRange(Watch(2f, () => bob.Position.y));
			}
			// Exactly one wrap, "1,0". Afterwards camera and player lie between 40 m and the world
			// width, and Far shows at 40. Deep, now at 10 + 48 = 58, and the particle, at 11 + 48
			// = 59, have each been moved one world width.
			Assert.Equal(new[] { "1,0" }, observer.Wraps);
			Assert.InRange(camera.position.x, 40f, App.Game.Game.WidthInMeters);
			Assert.InRange(GameScene.Player.transform.position.x, 40f, App.Game.Game.WidthInMeters);
			Assert.Equal(40f, far.DisplayPosition.x, 3);
			Assert.Equal(58f, deep.Position.x, 1);
			Assert.Equal(58f, deep.DisplayPosition.x, 1);
			ParticleSystem.Particle[] live = new ParticleSystem.Particle[1];
			particles.GetParticles(live);
			Assert.Equal(59f, live[0].position.x, 3);
			// Bob moves around its 7 m rest, going above 7.1 and below 6.9 at times but never
			// above 7.25.
			Assert.True(bobs.Max() > 7.1f && bobs.Min() < 6.9f && bobs.Max() <= 7.25f);

			// With every item gone the scan still yields.
			foreach (Wrap item in GameScene.Controller.GetComponentsInChildren<Wrap>()) item.enabled = false;
			// Fails if a tenth of a second of frames does not finish within ten real seconds.
			Assert.True(Frames.Ends(() => Host.Run(0.1f)));
		}
	}
}
