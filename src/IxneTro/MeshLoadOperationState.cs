/*
 * Mesh load operation states: Unknown, Running, Cancelled and Done.
 */
namespace IxneTro
{

	public enum MeshLoadOperationState
	{

		Unknown,
		Running,
		Cancelled,
		Done
        
	}

}
