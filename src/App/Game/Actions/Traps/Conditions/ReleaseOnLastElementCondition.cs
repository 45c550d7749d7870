/*
 * Same release rules as the per-element version, but only while Flow.Next is null, so earlier
 * elements never release the trap.
 */
namespace App.Game.Actions.Traps.Conditions {
	public class ReleaseOnLastElementCondition : ReleaseCondition {
		public override bool Apply(TrapController trap) {
			var currElement = trap.Flow.Current;
			var nextElement = trap.Flow.Next;

			if (trap.State == TrapState.Trapped && currElement != null && nextElement == null) {
				// With EarlyExitFrame 10 and a touch held, frame 12 releases early. An
				// EarlyExitFrame of 0 disables this path.
				if (m_Touch != null && currElement.EarlyExitFrame > 0 && currElement.HitAnimator.CurrentFrame >= currElement.EarlyExitFrame) {
					trap.ReleaseEarly();
					m_ForwardTouches = true;
					m_PlayerController.OnTouchBegan(m_Touch);
					return true;
				}
				else if (currElement.HitAnimator.CurrentFrame == currElement.ExitFrame) {
					trap.Release();
					return true;
				}
				else if (currElement.HitAnimator.IsComplete && currElement.ExitFrame < 0) {
					trap.Release();
					return true;
				}
			}
			return false;
		}
	}
}
