/*
 * Exercises the sensor, portal and subway action scenes built by SensorScenes, moving the player
 * with GameScene.Tap and polling state frame by frame through Frames.Until. The subway tests share
 * two helpers. LoadSubway builds a line and settles it for half a second. Shown reads, in index
 * order, which station stops are shown or which raccoon sensors are enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Game.Actions.Portals;
using App.Game.Actions.Sensors;
using App.Game.Actions.Traps;
using App.Game.Players;
using App.Game.Subway;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SensorPortalSubwayTests
	{
		[Fact]
		public void J18_SensorIsHitByThePlayerThenIdlesAndADisabledOneIgnoresHim()
		{
			SensorWithParticleSystemsController sensor = null;
			Vector3 at = new Vector3(16f, 7f, 0f);
			GameScene.Load(actions => sensor = SensorScenes.Sensor(actions, "Sensor", at), false);
			Host.Run(0.5f);
			Assert.Equal(SensorState.Idle, sensor.State);

			// The sensor goes Hit within 3 s, playing its hit animator, its particles and one of
			// two clips, then reaches Done and Idle within a second each.
			GameScene.Tap(at);
			Assert.True(Frames.Until(() => sensor.State == SensorState.Hit, 3f));
			Assert.True(sensor.Flow.Current.HitAnimator.IsPlaying);
			Assert.True(sensor.GetComponentInChildren<ParticleSystem>().isPlaying);
			AudioSource source = sensor.GetComponent<AudioSource>();
			Assert.True(source.isPlaying);
			Assert.Contains(source.clip.name, new[] { "Boing", "Pop" });
			Assert.True(Frames.Until(() => sensor.State == SensorState.Done, 1f));
			Assert.True(sensor.Flow.Current.DoneAnimator.IsPlaying);
			Assert.True(Frames.Until(() => sensor.State == SensorState.Idle, 1f));
			Assert.True(sensor.IdleAnimator.IsPlaying);

			// The player leaves until the first element stops colliding, so the return is a fresh
			// contact; while disabled, the sensor registers that contact yet stays Idle.
			GameScene.Tap(new Vector3(10f, 7f, 0f));
			Assert.True(Frames.Until(() => !sensor.Flow.Elements[0].IsColliding, 3f));
			sensor.enabled = false;
			GameScene.Tap(at);
			Assert.True(Frames.Until(() => sensor.Flow.Elements[0].IsColliding, 3f));
			Host.Run(0.5f);
			Assert.Equal(SensorState.Idle, sensor.State);

			// Once re-enabled, a fresh leave and return hits again.
			sensor.enabled = true;
			GameScene.Tap(new Vector3(10f, 7f, 0f));
			Assert.True(Frames.Until(() => !sensor.Flow.Elements[0].IsColliding, 3f));
			GameScene.Tap(at);
			Assert.True(Frames.Until(() => sensor.State == SensorState.Hit, 3f));
		}

		[Fact]
		public void J19_PortalTakesThePlayerThroughEveryStateAndBackToIdle()
		{
			PortalController portal = null;
			Vector3 disappear = new Vector3(15f, 7f, 0f), appear = new Vector3(24f, 9f, 0f);
			GameScene.Load(actions => portal = SensorScenes.Portal(actions, disappear, appear), false);
			Host.Run(0.5f);
			Assert.Equal(PortalState.Idle, portal.State);

			// Logs each state change as the frames run and stops once some change has happened and
			// the portal is Idle again; a time-out leaves the list short, so the comparison below
			// fails.
			var states = new List<PortalState> { portal.State };
			GameScene.Tap(disappear);
			Frames.Until(() =>
			{
				if (states.Last() != portal.State) states.Add(portal.State);
				return states.Count > 1 && portal.State == PortalState.Idle;
			}, 20f);
			Assert.Equal(new[] {
				PortalState.Idle, PortalState.DisappearSnap, PortalState.DisappearTrapped, PortalState.DisappearReleased, PortalState.DisappearDone,
				PortalState.AppearSnap, PortalState.AppearTrapped, PortalState.AppearReleased, PortalState.AppearDone, PortalState.Idle }, states);
			// The player ends idle within 0.1 m of the appear point's x.
			Assert.Equal(PlayerState.Idle, GameScene.Player.State);
			Assert.InRange(GameScene.Player.transform.position.x, appear.x - 0.1f, appear.x + 0.1f);
		}

		// The subway at x 16, within the player's reach, and its station's stops at the given x.
		static Subway LoadSubway(params float[] stops)
		{
			Subway subway = null;
			GameScene.Load(actions => subway = SensorScenes.SubwayLine(actions, new Vector3(16f, 5f, 0f), stops), false);
			Host.Run(0.5f);
			return subway;
		}

		/// <summary>
		/// Reads the first count stops or raccoons of the sibling SubwayStation: for Stop, whether
		/// Stop{i} is active; for any other name, whether Raccoon{i}'s SensorController is enabled.
		/// </summary>
		static bool[] Shown(Subway subway, string name, int count)
		{
			Transform station = subway.transform.parent.Find("SubwayStation");
			return Enumerable.Range(0, count).Select(i => name == "Stop"
				? station.Find("Stop" + i).gameObject.activeSelf
				: station.Find("Raccoon" + i).GetComponent<SensorController>().enabled).ToArray();
		}

		[Fact]
		public void J15_SubwayRidesFromOneStopToTheNextAndATapContinues()
		{
			// Stop 1 comes first, then stop 0 beyond the world's right edge (52 = 4 + 48).
			Subway subway = LoadSubway(4f, 26f);
			SubwayTrapController trap = subway.GetComponentInChildren<SubwayTrapController>();
			CreatureSensorController[] creatures = subway.GetComponentsInChildren<CreatureSensorController>();
			Transform wheel = subway.GetComponentInChildren<SubwayWheel>().transform;
			float angle = wheel.localEulerAngles.z;
			bool waved = false;
			// Waits for a subway state while noting whether any creature's Wave animator played in
			// the meantime.
			Func<Subway.SubwayState, float, bool> until = (state, seconds) => Frames.Until(() =>
			{
				waved |= creatures.Any(c => c.MeshSet.FindAnimator("Wave").IsPlaying);
				return subway.State == state;
			}, seconds);

			// Tapping the subway boards the player: by Starting the trap is Done, the Run sound
			// plays and every creature idles on Idle2.
			GameScene.Tap(new Vector3(16f, 5f, 0f));
			Assert.True(until(Subway.SubwayState.Starting, 5f));
			Assert.Equal(TrapState.Done, trap.State);
			Assert.True(GameScene.Player.IsInSubway);
			Assert.True(subway.AudioSet.IsPlaying("Run"));
			Assert.All(creatures, c => Assert.Equal(c.MeshSet.FindAnimator("Idle2"), c.IdleAnimator));
			// While slowing, the wheel has turned and Brake plays on the subway and on every
			// creature.
			Assert.True(until(Subway.SubwayState.SlowingForStop, 5f));
			Assert.NotEqual(angle, wheel.localEulerAngles.z);
			Assert.True(subway.AudioSet.IsPlaying("Brake"));
			Assert.All(creatures, c => Assert.True(c.MeshSet.FindAnimator("Brake").IsPlaying));
			// It stops between 25 and 26 m, showing only stop 0, the next one, and disabling
			// raccoon 1 where it stands.
			Assert.True(until(Subway.SubwayState.Stopped, 5f));
			Assert.InRange(subway.transform.position.x, 25f, 26f);
			Assert.Equal(new[] { true, false }, Shown(subway, "Stop", 2));
			Assert.Equal(new[] { true, false }, Shown(subway, "Raccoon", 2));

			// It leaves about 2 s after stopping: not within 1.9 s, but within 0.2 s more.
			Assert.False(until(Subway.SubwayState.StartingFromStop, 1.9f));
			Assert.True(until(Subway.SubwayState.StartingFromStop, 0.2f));
			// After the wrap it reaches the next stop at 3–4 m, with the camera following.
			Assert.True(until(Subway.SubwayState.Stopped, 10f));
			Assert.True(waved);
			Assert.InRange(subway.transform.position.x, 3f, 4f);
			Assert.InRange(GameScene.Camera.transform.position.x, 3f, 4f);

			// A tap while stopped ends the ride: the subway goes Idle and the trap's Element2
			// releases the player within a second.
			GameScene.Tap(subway.transform.position);
			Assert.Equal(Subway.SubwayState.Idle, subway.State);
			Assert.Equal(TrapState.Trapped, trap.State);
			Assert.Equal("Element2", trap.Flow.Current.name);
			Assert.True(Frames.Until(() => trap.State == TrapState.Done, 1f));
			Assert.False(GameScene.Player.IsInSubway);
			Assert.Equal(PlayerState.Idle, GameScene.Player.State);
			// Moving 8 m away lets the trap return to Idle.
			GameScene.Tap(subway.transform.position + new Vector3(8f, 0f, 0f));
			Assert.True(Frames.Until(() => trap.State == TrapState.Idle, 3f));
		}

		[Fact]
		public void J16_EachStopUpdateShowsTheNextStopAndDisablesTheRaccoonWhereTheSubwayStands()
		{
			// With stops at 10, 20 and 30 and the subway at 16, the station first shows stop 1.
			Subway subway = LoadSubway(10f, 20f, 30f);
			SubwayStationController station = subway.transform.parent.GetComponentInChildren<SubwayStationController>();
			// Each UpdateCurrentStop advances the shown stop through 1, 2, 0, 1. The disabled
			// raccoon is the stop before it, (current + 2) % 3, so current 0 disables raccoon 2.
			foreach (int current in new[] { 1, 2, 0, 1 })
			{
				Assert.Equal(Enumerable.Range(0, 3).Select(i => i == current), Shown(subway, "Stop", 3));
				Assert.Equal(Enumerable.Range(0, 3).Select(i => i != (current + 2) % 3), Shown(subway, "Raccoon", 3));
				station.UpdateCurrentStop();
			}
		}
	}
}
