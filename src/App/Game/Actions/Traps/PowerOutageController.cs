/*
 * A trap that alternates two idle animations and switches the parent PowerController off or on
 * partway through its Hit animation. Each PlayIdleAnimation call plays whichever of Idle1 and
 * Idle2 was not played last and records it in CurrentIdleElement. OnMeshAnimatorFrame reads that
 * record to choose whether the hit turns the power off or on.
 */
using App.Game.Environment;
using IxneTro;
using UnityEngine;

namespace App.Game.Actions.Traps {
	public class PowerOutageController : TrapController {
		protected PowerController m_PowerController;
		protected Renderer m_LoaderRenderer;

		protected enum NextIdleElement {
			Idle1 = 0,
			Idle2 = 1,
		}

		protected NextIdleElement CurrentIdleElement { get; set; }

		protected new PowerController PowerController {
			get {
				m_PowerController = m_PowerController ?? GetComponentInParent<PowerController>();
				return m_PowerController;
			}
		}

		public Renderer LoaderRenderer {
			get {
				m_LoaderRenderer = m_LoaderRenderer ?? transform.Find("Loader").GetComponent<Renderer>();
				return m_LoaderRenderer;
			}
		}

		public override void Start() {
			base.Start();
			// Starting at Idle2 makes the first idle call play Idle1.
			CurrentIdleElement = NextIdleElement.Idle2;
		}

		public override void PlayIdleAnimation() {
			if (MeshSet == null) {
				return;
			}

			MeshSetElement element = null;

			if (element == null || element.Animator == null || !element.Animator.IsLoaded) {
				// Picks the other idle: with CurrentIdleElement at Idle1 this finds Idle2, and the
				// next line records Idle2.
				element = (CurrentIdleElement == NextIdleElement.Idle1) ? MeshSet.Find("Idle2") : MeshSet.Find("Idle1");
				CurrentIdleElement = (CurrentIdleElement == NextIdleElement.Idle2) ? NextIdleElement.Idle1 : NextIdleElement.Idle2;
				IdleAnimator = element != null ? element.Animator : null;
			}

			// Falls back to Poster when the chosen idle is missing or not loaded.
			if (element == null || element.Animator == null || !element.Animator.IsLoaded) {
				element = MeshSet.Find("Poster");
			}

			MeshSet.Activate(element, (e) => {
				if (e.Animator && !e.Animator.IsPlaying) {
					e.Animator.Play(0);
				}
			});
		}

		public override void OnMeshAnimatorFrame(MeshAnimator animator) {
			base.OnMeshAnimatorFrame(animator);

			if (animator != null) {
				// Each check also tests the power state, so the switch does not repeat on later
				// frames while the power is already in that state.
				if (animator.name == "Hit" && CurrentIdleElement == NextIdleElement.Idle1 && animator.CurrentFrame >= 32 && PowerController.IsPowerOn) {
					PowerController.PowerOff();
				}
				if (animator.name == "Hit" && CurrentIdleElement == NextIdleElement.Idle2 && animator.CurrentFrame >= 25 && !PowerController.IsPowerOn) {
					PowerController.PowerOn();
				}
			}
		}

		public void ResetToOn() {
			Flow.Rewind();
			PlayIdleAnimation();
		}
	}
}
