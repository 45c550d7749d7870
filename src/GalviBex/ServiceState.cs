/*
 * General service load states: Unknown, Loading, Complete and Error.
 */
namespace GalviBex
{
	
	public enum ServiceState
	{
		
		Unknown,
		Loading,
		Complete,
		Error
		
	}

}
