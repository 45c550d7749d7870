// Sensors, portals and the subway, built as the game's scene holds them, with blank placeholder art.
using App.Game;
using App.Game.Actions.Hints;
using App.Game.Actions.Portals;
using App.Game.Actions.Sensors;
using App.Game.Actions.Traps;
using App.Game.Actions.Traps.Conditions;
using App.Game.Cameras;
using App.Game.Flows;
using App.Game.Players;
using App.Game.Subway;
using JalteTra;
using UnityEngine;

namespace Example
{
	public static class SensorScenes
	{
		// A sensor with particles and sounds: an idle loop, one element (hit, done, trigger box) and a loader.
		public static SensorWithParticleSystemsController Sensor(Transform parent, string name, Vector3 localPosition)
		{
			GameObject sensor = Art.Child(parent, name, localPosition);
			SensorWithParticleSystemsController controller = sensor.AddComponent<SensorWithParticleSystemsController>();
			sensor.AddComponent<AudioSource>().playOnAwake = false;
			Art.Set(controller, "m_SFX", new[] { Art.Clip("Boing", 0.5f), Art.Clip("Pop", 0.5f) });
			ParticleSystem particles = Art.Child(sensor.transform, "Particles", Vector3.zero).AddComponent<ParticleSystem>();
			particles.loop = false;
			particles.duration = 0.2f;
			particles.startLifetime = 0.5f;
			Transform flow = Flow(sensor.transform, "Flow", Vector3.zero);
			Art.Animator(flow, "Idle", 20, 1f, 1f, -1);
			GameScene.Element(flow, "Element1", 10, Vector3.zero);
			Art.Quad(sensor.transform, "Loader", Vector3.zero, 2f, 2f).AddComponent<SensorLoader>();
			return controller;
		}

		// A portal: the "Disappear" and "Appear" flows (an idle loop and one element each, released at hit frame 5)
		// and the hint at the disappear side (its shape authored in design pixels).
		public static PortalController Portal(Transform parent, Vector3 disappear, Vector3 appear)
		{
			GameObject portal = Art.Child(parent, "Portal", Vector3.zero);
			PortalController controller = portal.AddComponent<PortalController>();
			foreach (var side in new[] { ("Disappear", disappear), ("Appear", appear) })
			{
				Transform flow = Flow(portal.transform, side.Item1, side.Item2);
				Art.Animator(flow, "Idle", 20, 1f, 2f, -1);
				Art.Set(GameScene.Element(flow, "Element1", 10, Vector3.zero).GetComponentInChildren<PlayerBlocking>(), "m_ExitFrame", 5);
			}
			GameObject hint = Art.Child(portal.transform, "Hint", disappear);
			hint.AddComponent<Hint>();
			GameObject shape = Art.Child(hint.transform, "Shape", Vector3.zero);
			shape.AddComponent<MeshFilter>().mesh = Art.Quad(100f, 100f);
			shape.AddComponent<HintShape>();
			return controller;
		}

		// The subway at `position`: its start, brake and driving animations, two wheels, two creatures and the
		// trap (Element1 rides, Element2 lets the player out); the station with a stop and a raccoon sensor at
		// each x of `stops`.
		public static Subway SubwayLine(Transform parent, Vector3 position, params float[] stops)
		{
			GameObject subway = Art.Child(parent, "Subway", position);
			Subway controller = subway.AddComponent<Subway>();
			subway.AddComponent<Wrap>();
			Art.Set(subway.AddComponent<AudioSet>(), "m_Entries", new[] { Art.Entry("Run", 1f, true), Art.Entry("Brake", 1f, false), Art.Entry("Ding", 1f, false) });
			Transform animations = Art.Child(subway.transform, "Animations", Vector3.zero).transform;
			foreach (var clip in new[] { ("Start", 10, 0), ("Brake", 60, 0), ("Driving", 20, -1) })
			{
				Art.Animator(animations, clip.Item1, clip.Item2, 6f, 2f, clip.Item3).gameObject.AddComponent<SubwayAnimation>();
			}
			for (int i = 0; i < 2; i++)
			{
				Art.Child(subway.transform, "Wheel" + i, new Vector3(4f * i - 2f, -1f, 0f)).AddComponent<SubwayWheel>();
			}
			Transform creatures = Art.Child(subway.transform, "Creatures", Vector3.zero).transform;
			for (int i = 0; i < 2; i++)
			{
				GameObject creature = Art.Child(creatures, "Creature" + i, new Vector3(3f * i - 1.5f, 0.3f, 0f));
				creature.AddComponent<CreatureSensorController>();
				Transform creatureFlow = Flow(creature.transform, "Flow", Vector3.zero);
				foreach (string key in new[] { "Idle", "Idle2", "Brake", "Wave" })
				{
					Art.Animator(creatureFlow, key, 10, 0.5f, 0.5f, key.StartsWith("Idle") ? -1 : 0);
				}
			}

			TrapScenes.Trap<SubwayTrapController>(subway.transform, "Trap", Vector3.zero, typeof(FixedFlow), 2, 10,
				typeof(SnapToNextElementCondition), typeof(ReleaseOnLastElementCondition), typeof(SubwayCondition));

			GameObject station = Art.Child(parent, "SubwayStation", Vector3.zero);
			SubwayStop[] subwayStops = new SubwayStop[stops.Length];
			SensorController[] raccoons = new SensorController[stops.Length];
			for (int i = 0; i < stops.Length; i++)
			{
				GameObject stop = Art.Child(station.transform, "Stop" + i, new Vector3(stops[i], position.y, 0f));
				stop.layer = LayerMask.NameToLayer("SubwayStop");
				stop.tag = "SubwayStop";
				stop.AddComponent<BoxCollider2D>().size = new Vector2(1f, 4f);
				subwayStops[i] = stop.AddComponent<SubwayStop>();
				raccoons[i] = Sensor(station.transform, "Raccoon" + i, new Vector3(stops[i], position.y + 3f, 0f));
			}
			SubwayStationController stationController = station.AddComponent<SubwayStationController>();
			Art.Set(stationController, "Stops", subwayStops);
			Art.Set(stationController, "Raccoons", raccoons);
			return controller;
		}

		static Transform Flow(Transform parent, string name, Vector3 localPosition)
		{
			GameObject flow = Art.Child(parent, name, localPosition);
			flow.AddComponent<FixedFlow>();
			flow.AddComponent<IxneTro.MeshSet>();
			return flow.transform;
		}

	}
}
