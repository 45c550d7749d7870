/*
 * Device class used for scaling: Unknown, Phone or Tablet.
 */
namespace ZenneVex
{
	public enum ScaleDevice
	{
		Unknown,
		Phone,
		Tablet
	}
	
}
