/*
 * A subway creature: a sensor that also brakes and waves on the subway's calls, each reaction
 * returning to idle when it ends, and that can switch its idle to "Idle2".
 */
using IxneTro;

namespace App.Game.Actions.Sensors {
	public class CreatureSensorController : SensorController {
		protected MeshAnimator m_ReactionAnimator;

		public void TriggerBrake() {
			React("Brake");
		}

		public void TriggerWave() {
			React("Wave");
		}

		public void ChangeToIdle2() {
			m_IdleKey = "Idle2";
			IdleAnimator = MeshSet ? MeshSet.FindAnimator(m_IdleKey) : null;

			if (State == SensorState.Idle) {
				Idle();
			}
		}

		protected void React(string key) {
			if (State != SensorState.Idle || MeshSet == null) {
				return;
			}

			MeshAnimator animator = MeshSet.FindAnimator(key);
			if (animator == null) {
				return;
			}

			m_ReactionAnimator = animator;
			Play(key);
		}

		public override void OnMeshAnimatorStop(MeshAnimator animator) {
			base.OnMeshAnimatorStop(animator);

			if (State == SensorState.Idle && animator != null && animator == m_ReactionAnimator) {
				m_ReactionAnimator = null;
				Idle();
			}
		}
	}
}
