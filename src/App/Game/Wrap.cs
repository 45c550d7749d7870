/*
 * Keeps two positions for an object in a wrapping world. Position is where game logic puts it, and
 * DisplayPosition is where the transform draws it. Setting Position moves the display by the same
 * amount. The object is added to the GameController's WrapController while enabled.
 */
using UnityEngine;
using System;

namespace App.Game
{
	public class Wrap : MonoBehaviour
	{
#region Member Variables

		[NonSerialized] private Vector3 m_DisplayPosition;
		[NonSerialized] private GameController m_GameController;
		[NonSerialized] private Vector3 m_Position;
		[NonSerialized] private Transform m_Transform;

#endregion
		
#region Editor Variables
		
		[SerializeField] private bool m_UseZ;
		
#endregion
		
#region Properties

		public Vector3 DisplayPosition
		{
			get 
			{
				return m_DisplayPosition;
			} 
			set
			{
				// The transform is written only when the value actually changes.
				if (m_DisplayPosition != value)
				{
					m_DisplayPosition = value;
					m_Transform.position = m_DisplayPosition;
				}
			}
		}
		
		public GameController GameController
		{
			get
			{
				if (m_GameController == null)
				{
					m_GameController = GetComponentInParent<GameController>();
				}
				return m_GameController;
			}
		}
		
		public Vector3 Position
		{
			get 
			{ 
				return m_Position;
			}
			set
			{
				if (m_Position != value)
				{
					// Keeps the offset between the display and logical positions. Example: with
					// Position (10,0,0) and DisplayPosition (-20,0,0), setting Position to
					// (11,0,0) makes DisplayPosition (-19,0,0).
					m_DisplayPosition = value + (m_DisplayPosition - m_Position);
					m_Position = value;
					m_Transform.position = m_DisplayPosition;
				}
			}
		}

		public bool UseZ { get { return m_UseZ; } }

#endregion
		
#region Monobehaviours

		public void OnEnable()
		{
			if (this.GameController && this.GameController.WrapController)
            {
                this.GameController.WrapController.Add(this);
            }
		}
		
		public void OnDisable()
		{
			if (this.GameController && this.GameController.WrapController)
            {
                this.GameController.WrapController.Remove(this);
            }
		}
		
		public void Awake()
		{
			// Both setters write through m_Transform. Both positions start at the transform's
			// position, so the offset stays zero until DisplayPosition is set on its own.
			m_Transform = GetComponent<Transform>();
			m_DisplayPosition = m_Transform.position;
			m_Position = m_Transform.position;
		}

#endregion
	}
}
