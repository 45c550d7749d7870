/*
 * A portal: the player goes into the next element of the "Disappear" flow and comes out at the
 * next element of the "Appear" flow. Each flow's MeshSet holds its animations.
 */
using App.Game.Flows;
using IxneTro;

namespace App.Game.Actions.Portals {
	public class PortalController : ActionController<PortalState> {
		public Flow DisappearFlow { get; private set; }
		public MeshSet DisappearMeshSet { get; private set; }
		public Flow AppearFlow { get; private set; }
		public MeshSet AppearMeshSet { get; private set; }

		#region Interface

		public virtual void Idle() {
			State = PortalState.Idle;

			if (DisappearFlow) {
				DisappearFlow.RewindUnlessNextExists();
			}
			if (AppearFlow) {
				AppearFlow.RewindUnlessNextExists();
			}
		}

		protected Flow FindFlow(string name) {
			foreach (Flow flow in GetComponentsInChildren<Flow>(true)) {
				if (flow.name == name) {
					return flow;
				}
			}
			return null;
		}

		#endregion

		#region MonoBehaviour

		public virtual void Awake() {
			DisappearFlow = FindFlow("Disappear");
			DisappearMeshSet = DisappearFlow ? DisappearFlow.GetComponent<MeshSet>() : null;
			AppearFlow = FindFlow("Appear");
			AppearMeshSet = AppearFlow ? AppearFlow.GetComponent<MeshSet>() : null;
		}

		public override void Start() {
			base.Start();
			Idle();
		}

		#endregion
	}
}
