/*
 * Horizontal or vertical gradient direction; Horizontal is the default value.
 */
using UnityEngine;

namespace TalsaVio
{
	public enum GradientOrientation
	{
		Horizontal,
		Vertical
	}
	
}
