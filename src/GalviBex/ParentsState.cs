/*
 * Load states of the parents service: Unknown, Loading, Complete and Error.
 */
namespace GalviBex
{
	
	public enum ParentsState
	{
		
		Unknown,
		Loading,
		Complete,
		Error
		
	}

}
