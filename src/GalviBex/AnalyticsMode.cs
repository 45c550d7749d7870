/*
 * Analytics modes: Unknown, which is the default, then Debug and Release.
 */
namespace GalviBex
{
	public enum AnalyticsMode
	{

		Unknown,
		Debug,
		Release

	}

}
