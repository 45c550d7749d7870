/*
 * Chooses and runs the behaviour of a hint marker placed inside a trap or a portal. Hint.Start
 * asks CreateMode for a mode matching its nearest parent controller and runs that mode's Main as a
 * coroutine for the life of the object. Each mode reads the player, the trap or portal and its
 * flow each frame and tells one or more HintShape children to show, hide after a delay, or hide at
 * once. Hiding at once takes priority over the element checks, and the shape follows whichever
 * flow element the mode assigns it.
 */
using App.Game.Actions.Portals;
using App.Game.Actions.Traps;
using App.Game.Actions.Traps.Conditions;
using App.Game.Flows;
using App.Game.Players;
using System.Collections;
using UnityEngine;

namespace App.Game.Actions.Hints {

	public class Hint : MonoBehaviour {
		
		public static int Count = 0;

		/// <summary>
		/// A trap parent is checked first, so it wins over a portal parent; with neither, null is
		/// returned and no hint logic runs.
		/// </summary>
		HintMode CreateMode() {

			GameController gameController = GetComponentInParent<GameController>();

			TrapController trap;
			if ((trap = GetComponentInParent<TrapController>())) {
				HintModeTrap mode;
				// Concurrent flows get a mode that drives every child shape on its own; other
				// flows drive a single shape.
				if (trap.Flow is ConcurrentFlow) {
					mode = new HintModeTrapConcurrent();
				} else {
					mode = new HintModeTrapNonConcurrent();
				}
				mode.Hint = this;
				mode.Player = gameController.PlayerController;
				mode.Trap = trap;
				return mode;
			}

			PortalController portal;
			if ((portal = GetComponentInParent<PortalController>())) {
				var mode = new HintModePortal();
				mode.Hint = this;
				mode.Player = gameController.PlayerController;
				mode.Portal = portal;
				return mode;
			}

			return null;
		}

		void Start() {

			HintMode mode = CreateMode();
			if (mode != null) {
				StartCoroutine(mode.Main());
			}

			var p = GetComponent<Transform>().position;
			// Sets world z to -0.001, just in front of anything at z = 0.
			p.z = -0.001f;
			GetComponent<Transform>().position = p;
		}
	}

	abstract class HintMode {

		/// <summary>
		/// True whenever the player is in any state except Idle or Move.
		/// </summary>
		protected bool HideForPlayer {
			get {
				return Player.State != PlayerState.Idle &&
						Player.State != PlayerState.Move;
			}
		}

		public Hint Hint { get; set; }
		public PlayerController Player { get; set; }
		public abstract IEnumerator Main();
	}

	class HintModePortal : HintMode {

		public PortalController Portal { get; set; }
		/// <summary>
		/// Shows only for an on-camera shape whose portal's next element is loaded and either
		/// colliding or blocking the player; in the blocking case the player must be within 128
		/// pixels converted to metres of the element's in position. Every other case hides the
		/// shape.
		/// </summary>
		protected bool HideForShape {
			get {

				if (!Shape.IsOnCamera) {
					return true;
				}

				if (Portal && Portal.DisappearFlow && Portal.DisappearFlow.Next && Portal.DisappearFlow.Next.IsLoaded) {
					if (Portal.DisappearFlow.Next.IsColliding) {
						return false;
					}
					if (Portal.DisappearFlow.Next.PlayerBlocking) {
						float currentDistance = Vector2.Distance(Player.GetComponent<Transform>().position, Portal.DisappearFlow.Next.PlayerBlocking.InPosition);
						float minDistance = Game.PixelsToMeters(128.0f);
						return currentDistance > minDistance;
					}
				}
				return true;
			}
		}
		protected bool HideForPortal {
			get {
				return Portal.State != PortalState.Idle;
			}
		}
		protected HintShape Shape { get; set; }

		public override IEnumerator Main() {

			yield return null;

			Shape = Hint.GetComponentInChildren<HintShape>();
			GameController gameController = Shape.GetComponentInParent<GameController>();
			Transform cameraTransform = gameController.CameraController.GetComponent<Transform>();
			Transform shapeTransform = Shape.GetComponent<Transform>();

			while (true) {

				// Hints far from the camera, more than an eighth of the screen width (2.5 m for a
				// 20 m width), are checked once a second instead of every frame.
				if (Vector2.Distance(cameraTransform.position, shapeTransform.position) > Game.WidthInMeters * 0.125f) {
					yield return new WaitForSeconds(1);
					continue;
				}

				// A busy portal or player hides the shape at once; failing element checks only
				// start the one second delayed hide.
				if (HideForPortal || HideForPlayer) {
					Shape.HideImmediately();
				} else if (HideForShape) {
					Shape.Hide();
				} else {
					// Points the shape at the portal's next element so it can follow that
					// element's in position.
					Shape.Element = Portal.DisappearFlow.Next;
					Shape.Show();
				}

				yield return null;
			}
		}
	}

	abstract class HintModeTrap : HintMode {

		protected bool HideForTrap {
			get {
				return Trap.State != TrapState.Idle;
			}
		}

		public TrapController Trap { get; set; }
	}
	class HintModeTrapConcurrent : HintModeTrap {

		/// <summary>
		/// Same rules as the portal check, but uses each shape's own Element, which this mode never
		/// changes.
		/// </summary>
		protected bool HideForShape(HintShape shape) {

			if (!shape.IsOnCamera) {
				return true;
			}

			if (shape.Element && shape.Element.IsLoaded) {
				if (shape.Element.IsColliding) {
					return false;
				}
				if (shape.Element.PlayerBlocking) {
					float currentDistance = Vector2.Distance(Player.GetComponent<Transform>().position, shape.Element.PlayerBlocking.InPosition);
					float minDistance = Game.PixelsToMeters(128.0f);
					return currentDistance > minDistance;
				}
			}
			return true;
		}

		public override IEnumerator Main() {

			yield return null;

			while (true) {

				// Runs every frame for every child shape, with no camera distance shortcut.
				foreach (HintShape shape in Hint.GetComponentsInChildren<HintShape>()) {

					if (HideForTrap || HideForPlayer) {
						shape.HideImmediately();
					} else if (HideForShape(shape)) {
						shape.Hide();
					} else {
						shape.Show();
					}
				}

				yield return null;
			}
		}
	}
	class HintModeTrapNonConcurrent : HintModeTrap {

		protected bool SnapsToCurrentElement { get; set; }
		protected bool HideForShape {
			get {

				if (!Shape.IsOnCamera) {
					return true;
				}

				FlowElement element = null;
				// Picks the flow's current element when the flow holds a
				// SnapToCurrentElementCondition, otherwise its next element, for both the check
				// and the shape's target.
				if (SnapsToCurrentElement) {
					element = Trap.Flow.Current;
				} else {
					element = Trap.Flow.Next;
				}

				if (element && element.IsLoaded) {
					if (element.IsColliding) {
						return false;
					}
					if (element.PlayerBlocking) {
						float currentDistance = Vector2.Distance(PlayerTransform.position, element.PlayerBlocking.InPosition);
						float minDistance = Game.PixelsToMeters(128.0f);
						return currentDistance > minDistance;
					}
				}
				return true;
			}
		}
		protected HintShape Shape { get; set; }
		protected Transform PlayerTransform { get; set; }

		public override IEnumerator Main() {

			yield return null;

			PlayerTransform = Player.GetComponent<Transform>();
			Shape = Hint.GetComponentInChildren<HintShape>();
			// The condition component converts to a bool, so this is true when the trap's flow has
			// one among its children.
			SnapsToCurrentElement = Trap.Flow.GetComponentInChildren<SnapToCurrentElementCondition>();
			GameController gameController = Shape.GetComponentInParent<GameController>();
			Transform cameraTransform = gameController.CameraController.GetComponent<Transform>();
			Transform shapeTransform = Shape.GetComponent<Transform>();

			while (true) {

				if (Vector2.Distance(cameraTransform.position, shapeTransform.position) > Game.WidthInMeters * 0.125f) {
					yield return new WaitForSeconds(1);
					continue;
				}

				if (HideForTrap || HideForPlayer) {
					Shape.HideImmediately();
				} else if (HideForShape) {
					Shape.Hide();
				} else {
					Shape.Element = SnapsToCurrentElement ? Trap.Flow.Current : Trap.Flow.Next;
					Shape.Show();
				}

				yield return null;
			}
		}
	}
}
