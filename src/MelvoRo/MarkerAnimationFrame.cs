/*
 * Serialized marker pose for one frame: an active flag, position, rotation, scale and skew. A
 * default frame is inactive and has zero scale.
 */
using System;
using UnityEngine;

namespace MelvoRo
{
	[Serializable]
	public struct MarkerAnimationFrame
	{
		[SerializeField]
		public bool Active;
		[SerializeField]
		public Vector2 Position;
		[SerializeField]
		public float Rotation;
		[SerializeField]
		public Vector2 Scale;
		[SerializeField]
		public Vector2 Skew;
	}
}
