/*
 * Multiplexer states: Unknown, then Generate, then Ready.
 */
namespace MelvoRo
{
	public enum MeshAnimatorMultiplexerState
	{

		Unknown,
		Generate,
		Ready

	}

}
