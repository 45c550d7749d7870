// The traps of the game scene built in code, as the scene holds them: a trap's "Flow" (elements, conditions,
// MeshSet), its "Loader" and "Hint"; the power outage with the powered props; the carrot copter; the UFO dance
// party.
using System;
using System.Collections.Generic;
using App.Game.Actions.Concrete.CarrotCopter;
using App.Game.Actions.Concrete.StarTwinkle;
using App.Game.Actions.Hints;
using App.Game.Actions.Traps;
using App.Game.Actions.Traps.Conditions;
using App.Game.Environment;
using App.Game.Flows;
using App.Game.Players;
using IxneTro;
using UnityEngine;

namespace Example
{
	public static class TrapScenes
	{
		// A trap T at position: "Flow" (a flowType, a MeshSet, the conditions, a looping "Idle" and elements
		// "Element1".. 4 m apart, each with a 1 m trigger and its player out 0.8 m to the right) and "Loader" (a quad
		// with a TrapLoader).
		public static T Trap<T>(Transform parent, string name, Vector3 position, Type flowType, int elements, int hitFrames, params Type[] conditions) where T : TrapController
		{
			GameObject trap = Art.Child(parent, name, position);
			T controller = trap.AddComponent<T>();
			GameObject flow = Art.Child(trap.transform, "Flow", Vector3.zero);
			flow.AddComponent(flowType);
			flow.AddComponent<MeshSet>();
			foreach (Type condition in conditions) flow.AddComponent(condition);
			Art.Animator(flow.transform, "Idle", 2, 2f, 2.5f, -1);
			for (int i = 1; i <= elements; i++)
			{
				FlowElement element = GameScene.Element(flow.transform, "Element" + i, hitFrames, new Vector3(0.8f, 0f, 0f));
				element.transform.localPosition = new Vector3(4f * (i - 1), 0f, 0f);
				element.transform.Find("Trigger").GetComponent<BoxCollider>().size = Vector3.one;
			}
			Art.Quad(trap.transform, "Loader", Vector3.zero, 1f, 1f).AddComponent<TrapLoader>();
			return controller;
		}

		public static PlayerBlocking Blocking(Component trap, int element)
		{
			return trap.transform.Find("Flow/Element" + element + "/PlayerBlocking").GetComponent<PlayerBlocking>();
		}

		// Makes a built animator load its asset on demand from path.
		public static void Async(MeshAnimator animator, string path)
		{
			Host.RegisterAsset(path, animator.AnimationAsset);
			Art.Set(animator, "m_AnimationAssetPath", path);
		}

		// "Hint" on the trap with a "Shape" at each element (its mesh authored in design pixels).
		public static HintShape[] Hint(TrapController trap, AudioClip clip)
		{
			GameObject hint = Art.Child(trap.transform, "Hint", Vector3.zero);
			List<HintShape> shapes = new List<HintShape>();
			foreach (FlowElement element in trap.transform.Find("Flow").GetComponentsInChildren<FlowElement>(true))
			{
				GameObject shape = Art.Child(hint.transform, "Shape", element.transform.localPosition);
				shape.AddComponent<MeshFilter>().mesh = Art.Quad(100f, 100f);
				HintShape hintShape = shape.AddComponent<HintShape>();
				hintShape.AudioClip = clip;
				hintShape.Element = element;
				shapes.Add(hintShape);
			}
			hint.AddComponent<Hint>();
			return shapes.ToArray();
		}

		// The power: the root's power and light controllers (AmbienceScenes.Light), the outage trap at
		// "Contents/Actions/Animations/PowerOutage" (idles "Idle1" and "Idle2", a 40-frame hit) and one prop of
		// each powered kind under "Contents/Actions/Powered".
		public static PowerOutageController PowerOutage(Transform actions, Vector3 position)
		{
			AmbienceScenes.Light(actions, 0f);

			Transform animations = Art.Child(actions, "Animations", Vector3.zero).transform;
			PowerOutageController trap = Trap<PowerOutageController>(animations, "PowerOutage", position, typeof(FixedFlow), 1, 40,
				typeof(SnapToNextElementCondition), typeof(ReleaseOnEveryElementCondition), typeof(IdleWhenCurrentElementNotTriggeredCondition));
			Transform flow = trap.transform.Find("Flow");
			flow.Find("Idle").name = "Idle1";
			Art.Animator(flow, "Idle2", 2, 2f, 2.5f, -1);

			Transform props = Art.Child(actions, "Powered", position + new Vector3(-2f, 2f, 0f)).transform;
			Art.Quad(Prop<StreetLamp>(props, true).transform, "Glow", Vector3.up, 0.5f, 0.5f).AddComponent<StreetLampGlow>();
			Art.Set(Prop<Window>(props, true), "m_FlipBetweenOnAndOff", false);
			Prop<NeonSign>(props, true);
			Prop<Entrance>(props, true);
			Prop<JacksHouse>(props, true);
			Prop<PowerOutageBulb>(props, false);
			Art.Set(Prop<StarTwinkle>(props, false), "m_Powered", true);
			CitySpotlightRotation spotlight = Prop<CitySpotlightRotation>(props, false);
			Art.Set(spotlight, "m_Duration", 4f);
			Art.Set(spotlight, "m_MaxRotation", 20f);
			return trap;
		}

		static T Prop<T>(Transform parent, bool states) where T : MonoBehaviour
		{
			GameObject prop = Art.Quad(parent, typeof(T).Name, Vector3.zero, 0.5f, 0.5f);
			T powered = prop.AddComponent<T>();
			if (states)
			{
				Art.Set(powered, "m_OnState", Art.Asset(1));
				Art.Set(powered, "m_OffState", Art.Asset(1));
			}
			prop.AddComponent<PowerObserver>();
			return powered;
		}

		// The carrot copter: one element, and "CopterCaveBase" with its "RedLight" and "GreenLight".
		public static CarrotCopterController CarrotCopter(Transform actions, Vector3 position)
		{
			CarrotCopterController trap = Trap<CarrotCopterController>(actions, "CarrotCopter", position, typeof(FixedFlow), 1, 20,
				typeof(SnapToNextElementCondition), typeof(ReleaseOnEveryElementCondition));
			GameObject cave = Art.Child(trap.transform, "CopterCaveBase", new Vector3(0f, -1.5f, 0f));
			Art.Quad(cave.transform, "RedLight", Vector3.left * 0.3f, 0.2f, 0.2f);
			Art.Quad(cave.transform, "GreenLight", Vector3.right * 0.3f, 0.2f, 0.2f);
			cave.AddComponent<CopterCaveBase>();
			return trap;
		}

		// The UFO dance party: one element with a looping "Spotlight" (2 x 4 m) beside its hit.
		public static UFODancePartyTrapController UfoParty(Transform actions, Vector3 position)
		{
			UFODancePartyTrapController trap = Trap<UFODancePartyTrapController>(actions, "UFODanceParty", position, typeof(FixedFlow), 1, 30,
				typeof(SnapToNextElementCondition), typeof(ReleaseOnEveryElementCondition), typeof(IdleWhenCurrentElementNotTriggeredCondition));
			MeshAnimator spotlight = Art.Animator(trap.transform.Find("Flow/Element1"), "Spotlight", 8, 2f, 4f, -1);
			spotlight.gameObject.AddComponent<UFOSpotlight>().enabled = false;
			return trap;
		}
	}
}
