/*
 * Inspector attribute carrying a single public Layer value.
 */
using UnityEngine;

namespace TalveLio
{
    /// <summary>An inspector attribute for layers.</summary>
	public class LayerAttribute : PropertyAttribute
	{
		public int Layer;
	}
}
