/*
 * Chooses whether a trap loader loads the next flow element or the current one.
 */
namespace App.Game.Actions.Traps
{
	public enum TrapLoaderMode
	{

		LoadNextFlowElement,
		LoadCurrentFlowElement
		
	}

}
