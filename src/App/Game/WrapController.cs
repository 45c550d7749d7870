/*
 * Keeps the camera, the player and every registered Wrap item inside a looping world that is
 * Game.WidthInMeters wide and Game.HeightInMeters tall. Awake caches the camera and player from
 * the parent GameController, and Add and Remove fill the item and observer lists. The Start
 * coroutine then runs forever. When the camera has left the bounds and the player may be wrapped,
 * it shifts items, wraps the camera and player, refreshes every display position, tells the
 * observers and restarts child particle systems. Otherwise it refreshes one item's display
 * position per step and yields every so often.
 */
using System.Collections;
using System.Collections.Generic;
using App.Game.Cameras;
using App.Game.Players;
using UnityEngine;

namespace App.Game
{
	/// <summary>
	/// Called once per wrap with the same dx and dy that the camera and player get, each -1, 0 or
	/// 1.
	/// </summary>
	public interface IHardWrapObserver
	{
		void OnHardWrap(int dx, int dy);
	}
	
	public class WrapController : MonoBehaviour
	{
		
		// Cached
		private CameraController	m_CameraController;
		private Transform			m_CameraTransform;
		private List<Wrap>			m_Items;
		private List<IHardWrapObserver>			m_Observers;
		private PlayerController	m_PlayerController;

		/// <summary>
		/// Requires a GameController on this object or a parent, because both controllers are read
		/// from it.
		/// </summary>
		public void Awake()
		{
			
			// Cache
			m_CameraController	= GetComponentInParent<GameController>().CameraController;
			m_CameraTransform	= m_CameraController.GetComponent<Transform>();
			m_Items				= m_Items ?? new List<Wrap>();
			m_PlayerController	= GetComponentInParent<GameController>().PlayerController;
			m_Observers			= m_Observers ?? new List<IHardWrapObserver>();
			
		}
		
		public IEnumerator Start()
		{
			
			// If no item has been added by the end of this first second, the coroutine ends for
			// good and nothing wraps later, even after more Adds.
			yield return new WaitForSeconds(1.0f);

			if (m_Items.Count == 0)
			{
				yield break;
			}
					
			while (true)
			{
				
				// The index is advanced by hand at the bottom so that a wrap can reset it. After a
				// wrap it goes to 0 and then 1, and item 0 was already refreshed inside the wrap
				// branch.
				for (int i = 0; i < m_Items.Count;)
				{
					
					// Wrap our camera and player if the conditions are met
					bool isAllowedToWrapCameraAndPlayer = m_PlayerController.State == PlayerState.Idle || m_PlayerController.State == PlayerState.Move || m_PlayerController.IsInSubway;
					bool didWrapCameraAndPlayer = false;
					
					// While the player is Snapping, Trapped or in another state outside Idle and
					// Move, the camera is left out of bounds unless IsInSubway is set.
					if (isAllowedToWrapCameraAndPlayer)
					{
						
						// Calculate wrap deltas
						
						int dx = 0;
						
						// The bounds are strict, so an x equal to WidthInMeters does not wrap.
						// With a width of 20, x of 20.5 gives dx -1 and x of -0.5 gives dx 1. The
						// axes are tested separately, so leaving through a corner sets both.
						if (m_CameraTransform.position.x > Game.WidthInMeters)
						{
							dx = -1;
						}
						else if (m_CameraTransform.position.x < 0.0f)
						{
							dx = 1;
						}
						
						int dy = 0;
						
						if (m_CameraTransform.position.y > Game.HeightInMeters)
						{
							dy = -1;
						}
						else if (m_CameraTransform.position.y < 0.0f)
						{
							dy = 1;
						}
						
						// Did camera move deltas?
						
						if ((dx != 0) || (dy != 0))
						{
							
							Vector3		cameraPosition				= m_CameraTransform.position;
							// Both positions are read before the camera moves, because the item
							// shift below needs the old and the new position together.
							Vector3		cameraPositionWrapped		= m_CameraController.CalculateWrappedPosition(dx, dy);
							
							// Shift our items using what the display position WOULD be with the wrapped camera position - I thought we could get away with shifting via the delta * widthInMeters, but apparently not, so we'll CalculateWrappedPosition for the items too
							
							foreach (Wrap item in m_Items)
							{
								if (item.UseZ)
								{
									// Keeps each UseZ item's offset from the camera: if the camera
									// goes from 20.5 to 0.5, an item at 21 moves to 1. Other items
									// keep their Position and only get a new DisplayPosition.
									item.Position = item.Position - cameraPosition + cameraPositionWrapped;
								}
							}
							
							// Update camera
							m_CameraController.Wrap(dx, dy);
							
							// Update player
							m_PlayerController.Wrap(dx, dy);
							
							// Update item display positions without lerping the wrap - this is the only way it looks proper
							
							foreach (Wrap item in m_Items)
							{
								// This must come after the camera wrap, because WrapImmediate
								// measures against the camera's current position.
								WrapImmediate(item);
							}
							
							// Update our observers via a hard wrap
							
							foreach (IHardWrapObserver observer in m_Observers)
							{
								// Add does not reject null, so null entries are skipped here.
								if (observer != null)
								{
									observer.OnHardWrap(dx, dy);
								}
							}
							
							// Forcibly restart ALL particle systems in our children
							
							foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
							{
								// GetComponentsInChildren without arguments returns only active
								// particle systems.
								Game.WrapParticleSystem(ps, dx, dy);
							}
							
							// Obviously we've wrapped, so flag it
							
							didWrapCameraAndPlayer = true;
							
						}
							
					}
					
					// Did we wrap the camera and player?
					
					if (didWrapCameraAndPlayer)
					{
						
						// Flag
						
						didWrapCameraAndPlayer = false;
						
						// Reset to beginning of loop
						
						i = 0;
						yield return null;
						
					}	
					else
					{
						
						// Immediately apply the wrap - we're doing it here at framerate because we don't want the delay - it puffs up our array and makes them kind of spread out and treme"nd"ous
						
						WrapImmediate(m_Items[i]);
					
						// Sleep occasionally so we don't waterfall
						
						if ((m_Items.Count < 10) || i % (m_Items.Count / 10) == 0)
						{
							// With fewer than 10 items it yields after every item. With 35 items
							// the step is 35 / 10 = 3, so it yields at i = 0, 3, 6 and so on. The
							// count check also keeps the divisor at 1 or more.
							yield return null;
						}
						
					}
					
					i++;
					
				}
				
				if (m_Items.Count == 0)
				{
					yield return null;
				}
				
			}
			
		}
		
		/// <summary>
		/// An item already in the list is ignored, so each pass refreshes it once.
		/// </summary>
		public void Add(Wrap item)
		{
			if (m_Items == null)
			{
				m_Items = new List<Wrap>();
			}
			
			if (!m_Items.Contains(item))
			{
				m_Items.Add(item);
			}
		}
		
		public void Add(IHardWrapObserver observer)
		{
			if (m_Observers == null)
			{
				m_Observers = new List<IHardWrapObserver>();
			}
			
			if (!m_Observers.Contains(observer))
			{
				m_Observers.Add(observer);
			}
		}
		
		/// <summary>
		/// The scan rechecks Count at every step, so a removal between yields only shortens the
		/// current pass.
		/// </summary>
		public void Remove(Wrap item)
		{
			if (m_Items == null)
			{
				m_Items = new List<Wrap>();
			}
			
			if (m_Items.Contains(item))
			{
				m_Items.Remove(item);
			}
		}
		
		public void Remove(IHardWrapObserver observer)
		{
			if (m_Observers == null)
			{
				m_Observers = new List<IHardWrapObserver>();
			}
			
			if (m_Observers.Contains(observer))
			{
				m_Observers.Remove(observer);
			}
		}
		
		// Wraps an item immediately
		
		public void WrapImmediate(Wrap item)
		{
			
			// Subtract the camera position from the item's position
			
			Vector2	delta;
			
			// Only x is wrapped for items. Every y term is zero, so DisplayPosition.y always
			// equals Position.y.
			delta.x = m_CameraTransform.position.x - item.Position.x;
			delta.y = 0.0f;
			
			// Figure out the width and height of this item - this works great if we are using a nice giant camera
			
			Vector2	widthHeightInMeters;
			
			widthHeightInMeters.x = item.UseZ ? Game.WidthInMetersAtZ(item.Position.z) : Game.WidthInMeters;
			widthHeightInMeters.y = 0.0f;
			
			// Divide that change by the respective width/height in meters, and you get a -1, 0, or 1 value
			
			Vector2	wrapCount;
			
			// With the camera at x 2, an item at 19 and a width of 20, delta is -17 and -17 / 20
			// rounds to -1, so the item is drawn at -1. Mathf.Round takes halves to the even
			// integer, so a ratio of -0.5 gives 0.
			wrapCount.x = Mathf.Round(delta.x / widthHeightInMeters.x);
			wrapCount.y = 0.0f;
					
			// Multiple the widthHeightInMeters by this value and then add it to the respective axes
			
			Vector3	displayPosition;
			
			displayPosition = item.Position;
			
			displayPosition.x += wrapCount.x * widthHeightInMeters.x;
			displayPosition.y += wrapCount.y * widthHeightInMeters.y;
			
			// Assign the new display position
			
			item.DisplayPosition = displayPosition;
			
		}
		
	}

}
