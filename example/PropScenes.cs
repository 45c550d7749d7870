// Props of the game scene built in code, as the scene holds them: a firework, a pigeon that flies away, the
// pigeon wire with its seed pigeon, clouds, and a pair of tracking eyes (master and slave).
using App.Game;
using App.Game.Actions.Concrete;
using App.Game.Environment;
using App.Game.Triggers;
using IxneTro;
using JalteTra;
using TalsaVio;
using UnityEngine;

namespace Example
{
	public static class PropScenes
	{
		// A firework: "Glow" and "Mesh" quads and a burst of particles that ends.
		public static FireworkController Firework(Transform parent, Vector3 position, FireworkColorPreset preset)
		{
			GameObject firework = Art.Child(parent, "Firework", position);
			Art.Quad(firework.transform, "Glow", Vector3.zero, 1.5f, 1.5f);
			Art.Quad(firework.transform, "Mesh", Vector3.zero, 1f, 1f);
			ParticleSystem burst = Art.Child(firework.transform, "Burst", Vector3.zero).AddComponent<ParticleSystem>();
			burst.loop = false;
			burst.emissionRate = 0f;
			burst.maxParticles = 40;
			burst.startLifetime = 1.5f;
			burst.startSpeed = 2f;
			FireworkController controller = firework.AddComponent<FireworkController>();
			controller.ColorPreset = preset;
			controller.Radius = 1f;
			controller.AudioClip = Art.Clip("Firework", 1f);
			return controller;
		}

		// A pigeon sitting at position that flies away to the right when tapped or flown into, with its poop.
		public static PigeonFlyAway Pigeon(Transform parent, Vector3 position)
		{
			MeshAnimator animator = Art.Animator(parent, "Pigeon", 4, 0.5f, 0.5f);
			GameObject pigeon = animator.gameObject;
			pigeon.transform.localPosition = position;
			Material normal = new Material((Shader)null) { name = "Pigeon" };
			pigeon.GetComponent<MeshRenderer>().sharedMaterial = normal;
			pigeon.AddComponent<Wrap>();
			Art.Box(pigeon, new Vector3(0.6f, 0.6f, 1f)).isTrigger = true;
			pigeon.AddComponent<Rigidbody>().isKinematic = true;
			pigeon.AddComponent<TouchTrigger>();
			Art.Set(pigeon.AddComponent<AudioSet>(), "m_Entries", new[] { Art.Entry("Fly", 0.5f, false) });
			PigeonFlyAway flyAway = pigeon.AddComponent<PigeonFlyAway>();
			Art.Set(flyAway, "m_FlightDirection", 1);
			Art.Set(flyAway, "m_TakeOff", Art.Asset(8, 0.5f, 0.5f));
			Art.Set(flyAway, "m_FlightLoop", Art.Asset(6, 0.5f, 0.5f));
			Art.Set(flyAway, "m_Idle", animator.AnimationAsset);
			Art.Set(flyAway, "m_NormalMaterial", normal);
			Art.Set(flyAway, "m_InvisibleMaterial", new Material((Shader)null) { name = "Invisible" });
			Poop(pigeon.transform);
			return flyAway;
		}

		// "PigeonWire": the wire between its anchors and "Pigeons", whose seed pigeon is copied onto the wire.
		public static PigeonWireDrawer Wire(Transform parent, Vector3 start, Vector3 end)
		{
			GameObject wire = Art.Child(parent, "PigeonWire", Vector3.zero);
			wire.AddComponent<MeshFilter>();
			wire.AddComponent<MeshRenderer>();
			AudioSource snap = wire.AddComponent<AudioSource>();
			snap.playOnAwake = false;
			snap.clip = Art.Clip("Snap", 0.5f);
			PigeonWireDrawer drawer = wire.AddComponent<PigeonWireDrawer>();
			Art.Set(drawer, "StartAnchor", Art.Child(wire.transform, "StartAnchor", start).transform);
			Art.Set(drawer, "EndAnchor", Art.Child(wire.transform, "EndAnchor", end).transform);
			Art.Set(drawer, "Material", new Material((Shader)null) { name = "Wire" });
			GameObject pigeons = Art.Child(wire.transform, "Pigeons", Vector3.zero);
			pigeons.AddComponent<PigeonsOnWireController>();
			MeshAnimator seed = Art.Animator(pigeons.transform, "Pigeon", 1, 0.4f, 0.4f);
			seed.transform.localPosition = new Vector3(0f, 0f, -0.01f);
			Art.Set(seed.gameObject.AddComponent<AudioSet>(), "m_Entries", new[] { Art.Entry("Fly", 0.5f, false) });
			PigeonOnWire pigeon = seed.gameObject.AddComponent<PigeonOnWire>();
			Art.Set(pigeon, "m_Idle", seed.AnimationAsset);
			Art.Set(pigeon, "m_TakeOff", Art.Asset(8, 0.4f, 0.4f));
			Art.Set(pigeon, "m_Land", Art.Asset(8, 0.4f, 0.4f));
			Art.Set(pigeon, "m_FlightLoop", Art.Asset(6, 0.4f, 0.4f));
			Poop(seed.transform);
			return drawer;
		}

		// A cloud in "Contents/Clouds" (made when missing), drifting right.
		public static CloudController Cloud(Transform actions, Vector3 position)
		{
			Transform clouds = actions.parent.Find("Clouds") ?? Art.Child(actions.parent, "Clouds", Vector3.zero).transform;
			GameObject cloud = Art.Quad(clouds, "Cloud", position, 2f, 2f);
			cloud.AddComponent<Wrap>();
			Art.Box(cloud, new Vector3(2f, 1f, 1f)).isTrigger = true;
			cloud.AddComponent<TouchTrigger>();
			cloud.AddComponent<BounceScaleBehaviour>();
			return cloud.AddComponent<CloudController>();
		}

		// A tracking eye woken by colliders within 1 m: "Pupil" with its limits, "VisibilityCheck" and "Lids".
		public static TrackingEye Eye(Transform parent, string name, Vector3 position, TrackingEye slave = null)
		{
			GameObject eye = Art.Child(parent, name, position);
			SphereCollider sphere = eye.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			sphere.radius = 1f;
			eye.AddComponent<Rigidbody>().isKinematic = true;
			GameObject pupil = Art.Quad(eye.transform, "Pupil", new Vector3(0f, 0f, -0.01f), 0.15f, 0.15f);
			Art.Child(pupil.transform, "MaxDistanceX", new Vector3(0.1f, 0f, 0f));
			Art.Child(pupil.transform, "MaxDistanceY", new Vector3(0f, 0.05f, 0f));
			Art.Quad(eye.transform, "VisibilityCheck", Vector3.zero, 0.5f, 0.5f);
			GameObject lids = Art.Child(eye.transform, "Lids", Vector3.zero);
			Art.Quad(lids.transform, "Top", new Vector3(0f, 0.3f, -0.02f), 0.5f, 0.5f);
			Art.Quad(lids.transform, "Bottom", new Vector3(0f, -0.3f, -0.02f), 0.5f, 0.5f);
			Art.Set(lids.AddComponent<AudioSet>(), "m_Entries", new[] { Art.Entry("Open", 0.5f, false) });
			EyeLidController lidController = lids.AddComponent<EyeLidController>();
			TrackingEye trackingEye = eye.AddComponent<TrackingEye>();
			if (slave)
			{
				Art.Set(trackingEye, "m_Slave", slave);
				Art.Set(lidController, "m_Slave", slave.GetComponentInChildren<EyeLidController>());
			}
			return trackingEye;
		}

		// "Poop" under a pigeon: hidden, not wrapped until it falls.
		static void Poop(Transform pigeon)
		{
			GameObject poop = Art.Child(pigeon, "Poop", new Vector3(0f, -0.2f, 0f));
			poop.AddComponent<MeshFilter>();
			poop.AddComponent<MeshRenderer>();
			poop.AddComponent<Wrap>().enabled = false;
			Art.Set(poop.AddComponent<AudioSet>(), "m_Entries", new[] { Art.Entry("Poop", 0.5f, false) });
			PigeonPoop pigeonPoop = poop.AddComponent<PigeonPoop>();
			Art.Set(pigeonPoop, "m_FallingPoops", new[] { Art.Asset(1, 0.1f, 0.1f) });
			Art.Set(pigeonPoop, "m_GroundedPoops", new[] { Art.Asset(1, 0.2f, 0.05f) });
		}

	}
}
