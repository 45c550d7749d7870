/*
 * For a Done trap, calls Idle when there is no current element, when the loader is hidden, or when
 * no flow mesh animator passes Game.ScreenTest with the trap's camera. One passing animator keeps
 * the trap Done.
 */
using IxneTro;
using UnityEngine;

namespace App.Game.Actions.Traps.Conditions {
	public class IdleWhenCurrentElementNotVisibleCondition : ContinueCondition {
		public override bool Apply(TrapController trap) {
			if (trap.State == TrapState.Done) {
				var element = trap.Flow.Current;

				if (element == null) {
					trap.Idle();
					return true;
				}

				if (trap.Loader && !trap.Loader.IsVisible) {
					trap.Idle();
					return true;
				}

				Camera camera = trap.CameraController.Camera;
				// Passing false skips inactive children, so they never keep the trap Done.
				MeshAnimator[] animators = trap.Flow.GetComponentsInChildren<MeshAnimator>(false);

				foreach (var animator in animators) {
					if (Game.ScreenTest(camera, animator)) {
						return false;
					}
				}

				trap.Idle();
				return true;
			}
			return false;
		}
	}
}
