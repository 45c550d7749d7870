using System;
using System.Reflection;
using App.Game.Actions.Concrete.CarrotCopter;
using App.Game.Actions.Concrete.StarTwinkle;
using App.Game.Actions.Hints;
using App.Game.Actions.Traps;
using App.Game.Actions.Traps.Conditions;
using App.Game.Cameras;
using App.Game.Cars;
using App.Game.Environment;
using App.Game.Flows;
using App.Game.Players;
using Example;
using IxneTro;
using SuperHero;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TrapTests
	{
		const float Frame = 1f / 30f;

		// Steps frames until done holds (failing after seconds) and returns the time it took.
		static float Until(Func<bool> done, float seconds = 5f)
		{
			float t = 0f;
			for (; !done(); t += Frame)
			{
				Assert.True(t < seconds, "timed out");
				Host.Step(Frame);
			}
			return t;
		}

		static void Tap(float x, float y)
		{
			GameScene.Tap(new Vector3(x, y, 0f));
		}

		static T Trap<T>(Transform actions, float x, int elements, params Type[] conditions) where T : TrapController
		{
			return TrapScenes.Trap<T>(actions, "Trap", new Vector3(x, 7f, 0f), typeof(FixedFlow), elements, 20, conditions);
		}

		[Fact]
		public void J10_TrapCycle()
		{
			TrapController trap = null;
			Car car = null;
			GameScene.Load(actions =>
			{
				trap = Trap<TrapController>(actions, 15f, 2, typeof(SnapToNextElementCondition), typeof(ReleaseOnEveryElementCondition), typeof(IdleWhenLastElementNotTriggeredCondition));
				Art.Set(trap, "m_PauseCarsDuringHit", true);
				Art.Set(TrapScenes.Blocking(trap, 1), "m_ExitFrame", 5);
				Art.Set(TrapScenes.Blocking(trap, 2), "m_EarlyExitFrame", 3);
				car = AmbienceScenes.Car(actions, "Car", 30f);
			}, false);
			PlayerController player = GameScene.Player;
			Host.Run(0.2f);
			FlowElement first = trap.Flow.Elements[0], second = trap.Flow.Elements[1];

			// The player flies into Element1: snapped, trapped with the cars paused, released at its exit frame, done.
			Tap(17.5f, 7f);
			Until(() => trap.State == TrapState.Trapped);
			Assert.Equal(PlayerState.Trapped, player.State);
			Assert.True(first.HitAnimator.IsPlaying);
			Assert.Equal(Car.CarState.Pausing, car.State);
			Until(() => trap.State == TrapState.Released);
			Assert.Equal(5, first.HitAnimator.CurrentFrame);
			Assert.Equal(PlayerState.Idle, player.State);
			Assert.Equal(first.PlayerBlocking.OutPosition.x, player.transform.position.x, 3);
			Until(() => trap.State == TrapState.Done);
			Assert.True(first.DoneAnimator.IsPlaying);
			Assert.Equal(Car.CarState.Accelerating, car.State);

			// A tap advances to Element2; a touch on its out position after the early-exit frame releases at once.
			Tap(12f, 9f);
			Assert.Equal(TrapState.Trapped, trap.State);
			Assert.Same(second, trap.Flow.Current);
			Host.PointerDown(GameScene.ScreenOf(second.PlayerBlocking.OutPosition));
			Assert.True(Until(() => trap.State != TrapState.Trapped) < 10 * Frame);
			Assert.Equal(TrapState.Done, trap.State);
			Assert.True(second.HitAnimator.IsComplete);
			Assert.Equal(CameraState.Player, GameScene.CameraController.State);
			Host.PointerUp();

			// The last element idles the trap once the player no longer touches it.
			Host.Run(0.5f);
			Assert.Equal(TrapState.Done, trap.State);
			Tap(16.5f, 7f);
			Until(() => trap.State == TrapState.Idle);
			Assert.Same(first, trap.Flow.Next);

			// A tap on the next element snaps too.
			Tap(15f, 7f);
			Assert.Equal(TrapState.Snap, trap.State);
			Until(() => trap.State == TrapState.Trapped);
		}

		[Fact]
		public void J10_ConcurrentAndReplayingTraps()
		{
			// A concurrent trap snaps to any element it collides with, releases on it as its last, and idles once none
			// is triggered.
			TrapController trap = null;
			GameScene.Load(actions => trap = TrapScenes.Trap<TrapController>(actions, "Trap", new Vector3(15f, 7f, 0f), typeof(ConcurrentFlow), 2, 20,
				typeof(SnapToAnyElementCondition), typeof(ReleaseOnLastElementCondition), typeof(IdleWhenAllElementsNotTriggeredCondition)), false);
			Host.Run(0.2f);
			Assert.Throws<InvalidOperationException>(() => trap.Snap());
			Tap(17.5f, 7f);
			Until(() => trap.State == TrapState.Done);
			Assert.Same(trap.Flow.Elements[0], trap.Flow.Current);
			Assert.Equal(PlayerState.Idle, GameScene.Player.State);
			Host.Run(0.5f);
			Assert.Equal(TrapState.Done, trap.State);
			Tap(17f, 7f);
			Until(() => trap.State == TrapState.Idle);
			Assert.Null(trap.Flow.Current);

			// A fixed trap that idles once its elements leave the screen keeps its current element, and snaps to it
			// again.
			GameScene.Load(actions => trap = Trap<TrapController>(actions, 15f, 2, typeof(SnapToNextElementCondition), typeof(SnapToCurrentElementCondition),
				typeof(ReleaseOnEveryElementCondition), typeof(IdleWhenCurrentElementNotVisibleCondition)), false);
			Host.Run(0.2f);
			FlowElement first = trap.Flow.Elements[0];
			Tap(17.5f, 7f);
			Until(() => trap.State == TrapState.Done);
			Host.Run(1f);
			Assert.Equal(TrapState.Done, trap.State);
			Tap(10f, 7f);
			Host.Run(1f);
			Tap(5f, 7f);
			Until(() => trap.State == TrapState.Idle);
			Assert.Same(first, trap.Flow.Current);
			Tap(10f, 7f);
			Host.Run(1f);
			Tap(15.2f, 7f);
			Until(() => trap.State == TrapState.Trapped);
			Assert.Same(first, trap.Flow.Current);
		}

		[Fact]
		public void J11_TrapLoadsWhileItsLoaderIsInView()
		{
			TrapController trap = null;
			GameScene.Load(actions =>
			{
				trap = Trap<TrapController>(actions, 21f, 1, typeof(SnapToNextElementCondition), typeof(ReleaseOnEveryElementCondition), typeof(IdleWhenLastElementNotVisibleCondition));
				foreach (MeshAnimator animator in trap.GetComponentsInChildren<MeshAnimator>(true))
				{
					TrapScenes.Async(animator, "Trap/" + animator.transform.parent.name + "/" + animator.name);
				}
			}, false);
			Host.Run(0.2f);
			FlowElement element = trap.Flow.Elements[0];
			Assert.False(trap.Loader.IsVisible || trap.IdleAnimator.IsLoaded || element.IsLoaded);

			// Coming into view: the idle animator, then the next element, load, and the idle plays.
			Tap(17f, 7f);
			Until(() => element.IsLoaded);
			Assert.True(trap.Loader.IsVisible && trap.IdleAnimator.IsLoaded && trap.IdleAnimator.IsPlaying);
			Tap(21f, 7f);
			Until(() => trap.State == TrapState.Done);

			// Leaving it: everything unloads and the trap idles.
			Tap(16f, 7f);
			Host.Run(1f);
			Tap(11f, 7f);
			Until(() => trap.State == TrapState.Idle);
			Host.Step(Frame);
			Assert.False(trap.Loader.IsVisible || trap.IdleAnimator.IsLoaded || element.IsLoaded);
		}

		static Mesh StateMesh(Component prop, bool on)
		{
			FieldInfo field = prop.GetType().GetField(on ? "m_OnState" : "m_OffState", BindingFlags.Instance | BindingFlags.NonPublic);
			return ((MeshAnimationAsset)field.GetValue(prop)).Meshes[0];
		}

		static void AssertPowered(bool on)
		{
			Transform root = GameScene.Controller.transform;
			Component[] props = { root.GetComponentInChildren<StreetLamp>(), root.GetComponentInChildren<Window>(), root.GetComponentInChildren<NeonSign>(), root.GetComponentInChildren<Entrance>(), root.GetComponentInChildren<JacksHouse>() };
			foreach (Component prop in props)
			{
				Assert.Same(StateMesh(prop, on), prop.GetComponent<MeshFilter>().mesh);
			}
			Assert.Equal(on, root.GetComponentInChildren<StreetLampGlow>().MeshRenderer.enabled);
			Assert.Equal(on, root.GetComponentInChildren<PowerOutageBulb>().GetComponent<MeshRenderer>().enabled);
			Assert.Equal(on, root.GetComponentInChildren<CitySpotlightRotation>().GetComponent<MeshRenderer>().enabled);
			Assert.Equal(!on, root.GetComponentInChildren<StarTwinkle>().GetComponent<MeshRenderer>().enabled);
		}

		static void Shake()
		{
			Host.Acceleration = new Vector3(3f, 0f, 0f);
			Host.Step(Frame);
			Host.Acceleration = Vector3.zero;
			Host.Step(Frame);
		}

		[Fact]
		public void J12_PowerOutage()
		{
			PowerOutageController trap = null;
			GameScene.Load(actions => trap = TrapScenes.PowerOutage(actions, new Vector3(15f, 7f, 0f)), false);
			PowerController power = GameScene.Controller.GetComponent<PowerController>();
			AmbientLightController light = GameScene.Controller.GetComponent<AmbientLightController>();
			Host.Run(0.6f);
			MeshAnimator hit = trap.Flow.Elements[0].HitAnimator;
			Assert.Same(trap.MeshSet.FindAnimator("Idle1"), trap.MeshSet.ActiveElement.Animator);
			Assert.True(power.IsPowerOn);
			Assert.Equal(1f, light.Intensity);

			// The hit after the first idle turns the power off at frame 32; the dark falls.
			Tap(17.5f, 7f);
			Until(() => !power.IsPowerOn);
			Assert.Equal(32, hit.CurrentFrame);
			AssertPowered(false);
			Host.Run(0.6f);
			Assert.Equal(0.25f, light.Intensity);

			// Away from it the trap idles on the second idle, whose hit turns the power on at frame 25.
			Until(() => trap.State == TrapState.Done);
			Tap(17.5f, 7f);
			Until(() => trap.State == TrapState.Idle);
			Assert.Same(trap.MeshSet.FindAnimator("Idle2"), trap.MeshSet.ActiveElement.Animator);
			Tap(13f, 7f);
			Until(() => power.IsPowerOn);
			Assert.Equal(25, hit.CurrentFrame);
			AssertPowered(true);
			Host.Run(0.6f);
			Assert.Equal(1f, light.Intensity);

			// A shake switches the power, at most once a second.
			Shake();
			Assert.False(power.IsPowerOn);
			Shake();
			Assert.False(power.IsPowerOn);
			Host.Run(1f);
			Shake();
			Assert.True(power.IsPowerOn);
			Host.Run(1f);
			Shake();
			Assert.False(power.IsPowerOn);

			// 30 s on, the power returns once the loader is off screen, and the trap resets to its first idle.
			Host.Run(31f);
			Assert.False(power.IsPowerOn);
			Tap(10f, 7f);
			Host.Run(1f);
			Tap(5f, 7f);
			Until(() => power.IsPowerOn, 3f);
			Assert.Same(trap.MeshSet.FindAnimator("Idle1"), trap.MeshSet.ActiveElement.Animator);
			AssertPowered(true);

			// Without a second idle the trap idles on its poster; a spotlight with no duration stands still.
			Assert.True(Frames.Ends(() => GameScene.Load(actions =>
			{
				trap = TrapScenes.PowerOutage(actions, new Vector3(15f, 7f, 0f));
				trap.transform.Find("Flow/Idle2").name = "Poster";
				Art.Set(actions.GetComponentInChildren<CitySpotlightRotation>(), "m_Duration", 0f);
			}, false)));
			Host.Run(0.6f);
			Tap(17.5f, 7f);
			Until(() => trap.State == TrapState.Done);
			Tap(17.5f, 7f);
			Until(() => trap.State == TrapState.Idle);
			Assert.Same(trap.MeshSet.FindAnimator("Poster"), trap.MeshSet.ActiveElement.Animator);
		}

		[Fact]
		public void J13_CarrotCopter()
		{
			CarrotCopterController copter = null;
			TrapController landing = null;
			GameScene.Load(actions =>
			{
				copter = TrapScenes.CarrotCopter(actions, new Vector3(15f, 7f, 0f));
				Art.Set(TrapScenes.Blocking(copter, 1), "m_ExitFrame", 10);
				landing = Trap<TrapController>(actions, 20f, 1, typeof(SnapToNextElementCondition), typeof(ReleaseOnEveryElementCondition));
			}, false);
			PlayerController player = GameScene.Player;
			Transform cave = copter.transform.Find("CopterCaveBase");
			MeshAnimator exit = player.transform.Find("Animations/CarrotCopterExitRight").GetComponent<MeshAnimator>();
			Host.Run(0.2f);
			Assert.True(cave.Find("RedLight").gameObject.activeSelf);

			// Trapped, the player becomes the copter: released into its idle, hovering, with its sound.
			Tap(17.5f, 7f);
			Until(() => copter.State == TrapState.Released);
			Assert.True(player.IsCarrotCopter);
			Host.Step(Frame);
			Assert.True(player.transform.Find("Animations/CarrotCopterIdle").GetComponent<MeshAnimator>().IsPlaying);
			Assert.True(player.AudioSet.IsPlaying("Copter"));

			// Done: the green light, and the trap's meshes hide.
			Until(() => copter.Flow.Current.HitAnimator.IsComplete);
			Assert.True(cave.Find("GreenLight").gameObject.activeSelf && !cave.Find("RedLight").gameObject.activeSelf);
			Assert.All(copter.Flow.GetComponentsInChildren<MeshRenderer>(), renderer => Assert.False(renderer.enabled));

			// It flies on touch, puffing smoke to the right.
			Tap(17.5f, 7f);
			Assert.True(player.transform.Find("CarrotCopterParticles").GetComponent<ParticleSystem>().isPlaying);

			// Snapping into another blocking: its exit plays, then the copter trap finishes and the done frame plays.
			Tap(20f, 7f);
			Until(() => exit.IsPlaying);
			Until(() => copter.State == TrapState.Done);
			Assert.False(player.IsCarrotCopter);
			Assert.True(copter.Flow.Current.DoneAnimator.IsPlaying);
			Assert.True(player.transform.Find("CarrotCopterDone/DoneFrame").GetComponent<MeshRenderer>().enabled);
			Until(() => landing.State == TrapState.Trapped);
			Until(() => copter.State == TrapState.Idle);
		}

		[Fact]
		public void J14_UfoDanceParty()
		{
			UFODancePartyTrapController trap = null;
			GameScene.Load(actions => trap = TrapScenes.UfoParty(actions, new Vector3(15f, 7f, 0f)), false);
			Host.Run(0.2f);
			Transform spotlight = trap.transform.Find("Flow/Element1/Spotlight");
			MeshAnimator animator = spotlight.GetComponent<MeshAnimator>();
			MeshRenderer renderer = spotlight.GetComponent<MeshRenderer>();
			Assert.False(renderer.enabled);

			// While the hit plays the spotlight shows and plays, its shader given its top and bottom.
			Tap(17.5f, 7f);
			Until(() => trap.State == TrapState.Trapped);
			Host.Run(0.2f);
			Assert.True(renderer.enabled && animator.IsPlaying && animator.CurrentFrame > 0 && spotlight.GetComponent<UFOSpotlight>().enabled);
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			renderer.GetPropertyBlock(block);
			Assert.Equal(2f, block.GetFloat("_Top"), 3);
			Assert.Equal(-2f, block.GetFloat("_Bottom"), 3);

			// When it stops the spotlight hides, stops and rewinds.
			Until(() => trap.State == TrapState.Done);
			Assert.False(renderer.enabled || animator.IsPlaying || spotlight.GetComponent<UFOSpotlight>().enabled);
			Assert.Equal(0, animator.CurrentFrame);
		}

		[Fact]
		public void J17_Hints()
		{
			AudioClip clip = Art.Clip("Hint", 0.5f);
			HintShape single = null;
			HintShape[] pair = null;
			MeshAnimator far = null, behind = null;
			GameScene.Load(actions =>
			{
				single = TrapScenes.Hint(Trap<TrapController>(actions, 14f, 1, typeof(SnapToNextElementCondition), typeof(ReleaseOnEveryElementCondition)), clip)[0];
				pair = TrapScenes.Hint(TrapScenes.Trap<TrapController>(actions, "Pair", new Vector3(12f, 10f, 0f), typeof(ConcurrentFlow), 2, 20), clip);
				far = Art.Animator(actions, "Far", 1);
				far.transform.position = new Vector3(30f, 7f, 0f);
				behind = Art.Animator(actions, "Behind", 1);
				behind.transform.position = new Vector3(12f, 7f, -9f);
			}, false);
			Host.Run(0.2f);
			Assert.True(single.State == HintState.Hide && pair[0].State == HintState.Hide && pair[1].State == HintState.Hide);
			Assert.True(App.Game.Game.ScreenTest(GameScene.Camera, single.GetComponentInParent<TrapController>().IdleAnimator));
			Assert.False(App.Game.Game.ScreenTest(GameScene.Camera, far) || App.Game.Game.ScreenTest(GameScene.Camera, behind));

			// The idle player near the next element: the hint shows, pulsing and rotating, with its sound.
			Tap(13f, 7f);
			Until(() => single.State == HintState.Show);
			AudioSource sound = single.GetComponentInChildren<AudioSource>();
			Assert.True(sound.clip == clip && sound.isPlaying);
			Host.Run(0.5f);
			Assert.True(single.GetComponent<MeshRenderer>().enabled && single.transform.localScale.x > 0f && single.transform.localEulerAngles.z != 0f);

			// Near a concurrent trap's element: that element's hint shows; the other hint hides a second later.
			Tap(13f, 9.6f);
			Until(() => pair[0].State == HintState.Show);
			Assert.Equal(HintState.Hide, pair[1].State);
			Assert.Equal(HintState.Show, single.State);
			Until(() => single.State == HintState.Hide, 1.2f);

			// Snapping hides it at once.
			Tap(13f, 7f);
			Until(() => single.State == HintState.Show);
			Tap(14f, 7f);
			Assert.Equal(HintState.Hide, single.State);

			// A trap that snaps to its current element hints at that element.
			TrapController replay = null;
			GameScene.Load(actions => single = TrapScenes.Hint(replay = Trap<TrapController>(actions, 14f, 2, typeof(SnapToCurrentElementCondition),
				typeof(ReleaseOnEveryElementCondition)), clip)[0], false);
			Host.Run(0.2f);
			replay.Flow.Advance();
			Tap(13f, 7f);
			Until(() => single.State == HintState.Show);
			Host.Run(0.5f);
			Assert.Equal(TrapScenes.Blocking(replay, 1).InPosition.x, single.transform.position.x, 2);
		}
	}
}
