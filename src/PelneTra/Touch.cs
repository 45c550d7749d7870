/*
 * One finger from down to up: its phase, its screen position in pixels, and how far it has moved
 * from where it began. The same instance is passed for every phase of that finger.
 */
using UnityEngine;

namespace PelneTra
{

	public class Touch : ITouch
	{

		#region Fields

		protected Vector2 m_StartPosition;

		#endregion

		#region Constructors

		internal Touch(Vector2 position)
		{
			m_StartPosition = position;
			Position = position;
			Phase = TouchPhase.Began;
		}

		#endregion

		#region Properties

		public TouchPhase Phase { get; internal set; }
		public Vector2 Position { get; internal set; }

		public float DistanceMovedInPixels
		{
			get { return (Position - m_StartPosition).magnitude; }
		}

		#endregion

	}

}
