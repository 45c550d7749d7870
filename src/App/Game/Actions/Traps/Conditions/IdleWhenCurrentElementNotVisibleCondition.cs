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
				MeshAnimator[] animators = trap.Flow.GetComponentsInChildren<MeshAnimator>(false);

				foreach (var m in animators) {
					if (Game.ScreenTest(camera, m)) {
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
