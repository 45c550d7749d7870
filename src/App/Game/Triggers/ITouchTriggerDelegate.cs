/*
 * Touch callbacks for each trigger; only OnTouchBegan returns a value, a bool, while the other
 * three phases return nothing.
 */
using PelneTra;

namespace App.Game.Triggers
{
	
	public interface ITouchTriggerDelegate
	{
		bool OnTouchBegan(TouchTrigger trigger, Touch touch);
		void OnTouchMoved(TouchTrigger trigger, Touch touch);
		void OnTouchEnded(TouchTrigger trigger, Touch touch);
		void OnTouchCancelled(TouchTrigger trigger, Touch touch);
	}
	
}
