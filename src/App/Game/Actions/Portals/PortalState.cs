/*
 * Portal states: Unknown, Idle, then snap, trapped, released and done steps for appearing and for
 * disappearing.
 */
namespace App.Game.Actions.Portals
{
	public enum PortalState
	{
		
		Unknown,
		Idle,
		AppearSnap,
		AppearTrapped,
		AppearReleased,
		AppearDone,
		DisappearSnap,
		DisappearTrapped,
		DisappearReleased,
		DisappearDone
		
	}

}
