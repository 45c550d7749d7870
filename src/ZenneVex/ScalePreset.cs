/*
 * Scale presets: None, which is the default, then Phone, Tablet or Custom.
 */
namespace ZenneVex
{
	public enum ScalePreset
	{
		None,
		Phone,
		Tablet,
		Custom
	}
	
}
