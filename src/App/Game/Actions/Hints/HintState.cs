/*
 * Two-value hint visibility; Hide is the default zero value.
 */
namespace App.Game.Actions.Hints
{
	public enum HintState
	{
		
		Hide,
		Show
		
	}

}
