/*
 * Sort order for mesh load operations; Descending is the default value.
 */
namespace IxneTro
{

	public enum MeshLoadOperationSortOrder
	{

		Descending,
		Ascending
        
	}

}
