/*
 * Gives game components access to the GameController found in their parents, cached on first
 * access, plus its camera and player controllers; it also converts screen points to world points.
 */
using System;
using UnityEngine;
using App.Game.Cameras;
using App.Game.Players;

namespace App.Game
{
	public class AbstractController : MonoBehaviour
	{
		[NonSerialized] protected GameController m_GameController;
		
		public CameraController CameraController
		{
			get
			{
				return GameController ? GameController.CameraController : null;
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
		
		public PlayerController PlayerController
		{
			get
			{
				return GameController ? GameController.PlayerController : null;
			}
		}
		
		public Vector3 ScreenToWorldPosition(Vector2 screenPosition)
		{
			Vector3 result = screenPosition;
			// Depth is this object's z minus the camera's z; e.g. object at 0 and camera at -10
			// gives 10, landing on this object's plane.
			result.z =
				GetComponent<Transform>().position.z -
				CameraController.GetComponent<Transform>().position.z;
			return CameraController.Camera.ScreenToWorldPoint(result);
		}
	}
}
