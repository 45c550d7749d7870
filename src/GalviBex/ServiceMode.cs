/*
 * Service modes: Unknown, which is the default, then Local, Debug and Release.
 */
namespace GalviBex
{
	public enum ServiceMode
	{

		Unknown,
		Local,
		Debug,
		Release

	}

}
