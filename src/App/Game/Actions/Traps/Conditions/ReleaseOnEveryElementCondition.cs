/*
 * Releases a Trapped trap from its current element, checking three cases in order. First, an early
 * release once a touch is held and the hit frame reaches a positive EarlyExitFrame, which passes
 * the touch on to the player. Second, a release exactly at ExitFrame. Third, a release when the
 * hit animation completes with a negative ExitFrame.
 */
namespace App.Game.Actions.Traps.Conditions {
	public class ReleaseOnEveryElementCondition : ReleaseCondition {
		public override bool Apply(TrapController trap) {
			var element = trap.Flow.Current;

			if (trap.State == TrapState.Trapped && element != null) {
				if (m_Touch != null && element.EarlyExitFrame > 0 && element.HitAnimator.CurrentFrame >= element.EarlyExitFrame) {
					trap.ReleaseEarly();
					m_ForwardTouches = true;
					m_PlayerController.OnTouchBegan(m_Touch);
					return true;
				}
				else if (element.HitAnimator.CurrentFrame == element.ExitFrame) {
					trap.Release();
					return true;
				}
				else if(element.HitAnimator.IsComplete && element.ExitFrame < 0) {
					trap.Release();
					return true;
				}
			}
			return false;
		}
	}
}
