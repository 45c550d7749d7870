/*
 * Firework colour presets, and firework states from Unknown through Ready, Fired and Complete.
 */
namespace App.Game.Actions.Concrete
{
	public enum FireworkColorPreset
	{
		Pink,
		Green,
		Blue
	}
	
	public enum FireworkState
	{
		Unknown,
		Ready,
		Fired,
		Complete
	}
	
}
