/*
 * Multiplexer edit scope: Animator, which is the default, or Everything.
 */
namespace MelvoRo
{
	public enum MeshAnimatorMultiplexerEditMode
	{
		
		Animator,
		Everything
		
	}
	
}
