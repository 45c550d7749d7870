/*
 * Scene tests for the ambience features. Each test builds a game scene with GameScene.Load, whose
 * callback adds props under the actions parent, and then moves the clock with Host.Step for single
 * frames or Host.Run for spans of seconds. Between steps a test taps or points, or calls
 * controllers directly, and then checks positions, states, renderer flags, audio sources and
 * shader globals. The assertions depend on the total time run so far, so the order and length of
 * each step are part of every test. Small helpers read the three ambient shader globals and
 * private fields by reflection.
 */
using System.Linq;
using System.Reflection;
using App.Game;
using App.Game.Actions.Traps;
using App.Game.Audio;
using App.Game.Cars;
using App.Game.Environment;
using Example;
using IxneTro;
using JalteTra;
using SuperHero;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AmbienceTests
	{
		/// <summary>
		/// One frame at 30 frames a second, so 30 Host.Step(Frame) calls advance the clock by 1 s.
		/// </summary>
		const float Frame = 1f / 30f;

		/// <summary>
		/// Adds the section name to a fixed prefix and suffix. AssertAmbient passes "" for the
		/// overall value and "UNDERGROUND_" or "PLAYER_" for the other two.
		/// </summary>
		static float Ambient(string name) { return Shader.GetGlobalFloat("_SUPERHERO_AMBIENT_" + name + "INTENSITY"); }

		/// <summary>
		/// Precision 3 makes xUnit round both sides to three decimals, so a fade that has not quite
		/// finished still fails.
		/// </summary>
		static void AssertAmbient(float overall, float underground, float player)
		{
			Assert.Equal(overall, Ambient(""), 3);
			Assert.Equal(underground, Ambient("UNDERGROUND_"), 3);
			Assert.Equal(player, Ambient("PLAYER_"), 3);
		}

		/// <summary>
		/// Uses GetField with NonPublic and Instance, which finds only fields declared on the
		/// runtime type itself. A missing name makes GetField return null, and the GetValue call on
		/// it then throws.
		/// </summary>
		static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>
		/// Finds where pooled sources are currently parented. The count includes a controller on
		/// under itself.
		/// </summary>
		static AudioSourceController[] Pooled(Component under)
		{
			return under.GetComponentsInChildren<AudioSourceController>();
		}

		[Fact]
		public void J23_CarsBrakeAtRedGoAtGreenAndBounceWhenTapped()
		{
			Car car = null;
			TrafficLight light = null;
			// The car starts at x = 12, two units short of the light at x = 14.
			GameScene.Load(actions =>
			{
				car = AmbienceScenes.Car(actions, "Car", 12f);
				light = AmbienceScenes.TrafficLight(actions, 14f);
			}, house: false);
			AudioSource horn = car.GetComponent<AudioSource>();
			// Joins the names of the lamps whose renderers are enabled, in a fixed order. "Green"
			// means only the green lamp is lit, and an empty string means none is lit.
			System.Func<string> lit = () => string.Concat(new[] { "Green", "Yellow", "Red" }.Where(n => light.transform.Find(n).GetComponent<MeshRenderer>().enabled));
			CarsController.Instance.PauseAllCars();
			Host.Run(3.5f);
			Assert.Equal(12f, car.transform.position.x, 3);
			Assert.Equal("Green", lit());

			GameScene.Tap(car.transform.position);
			Assert.True(horn.isPlaying);
			float lowest = car.transform.position.y;
			// The loop samples before each step (the step is in the increment), so the 30 samples
			// span 1 s and the clock ends at 4.5 s.
			for (int i = 0; i < 30; i++, Host.Step(Frame)) lowest = Mathf.Min(lowest, car.transform.position.y);
			Assert.InRange(lowest, AmbienceScenes.StreetY + 0.4f, AmbienceScenes.StreetY + 0.48f);
			Host.Run(1f);
			// At 5.5 s, which is 3.5 + 1 + 1.
			Assert.Equal("Yellow", lit());
			Host.Run(1.5f);
			Assert.Equal(AmbienceScenes.StreetY + 0.5f, car.transform.position.y, 2);
			// At 7 s, after another 1.5 s, which matches the red phase named below.
			Assert.Equal("Red", lit());

			// Red from 7 s to 12 s: the car drives up, brakes and honks short of the light, and waits.
			CarsController.Instance.UnpauseAllCars();
			bool braked = false, honked = false, reversed = false;
			// Stops just before 12 s so that every frame is inside the red phase. The range check
			// holds the car between its start and 0.2 short of the light on every frame.
			while (Time.time < 11.9f)
			{
				Host.Step(Frame);
				braked |= car.State == Car.CarState.Braking;
				honked |= horn.isPlaying;
				reversed |= car.State == Car.CarState.Reversing;
				Assert.InRange(car.transform.position.x, 12f, 13.8f);
			}
			// Each of the three must be seen on at least one frame, not necessarily on the same
			// frame.
			Assert.True(braked && honked && reversed);
			Assert.True(car.transform.position.x > 13f);

			// Green: it goes on past the light.
			Host.Run(4.5f);
			// At about 16.4 s.
			Assert.Equal(Car.CarState.Accelerating, car.State);
			Assert.True(car.transform.position.x > 14.5f);
			Assert.Equal("Green", lit());
		}

		[Fact]
		public void J23_CarsFollowHardWrapsAndWrapAroundTheCamera()
		{
			Car near = null, far = null;
			GameScene.Load(actions =>
			{
				near = AmbienceScenes.Car(actions, "Car", 10f);
				far = AmbienceScenes.Car(actions, "FarCar", 42f);
				Art.Quad(actions, "Building", new Vector3(20f, 9f, 0f), 4f, 6f).AddComponent<Wrap>();
			}, house: false);
			CarsController.Instance.PauseAllCars();
			Host.Step(Frame);
			// The far car must already show at −6 after one frame: 42 − 48 = −6.
			Assert.Equal(-6f, far.transform.position.x, 3);

			// Three taps at the left edge fly the player, and the camera with it, over x = 0.
			for (int i = 0; i < 3; i++)
			{
				// A screen point near the left edge, held for a single frame, with 2 s after each
				// tap for the flight to settle.
				Host.PointerDown(new Vector2(60f, 300f));
				Host.Step(Frame);
				Host.PointerUp();
				Host.Run(2f);
			}
			Assert.True(GameScene.CameraController.transform.position.x > 40f);
			// 10 + 48 = 58, the same 48 units as the far car, but upward, once the camera is past
			// x = 40.
			Assert.Equal(58f, near.transform.position.x, 3);
		}

		[Fact]
		public void J26_LightFadesWithPowerAndUnderground()
		{
			AmbientLightController light = null;
			// The light's 5.5 lies between the tap heights used below: 4.5 is under it and 7.5 is
			// over it.
			GameScene.Load(actions => light = AmbienceScenes.Light(actions, 5.5f), house: false);
			PowerController power = GameScene.Controller.GetComponent<PowerController>();
			// Read by reflection so the cloud tint can be checked along with the globals.
			Material clouds = Field<Material>(light, "m_CloudMaterial");
			Host.Run(1f);
			// At the start, with power on and above ground, the player value is 0.
			AssertAmbient(1f, 0.25f, 0f);

			GameScene.Tap(new Vector3(12f, 4.5f, 0f));
			Host.Run(0.5f);
			// Halfway through the change, the overall value must be strictly between its two end
			// values.
			Assert.True(Ambient("") < 1f && Ambient("") > 0.25f);
			Host.Run(1f);
			AssertAmbient(0.25f, 1f, 0f);

			GameScene.Tap(new Vector3(12f, 7.5f, 0f));
			Host.Run(2f);
			AssertAmbient(1f, 0.25f, 0f);

			power.PowerOff();
			Host.Run(0.2f);
			// At 0.2 s the cloud tint's red channel must be mid-fade, and at 0.7 s it must have
			// settled.
			Assert.True(clouds.color.r < 1f && clouds.color.r > 0.2f);
			Host.Run(0.5f);
			AssertAmbient(0.25f, 0.25f, 0.25f);
			Assert.Equal(new Color(0.2f, 0.2f, 0.4f, 1f), clouds.color);

			power.PowerOn();
			Host.Run(1f);
			// Once power is back, all three values are 1, including the player value, which was 0
			// at the start.
			AssertAmbient(1f, 1f, 1f);
			Assert.Equal(Color.white, clouds.color);

			// Without power, going below the threshold changes nothing.
			power.PowerOff();
			GameScene.Tap(new Vector3(12f, 4.5f, 0f));
			Host.Run(2f);
			AssertAmbient(0.25f, 0.25f, 0.25f);
		}

		[Fact]
		public void J27_PooledOneShotsMeshSoundsProximityAndSets()
		{
			MeshAnimator fountain = null, radio = null;
			AudioSource loop = null;
			AudioSet set = null;
			AudioClip splash = Art.Clip("Splash", 0.3f);
			GameScene.Load(actions =>
			{
				AmbienceScenes.Light(actions, 5.5f);
				fountain = AmbienceScenes.SoundProp(actions, "Fountain", new Vector3(9f, 7f, 0f), 2, splash);
				radio = AmbienceScenes.SoundProp(actions, "Radio", new Vector3(14f, 7f, 0f), 2, splash, 1f, 2.5f);
				loop = AmbienceScenes.ProximityLoop(actions, new Vector3(13f, 7f, 0f));
				set = Art.Child(actions, "Jukebox", Vector3.zero).AddComponent<AudioSet>();
				Art.Set(set, "m_Entries", new[] { AmbienceScenes.Entry("Tune", 1f, false, 0.8f), AmbienceScenes.Entry("Hum", 1f, true) });
			}, house: false);
			AudioController audio = GameScene.Controller.AudioController;

			// A global one-shot on a new source, then seven at once at the fountain; finished sources come back and
			// at most five are kept.
			audio.Play(splash);
			// Exactly one source exists after the first play.
			Assert.True(Pooled(audio).Single().GetComponent<AudioSource>().isPlaying);
			Host.Run(0.5f);
			for (int i = 0; i < 7; i++) audio.Play(splash, fountain.transform);
			Assert.Equal(7, Pooled(fountain).Count(s => s.GetComponent<AudioSource>().isPlaying && s.transform.parent == fountain.transform));
			Host.Run(0.4f);
			Assert.Empty(Pooled(fountain));
			// Seven, not eight: the first source had finished during the 0.5 s run and was reused,
			// so 1 + 6 new = 7. Within 0.4 s, longer than the 0.3 passed to Art.Clip, all seven
			// had left the fountain.
			Assert.Equal(7, Pooled(audio).Length);
			Host.Run(1f);
			// After a further 1 s the pool is cut to five.
			Assert.Equal(5, Pooled(audio).Length);

			// Frame 2 of each prop plays its clip there; the radio's fades with the player's distance of 2 m.
			fountain.Play();
			radio.Play();
			Host.Run(0.1f);
			Assert.Same(splash, fountain.GetComponentInChildren<AudioSource>().clip);
			Assert.True(fountain.GetComponentInChildren<AudioSource>().isPlaying);
			Assert.InRange(radio.GetComponentInChildren<AudioSource>().volume, 0.32f, 0.35f);
			// Each prop took one pooled source: 5 − 2 = 3 remain under the controller.
			Assert.Equal(3, Pooled(audio).Length);

			// The loop plays 1 m from the player at 0.5 - 1/5, and stops when the player is over 5 m away.
			Assert.True(loop.isPlaying);
			Assert.InRange(loop.volume, 0.28f, 0.32f);
			// Moves the player to x = 7, which is 6 m from the loop at x = 13 and so beyond its 5
			// m range.
			GameScene.Tap(new Vector3(7f, 7f, 0f));
			Host.Run(2f);
			Assert.False(loop.isPlaying);

			// Underground the music's low-pass cutoff falls to 1000 Hz, and rises to 5000 Hz above.
			AudioLowPassFilter filter = GameScene.Controller.GetComponentInChildren<AudioLowPassFilter>();
			// Height 4.5 is under the light's 5.5, so this tap goes underground.
			GameScene.Tap(new Vector3(7f, 4.5f, 0f));
			Host.Run(2f);
			Assert.Equal(1000f, filter.cutoffFrequency);
			GameScene.Tap(new Vector3(7f, 7.5f, 0f));
			Host.Run(2f);
			Assert.Equal(5000f, filter.cutoffFrequency);

			// An AudioSet plays, stops, fades and reports its entries; an unknown key does nothing.
			set.Play("Tune");
			AudioSource tune = set.transform.Find("Tune").GetComponent<AudioSource>();
			// The volume 0.8 comes from the Tune entry.
			Assert.True(set.IsPlaying("Tune") && tune.volume == 0.8f && tune.clip.name.StartsWith("Tune"));
			set.Stop("Tune");
			Assert.False(set.IsPlaying("Tune"));
			set.FadeIn("Hum", 0.5f);
			AudioSource hum = set.transform.Find("Hum").GetComponent<AudioSource>();
			Host.Run(0.25f);
			// Halfway through the 0.5 s fade, the volume must be neither near 0 nor near 1.
			Assert.InRange(hum.volume, 0.3f, 0.7f);
			Host.Run(0.5f);
			Assert.Equal(1f, hum.volume);
			set.FadeOut("Hum", 0.5f);
			Host.Run(0.25f);
			// Halfway through the fade-out, the source is still playing but quieter. After the
			// full fade it has stopped.
			Assert.True(set.IsPlaying("Hum") && hum.volume < 0.7f);
			Host.Run(0.5f);
			Assert.False(set.IsPlaying("Hum"));
			set.Play("Nothing");
			Assert.False(set.IsPlaying("Nothing"));
		}

		[Fact]
		public void J28_VisualHelpers()
		{
			GameScene.Load(AmbienceScenes.VisualHelpers);
			Transform actions = GameScene.Controller.transform.Find("Contents/Actions");
			ParticleSystem sparks = actions.Find("Sparks").GetComponent<ParticleSystem>();
			sparks.Emit(5);
			Host.Run(3f);
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[10];
			// The buffer holds 10, and GetParticles returns how many it filled. All five are still
			// alive after 3 s.
			Assert.Equal(5, sparks.GetParticles(particles));
			Assert.All(particles.Take(5), p => Assert.Equal(Vector3.up, p.axisOfRotation));

			Assert.Equal("Good", actions.Find("Facade/Bricks").GetComponent<MeshRenderer>().sharedMaterial.name);
			Assert.Equal("Wood", actions.Find("Facade/Door").GetComponent<MeshRenderer>().sharedMaterial.name);
			// Two fully yellow corners and two pale corners with zero alpha.
			Assert.Equal(new[] { Color.yellow, Color.yellow, new Color(1f, 1f, 0.5f, 0f), new Color(1f, 1f, 0.5f, 0f) }, actions.Find("Spotlight").GetComponent<MeshFilter>().sharedMesh.colors);
			// Compared to four decimal places.
			Assert.Equal(1.002f, actions.Find("Seam").localScale.x, 4);

			// The window in view pulses its own material; the one out of view is left alone.
			Material window = actions.Find("Window").GetComponent<MeshRenderer>().material;
			float size = window.GetFloat("_Size");
			Assert.InRange(size, 1.25f, 1.75f);
			Host.Run(0.5f);
			Assert.NotEqual(size, window.GetFloat("_Size"));
			// The stub's material getter adds " (Instance)" to a copy's name. A plain "Glass"
			// therefore shows that no copy was made for the far window.
			Assert.Equal("Glass", actions.Find("FarWindow").GetComponent<MeshRenderer>().sharedMaterial.name);

			// The street lamp's glow goes out with the power.
			GameScene.Controller.GetComponent<PowerController>().PowerOff();
			// Checked with no frame in between, so the glow must turn off during the PowerOff call
			// itself.
			Assert.False(actions.Find("Lamp/Glow").GetComponent<MeshRenderer>().enabled);

			// The house, done from the start, bobs and rocks about its place.
			Transform house = GameScene.House.transform;
			float low = 99f, high = -99f;
			// 150 frames is 5 s, with the height sampled before each step.
			for (int i = 0; i < 150; i++, Host.Step(Frame))
			{
				low = Mathf.Min(low, house.position.y);
				high = Mathf.Max(high, house.position.y);
			}
			Assert.Contains(GameScene.House.State, new[] { TrapState.Idle, TrapState.Done });
			// The bob must be visible but small: a range above 0.01 and below 0.2.
			Assert.True(high - low > 0.01f && high - low < 0.2f);
			// localEulerAngles is wrapped into [0, 360), so a small tilt either way shows as a
			// non-zero z.
			Assert.NotEqual(0f, house.localEulerAngles.z);
		}
	}
}
