/*
 * Exposes a local position offset and a local scale factor, both read-only.
 */
using UnityEngine;

namespace TalsaVio
{
    public interface ITransformEffect
	{

        Vector3 LocalPositionOffset { get; }
		Vector3 LocalScaleFactor { get; }

	}

}
