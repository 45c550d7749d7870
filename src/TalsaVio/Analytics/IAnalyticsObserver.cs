/*
 * Analytics listener with a priority that receives each event name and its info dictionary.
 */
using System.Collections.Generic;

namespace TalsaVio.Analytics
{

	public interface IAnalyticsObserver
	{

		int Priority { get; }

		void OnTrackEvent(string eventName, Dictionary<string, object> eventInfo);

	}

}
