// Scene parts for cars, ambient light, audio and the visual helpers, built as the game's scene holds them.
using System.Collections.Generic;
using App.Game;
using App.Game.Actions;
using App.Game.Audio;
using App.Game.Cars;
using App.Game.Environment;
using App.Game.Triggers;
using IxneTro;
using JalteTra;
using SuperHero;
using UnityEngine;

namespace Example
{
	public static class AmbienceScenes
	{
		public const float StreetY = 6.4f;

		// Holds a car body at the height it was built at with a damped spring, as its wheels on the road do in the
		// game: the stand-in's 2D physics has neither wheel joints nor ground (the car's builder turns its gravity off).
		public class Suspension : MonoBehaviour
		{
			const float Stiffness = 60f, Damping = 4f;
			float m_RestY;
			Rigidbody2D m_Body;

			void Awake()
			{
				m_Body = GetComponent<Rigidbody2D>();
				m_RestY = m_Body.position.y;
			}

			void Update()
			{
				float force = (m_RestY - m_Body.position.y) * Stiffness - m_Body.velocity.y * Damping;
				m_Body.AddForce(Vector2.up * force * m_Body.mass);
			}
		}

		// A car on the street at x: body, wheels, horn and a touch box.
		public static Car Car(Transform actions, string name, float x)
		{
			GameObject car = Art.Child(actions, name, new Vector3(x, StreetY + 0.5f, 0f));
			car.AddComponent<Rigidbody2D>().gravityScale = 0f;
			car.AddComponent<Suspension>();
			AudioSource horn = car.AddComponent<AudioSource>();
			horn.playOnAwake = false;
			horn.clip = Art.Clip("Horn", 0.5f);
			Art.Quad(car.transform, "CarBody", Vector3.zero, 1.6f, 1f);
			Art.Child(car.transform, "BackWheel", new Vector3(-0.5f, -0.5f, 0f)).AddComponent<Rigidbody2D>();
			Art.Child(car.transform, "FrontWheel", new Vector3(0.5f, -0.5f, 0f)).AddComponent<Rigidbody2D>();
			GameObject touch = Art.Child(car.transform, "Touch", Vector3.zero);
			Art.Box(touch, new Vector3(1.6f, 1f, 1f)).isTrigger = true;
			touch.AddComponent<TouchTrigger>();
			touch.AddComponent<CarTouchTrigger>();
			return car.AddComponent<Car>();
		}

		// A traffic light at x whose box on the "CarObstacle" layer stands across the street while it is red.
		public static TrafficLight TrafficLight(Transform actions, float x)
		{
			GameObject light = Art.Child(actions, "TrafficLight", new Vector3(x, StreetY + 1.5f, 0f));
			light.layer = LayerMask.NameToLayer("CarObstacle");
			light.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 3f);
			TrafficLight trafficLight = light.AddComponent<TrafficLight>();
			Art.Set(trafficLight, "m_GreenLight", Art.Quad(light.transform, "Green", new Vector3(0f, 0.4f, 0f), 0.3f, 0.3f).GetComponent<MeshRenderer>());
			Art.Set(trafficLight, "m_YellowLight", Art.Quad(light.transform, "Yellow", new Vector3(0f, 0.8f, 0f), 0.3f, 0.3f).GetComponent<MeshRenderer>());
			Art.Set(trafficLight, "m_RedLight", Art.Quad(light.transform, "Red", new Vector3(0f, 1.2f, 0f), 0.3f, 0.3f).GetComponent<MeshRenderer>());
			return trafficLight;
		}

		// The power and ambient light controllers on the scene's root, the underground threshold at thresholdY, and
		// the music's low-pass filter with its underground watch (on the music's object, beside the player).
		public static AmbientLightController Light(Transform actions, float thresholdY)
		{
			GameObject root = actions.root.gameObject;
			root.AddComponent<PowerController>();
			AmbientLightController light = root.AddComponent<AmbientLightController>();
			Art.Set(light, "m_ChangeDuration", 0.45f);
			Art.Set(light, "m_MaxAlpha", 1f);
			Art.Set(light, "m_MinAlpha", 0.25f);
			Art.Set(light, "m_CloudMaterial", new Material((Shader)null) { name = "Clouds" });
			Art.Set(light, "m_PowerOnCloudColour", Color.white);
			Art.Set(light, "m_PowerOffCloudColour", new Color(0.2f, 0.2f, 0.4f, 1f));
			Art.Set(light, "m_Intensity", 1f);
			Transform threshold = Art.Child(actions, "UndergroundThreshold", new Vector3(0f, thresholdY, 0f)).transform;
			Art.Set(root.AddComponent<UndergroundTransitionController>(), "m_TransitionThreshold", threshold);
			GameObject music = actions.root.Find("Contents/MusicController").gameObject;
			music.AddComponent<AudioLowPassFilter>();
			Art.Set(music.AddComponent<UndergroundAudioTransitionController>(), "m_TransitionThreshold", threshold);
			return light;
		}

		// An animated prop whose frame `index` plays `clip`; with an outside radius its sounds fade with the player's
		// distance (PlayerProximityMeshAudioPlayer), without one they play as they are (MeshAudioPlayer).
		public static MeshAnimator SoundProp(Transform actions, string name, Vector3 position, int index, AudioClip clip, float insideRadius = 0f, float outsideRadius = 0f)
		{
			MeshAnimator animator = Art.Animator(actions, name, 10);
			animator.transform.position = position;
			MeshAnimationAudio audio = new MeshAnimationAudio();
			Art.Set(audio, "m_AudioClips", new Dictionary<int, AudioClip[]> { { index, new[] { clip } } });
			Art.Set(animator.AnimationAsset, "m_Audio", audio);
			if (outsideRadius <= 0f)
			{
				animator.gameObject.AddComponent<MeshAudioPlayer>();
				return animator;
			}
			PlayerProximityMeshAudioPlayer player = animator.gameObject.AddComponent<PlayerProximityMeshAudioPlayer>();
			Art.Set(player, "m_InsideRadius", insideRadius);
			Art.Set(player, "m_OutsideRadius", outsideRadius);
			return animator;
		}

		// A looping sound that plays near the player.
		public static AudioSource ProximityLoop(Transform actions, Vector3 position)
		{
			GameObject loop = Art.Child(actions, "ProximityLoop", position);
			AudioSource source = loop.AddComponent<AudioSource>();
			source.clip = Art.Clip("Loop", 2f);
			source.loop = true;
			source.playOnAwake = false;
			loop.AddComponent<PlayerProximityAudioPlayer>();
			return source;
		}

		// One of each visual helper as the scene holds them, under Actions: "Sparks" (particles pinned to the y axis),
		// "Facade" (renderers under FixMaterials, "Bad" swapped for "Good"), "Spotlight" (gradient quad), "Window" (glow
		// pulse, in view) and "FarWindow" (out of view), "Seam" (at z = 15), "Lamp" (a street lamp and its glow, with the
		// power controllers on the root) and, when the scene has its house, the house bobbing as a Wrap item.
		public static void VisualHelpers(Transform actions)
		{
			Light(actions, 0f);
			GameObject sparks = Art.Child(actions, "Sparks", new Vector3(12f, 8f, 0f));
			sparks.AddComponent<ParticleSystem>();
			Art.Set(sparks.AddComponent<ConstrainParticleRotationAxis>(), "m_Axis", ConstrainParticleRotationAxis.Axis.Y);

			GameObject facade = Art.Child(actions, "Facade", new Vector3(8f, 9f, 1f));
			FixMaterials fix = facade.AddComponent<FixMaterials>();
			Art.Set(fix, "m_BadMaterials", new[] { "Bad" });
			Art.Set(fix, "m_ReplacementMatertial", new Material((Shader)null) { name = "Good" });
			Art.Quad(facade.transform, "Bricks", Vector3.zero, 2f, 2f).GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Bad" };
			Art.Quad(facade.transform, "Door", Vector3.down, 1f, 1f).GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Wood" };

			SetCitySpotlightColours spotlight = Art.Quad(actions, "Spotlight", new Vector3(16f, 10f, 2f), 1f, 4f).AddComponent<SetCitySpotlightColours>();
			Art.Set(spotlight, "m_Top", new Color(1f, 1f, 0.5f, 0f));
			Art.Set(spotlight, "m_Bottom", Color.yellow);
			Material glass = new Material((Shader)null) { name = "Glass" };
			Art.Quad(actions, "Window", new Vector3(14f, 9f, 1f), 1f, 1f).AddComponent<WindowGlowPulse>().GetComponent<MeshRenderer>().sharedMaterial = glass;
			Art.Quad(actions, "FarWindow", new Vector3(40f, 9f, 1f), 1f, 1f).AddComponent<WindowGlowPulse>().GetComponent<MeshRenderer>().sharedMaterial = glass;
			Art.Child(actions, "Seam", new Vector3(20f, 9f, 15f)).AddComponent<SeamHelper>();

			GameObject lamp = Art.Quad(actions, "Lamp", new Vector3(10f, StreetY + 1.5f, 0f), 0.3f, 3f);
			StreetLamp streetLamp = lamp.AddComponent<StreetLamp>();
			Art.Set(streetLamp, "m_OnState", Art.Asset(1));
			Art.Set(streetLamp, "m_OffState", Art.Asset(1));
			lamp.AddComponent<PowerObserver>();
			Art.Quad(lamp.transform, "Glow", new Vector3(0f, 1.5f, 0f), 1f, 1f).AddComponent<StreetLampGlow>();

			Transform house = actions.Find("House");
			if (house)
			{
				house.gameObject.AddComponent<Wrap>();
				ActionBob bob = house.gameObject.AddComponent<ActionBob>();
				Art.Set(bob, "m_Amplitude", 0.1f);
				Art.Set(bob, "m_Rotation", 3f);
				Art.Set(bob, "m_Speed", 0.02f);
			}
		}

		public static AudioSet.Entry Entry(string key, float seconds, bool loop, float volume = 1f)
		{
			return new AudioSet.Entry { Key = key, Clips = new[] { Art.Clip(key, seconds), Art.Clip(key + "2", seconds) }, Loop = loop, Volume = volume };
		}

	}
}
