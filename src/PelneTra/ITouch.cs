/*
 * Minimal touch view with a read-only phase and a read-only 2D position.
 */
using UnityEngine;

namespace PelneTra
{

	public interface ITouch
	{

		TouchPhase Phase { get; }
		Vector2 Position { get; }

	}

}
