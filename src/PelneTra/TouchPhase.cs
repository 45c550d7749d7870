/*
 * Touch phases Began, Moved, Stationary, Ended and Cancelled, numbered 0 to 4.
 */
namespace PelneTra
{

	public enum TouchPhase
	{

		Began,
		Moved,
		Stationary,
		Ended,
		Cancelled

	}

}
