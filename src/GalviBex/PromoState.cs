/*
 * Load states of the promo service: Unknown, Loading, Complete and Error.
 */
namespace GalviBex
{
	
	public enum PromoState
	{
		
		Unknown,
		Loading,
		Complete,
		Error
		
	}

}
