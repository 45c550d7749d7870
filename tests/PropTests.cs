/*
 * Drives the firework, pigeon, wire, cloud and eye props through scenes built by PropScenes. Most
 * steps tap a world point so the player flies there, then advance simulated time with Host.Run or
 * Host.Step. States, renderer and audio flags, transforms and mesh data are checked at fixed
 * moments, so each wait is tuned to a prop's timing: changing a duration in a prop means changing
 * the matching Host.Run here. Random-driven props are pinned with UnityEngine.Random.InitState
 * before the step that draws.
 */
using System;
using System.Linq;
using App.Game;
using App.Game.Actions.Concrete;
using App.Game.Environment;
using Example;
using IxneTro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PropTests
	{
		/// <summary>
		/// One simulated frame at 30 fps, used for single steps.
		/// </summary>
		const float Frame = 1f / 30f;

		// A seed under which the pigeon's first take-off drops its poop (a 30 % chance).
		const int PoopSeed = 3;

		[Fact]
		public void J20_FireworkReadiesFiresCompletesAndRearmsOnceThePlayerLeaves()
		{
			FireworkController firework = null;
			GameScene.Load(a => firework = PropScenes.Firework(a, new Vector3(14f, 8f, 0f), FireworkColorPreset.Blue), false);
			// Not ready after 1.9 s but ready by 2.9 s, so readiness arrives between those two
			// times, and the mesh stays hidden until then.
			Host.Run(1.9f);
			Assert.Equal(FireworkState.Unknown, firework.State);
			Assert.False(firework.MeshRenderer.enabled);

			Host.Run(1f);
			Assert.Equal(FireworkState.Ready, firework.State);
			Assert.True(firework.MeshRenderer.enabled && firework.GlowRenderer.enabled);
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			firework.MeshRenderer.GetPropertyBlock(block);
			// Only the blue channel is compared, to three decimals, against the preset's color
			// read back through the property block.
			Color blue = new Color32(0x35, 0xcb, 0xed, 0xff);
			Assert.Equal(blue.b, block.GetColor("_Color").b, 3);
			// While ready, the mesh scale changes from one frame to the next.
			Vector3 scale = firework.MeshTransform.localScale;
			Host.Step(Frame);
			Assert.NotEqual(scale.x, firework.MeshTransform.localScale.x);

			// Tapping the firework flies the player onto it, which fires it.
			GameScene.Tap(firework.transform.position);
			Host.Run(1f);
			Assert.Equal(FireworkState.Fired, firework.State);
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[100];
			// Exactly 40 particles, all kept in the z = 0 plane and tinted with more blue than
			// red.
			Assert.Equal(40, firework.ParticleSystem.GetParticles(particles));
			Assert.All(particles.Take(40), p => Assert.True(p.position.z == 0f && p.velocity.z == 0f && p.color.b > p.color.r));
			AudioSource sound = firework.GetComponentInChildren<AudioSource>();
			Assert.True(sound.isPlaying && sound.clip.name == "Firework");

			// Two more seconds complete the burst and hide the mesh.
			Host.Run(2f);
			Assert.Equal(FireworkState.Complete, firework.State);
			Assert.False(firework.MeshRenderer.enabled);

			// Moving the player away rearms it, but not within 0.8 s; by 1.8 s it is ready again.
			GameScene.Tap(new Vector3(10f, 8f, 0f));
			Host.Run(0.8f);
			Assert.Equal(FireworkState.Complete, firework.State);
			Host.Run(1f);
			Assert.Equal(FireworkState.Ready, firework.State);
		}

		[Fact]
		public void J21_PigeonFliesAwayOnTriggerAndTapPoopsAndResetsOnceUnseen()
		{
			PigeonFlyAway pigeon = null;
			Vector3 start = new Vector3(15f, 9f, 0f);
			GameScene.Load(a => pigeon = PropScenes.Pigeon(a, start), false);
			MeshAnimator animator = pigeon.GetComponent<MeshAnimator>();
			MeshRenderer renderer = pigeon.GetComponent<MeshRenderer>();
			Transform poop = pigeon.transform.Find("Poop");
			Host.Run(0.5f);

			// The player flies through the pigeon to a point beyond it.
			UnityEngine.Random.InitState(PoopSeed);
			GameScene.Tap(new Vector3(17f, 9.3f, 0f));
			// Take-off swaps in an eight-mesh animation, plays the fly sound, and unparents and
			// shows the poop.
			Assert.True(Frames.Until(() => animator.Animation.Meshes.Length == 8, 1f));
			Assert.True(pigeon.transform.Find("Fly").GetComponent<AudioSource>().isPlaying);
			Assert.NotEqual(pigeon.transform, poop.parent);
			Assert.True(poop.GetComponent<MeshRenderer>().enabled);

			// After 1.5 s the pigeon is more than 1 m right of and above its start, the poop has
			// fallen to y 6.4 or below, and the poop mesh is 0.2 wide.
			Host.Run(1.5f);
			Assert.Equal(-1, animator.Loop);
			Assert.True(pigeon.transform.position.x > start.x + 1f && pigeon.transform.position.y > start.y + 1f);
			Assert.True(poop.position.y <= 6.4f);
			Assert.Equal(0.2f, poop.GetComponent<MeshFilter>().sharedMesh.bounds.size.x, 3);

			// Within ten seconds the pigeon is back at its start, wearing the material named
			// Invisible; a second later it is back on four meshes.
			Assert.True(Frames.Until(() => pigeon.transform.position == start, 10f));
			Assert.Equal("Invisible", renderer.sharedMaterial.name);
			Host.Run(1f);
			Assert.Equal(4, animator.Animation.Meshes.Length);
			Assert.Equal(start, pigeon.transform.position);

			// Leaving until it is off screen restores the Pigeon material and returns the poop,
			// hidden, as its child.
			GameScene.Tap(new Vector3(7f, 8f, 0f));
			Host.Run(2.5f);
			Assert.False(renderer.isVisible);
			Assert.Equal("Pigeon", renderer.sharedMaterial.name);
			Assert.Equal(pigeon.transform, poop.parent);
			Assert.False(poop.GetComponent<MeshRenderer>().enabled);

			// Coming back by way of x 11 and then to the start triggers a fresh take-off.
			GameScene.Tap(new Vector3(11f, 8f, 0f));
			Host.Run(1.5f);
			GameScene.Tap(start);
			Assert.Equal(8, animator.Animation.Meshes.Length);
		}

		[Fact]
		public void J22_WireSagsFollowsADragAndSnapsPast140PxSendingPigeonsToFreePerches()
		{
			// Seed 1 fixes which points the pigeons pick, both at load and when they perch again.
			UnityEngine.Random.InitState(1);
			PigeonWireDrawer wire = null;
			GameScene.Load(a => wire = PropScenes.Wire(a, new Vector3(8f, 9f, 0f), new Vector3(16f, 9f, 0f)), false);
			Host.Run(0.5f);
			PigeonWireTouchPoint[] points = wire.GetComponentsInChildren<PigeonWireTouchPoint>();
			PigeonOnWire[] pigeons = GameScene.Controller.GetComponentsInChildren<PigeonOnWire>();
			// The wire has 20 touch points and three pigeons on odd indices, none left under
			// Pigeons/Pigeon, and the middle point sags below the 9 m ends.
			Assert.Equal(20, points.Length);
			Assert.Equal(3, pigeons.Length);
			Assert.Null(wire.transform.Find("Pigeons/Pigeon"));
			Assert.All(pigeons, p => Assert.Equal(1, Array.IndexOf(points, p.transform.parent.GetComponent<PigeonWireTouchPoint>()) % 2));
			Assert.True(points[10].transform.position.y < 9f);
			Mesh mesh = wire.GetComponent<MeshFilter>().sharedMesh;
			// The mesh holds 4 vertices for each of the 19 gaps between points and 11 for each
			// point: 76 + 220 = 296.
			Assert.Equal(19 * 4 + 20 * 11, mesh.vertices.Length);

			// Dragging point 10 up 60 px raises it to 9.4–10 m without a sound, and the vertex at
			// 76 + 10 × 11 = 186 follows it.
			PigeonWireTouchPoint point = points[10];
			Vector2 screen = GameScene.ScreenOf(point.transform.position);
			Host.PointerDown(screen);
			Host.Step(Frame);
			Host.PointerMove(screen + new Vector2(0f, 60f));
			Host.Run(2 * Frame);
			Assert.True(point.IsBeingTouched);
			Assert.InRange(point.transform.position.y, 9.4f, 10f);
			Assert.Equal(point.transform.position.y, mesh.vertices[19 * 4 + 10 * 11].y, 3);
			Assert.False(wire.GetComponent<AudioSource>().isPlaying);

			// 150 px passes the 140 px limit: the wire lets go of the point and plays its sound,
			// and within 2 s every pigeon is reparented to Pigeons.
			Host.PointerMove(screen + new Vector2(0f, 150f));
			Host.Run(2 * Frame);
			Host.PointerUp();
			Assert.False(point.IsBeingTouched);
			Assert.True(wire.GetComponent<AudioSource>().isPlaying);
			Host.Run(2f);
			Assert.All(pigeons, p => Assert.Equal("Pigeons", p.transform.parent.name));

			// After 20 s the three pigeons sit on three different perch points, none of them an
			// end point, each with a one-mesh animation.
			Host.Run(20f);
			PigeonWireTouchPoint[] perches = pigeons.Select(p => p.transform.parent.GetComponent<PigeonWireTouchPoint>()).ToArray();
			Assert.All(perches, p => Assert.True(p && p.IsPigeonsPerch && p != points[0] && p != points[19]));
			Assert.Equal(3, perches.Distinct().Count());
			Assert.All(pigeons, p => Assert.Single(p.GetComponent<MeshAnimator>().Animation.Meshes));
		}

		[Fact]
		public void J24_CloudsDriftRightWrapAndBounceWhenTapped()
		{
			CloudController near = null, far = null;
			GameScene.Load(a =>
			{
				near = PropScenes.Cloud(a, new Vector3(14f, 10f, 0f));
				// 47.95 plus half a second of drift passes the world's 48 m width, so it wraps to
				// just above 0.
				far = PropScenes.Cloud(a, new Vector3(47.95f, 12f, 0f));
			}, false);
			Host.Run(0.5f);
			// In 0.5 s a cloud moves 0.07–0.08 m to the right.
			Assert.InRange(near.transform.position.x, 14.07f, 14.08f);
			Assert.InRange(far.GetComponent<Wrap>().Position.x, 0f, 0.1f);

			// The tap starts a bounce by scaling the cloud, and the scale is back to one within
			// 0.6 s.
			GameScene.Tap(near.transform.position);
			Assert.NotEqual(Vector3.one, near.transform.localScale);
			Host.Run(0.6f);
			Assert.Equal(Vector3.one, near.transform.localScale);
		}

		[Fact]
		public void J25_EyesWakeOnAColliderTrackThePlayerBlinkTogetherAndSleepOffScreen()
		{
			// Seed 1 fixes the blink timing so that a blink falls within the four-second watch
			// below.
			UnityEngine.Random.InitState(1);
			TrackingEye master = null, slave = null;
			GameScene.Load(a =>
			{
				slave = PropScenes.Eye(a, "EyeRight", new Vector3(15.6f, 8.5f, 0f));
				// The left eye is given the right one and drives its lids.
				master = PropScenes.Eye(a, "EyeLeft", new Vector3(15f, 8.5f, 0f), slave);
			}, false);
			Transform top = master.transform.Find("Lids/Top"), slaveTop = slave.transform.Find("Lids/Top");
			Transform pupil = master.transform.Find("Pupil");
			Host.Run(0.5f);
			// Both lids start asleep at 0.1; the player's arrival at x 14.5 opens both to 0.3 and
			// plays the open sound.
			Assert.Equal(0.1f, top.localPosition.y, 3);
			Assert.Equal(0.1f, slaveTop.localPosition.y, 3);

			GameScene.Tap(new Vector3(14.5f, 8.5f, 0f));
			Host.Run(0.9f);
			Assert.Equal(0.3f, top.localPosition.y, 3);
			Assert.Equal(0.3f, slaveTop.localPosition.y, 3);
			Assert.True(master.transform.Find("Lids/Open").GetComponent<AudioSource>().isPlaying);
			Host.Run(0.3f);
			// With the player to the left and level, the pupil sits 0.1 left and near zero in y.
			Assert.Equal(-0.1f, pupil.localPosition.x, 3);
			Assert.InRange(pupil.localPosition.y, -0.05f, 0.05f);

			// Over 120 frames (4 s) a blink must drop the top lid below 0.2, and the right lid
			// must match it to four decimals on every frame.
			bool blinked = false;
			for (int i = 0; i < 120; i++)
			{
				Host.Step(Frame);
				blinked |= top.localPosition.y < 0.2f;
				Assert.Equal(top.localPosition.y, slaveTop.localPosition.y, 4);
			}
			Assert.True(blinked);

			// Flying to x 7 takes the eye off screen, and both lids close back to 0.1.
			GameScene.Tap(new Vector3(7f, 8f, 0f));
			Host.Run(2f);
			Assert.False(master.transform.Find("VisibilityCheck").GetComponent<Renderer>().isVisible);
			Assert.Equal(0.1f, top.localPosition.y, 3);
			Assert.Equal(0.1f, slaveTop.localPosition.y, 3);
		}
	}
}
