/*
 * Drives the subway along a wrapping track as a state machine. Assigning State runs UpdateState,
 * which stops the coroutines started by name and starts the ones for the new state. The cycle is:
 * Starting accelerates, Moving looks for a stop ahead, and SlowingForStop brakes by distance.
 * Stopped follows when the Brake animation ends, and two seconds later StartingFromStop plays the
 * Start animation, whose end calls StartMoving. Update moves the Wrap position by Speed each frame
 * and spins the wheels; StopMoving zeroes Speed and sets Idle.
 */
using App.Game.Actions.Traps;
using App.Game.Actions.Sensors;
using App.Game.Cameras;
using JalteTra;
using UnityEngine;
using System.Collections;

namespace App.Game.Subway 
{
	public class Subway : MonoBehaviour 
	{
#region Member Variables

		/// <summary>
		/// Units per second along x, since Move scales Speed by Time.deltaTime.
		/// </summary>
		[System.NonSerialized] protected const float MaxSpeed = 5f;
		[System.NonSerialized] protected Transform m_Transform;
		[System.NonSerialized] protected SubwayState m_State;
		[System.NonSerialized] protected int? m_SubwayStopMask;
		[System.NonSerialized] protected SubwayStationController m_SubwayStationController;
		[System.NonSerialized] protected AudioSource m_AudioSource;
		[System.NonSerialized] protected Wrap m_Wrap;
		[System.NonSerialized] protected SceneCamera m_SceneCamera;
		[System.NonSerialized] protected SubwayWheel[] m_SubwayWheels;
		[System.NonSerialized] protected JalteTra.AudioSet m_AudioSet;
		[System.NonSerialized] protected SubwayTrapController m_SubwayTrapController;
		[System.NonSerialized] protected SubwayAnimation m_StartAnimation;
		[System.NonSerialized] protected SubwayAnimation m_BrakeAnimation;
		[System.NonSerialized] protected SubwayAnimation m_DrivingAnimation;
		[System.NonSerialized] protected CreatureSensorController[] m_Creatures;

		/// <summary>
		/// Idle is set in Awake and by StopMoving; Stopped is entered only through DoneBraking.
		/// </summary>
		public enum SubwayState
		{
			StartingFromStop,
			Starting,
			Moving,
			SlowingForStop,
			Stopped,
			Idle
		}
		
#endregion
		
#region Monobehaviours

		protected void Awake()
		{
			// Speed and State start at rest; the State assignment already runs UpdateState, which
			// starts nothing for Idle.
			Speed = 0f;
			State = SubwayState.Idle;
		}
		
		protected void Update()
		{
			Move();
		}

#endregion

#region Properties

		public Transform Transform
		{
			get
			{
				m_Transform = m_Transform ?? GetComponent<Transform>();
				return m_Transform;
			}
		}

		public SubwayState State
		{
			get
			{
				return m_State;
			}
			set
			{
				// Every assignment, even of the same value, reruns UpdateState and restarts that
				// state's coroutines.
				m_State = value;
				UpdateState();
			}
		}
		
		public AudioSet AudioSet 
		{
			get
			{
				m_AudioSet = m_AudioSet ?? GetComponentInChildren<AudioSet>();
				return m_AudioSet;
			}
		} 
		
		protected int? SubwayStopMask
		{
			get
			{
				// Turns the layer index into a single bit, so layer 8 would give 256; the ?? is
				// applied after the shift.
				m_SubwayStopMask = m_SubwayStopMask ?? 1 << LayerMask.NameToLayer("SubwayStop");
				return m_SubwayStopMask;
			}
		}
		
		protected float Speed { get; set; }
		
		protected SubwayStop CurrentStop { get; set; }
		
		protected SubwayStationController SubwayStationController
		{
			get
			{
				m_SubwayStationController = m_SubwayStationController ?? Transform.root.GetComponentInChildren<SubwayStationController>();
				return m_SubwayStationController;
			}
		}

		protected AudioSource AudioSource
		{
			get
			{
				m_AudioSource = m_AudioSource ?? GetComponent<AudioSource>();
				return m_AudioSource;
			}
		}
		
		protected Wrap Wrap
		{
			get
			{
				m_Wrap = m_Wrap ?? GetComponent<Wrap>();
				return m_Wrap;
			}
		} 
		
		protected SceneCamera SceneCamera
		{
			get
			{
				m_SceneCamera = m_SceneCamera ?? Transform.root.GetComponentInChildren<SceneCamera>();
				return m_SceneCamera;
			}
		}
		
		protected RaycastHit2D ClosestHitAhead { get; set; }
		
		protected SubwayWheel[] SubwayWheels
		{
			get
			{
				m_SubwayWheels = m_SubwayWheels ?? GetComponentsInChildren<SubwayWheel>();
				return m_SubwayWheels;
			}
		}

		protected SubwayTrapController SubwayTrapController
		{
			get
			{
				m_SubwayTrapController = m_SubwayTrapController ?? GetComponentInChildren<SubwayTrapController>();
				return m_SubwayTrapController;
			}
		}

		protected SubwayAnimation StartAnimation
		{
			get
			{
				// Found by path under this object; the child names Start and Brake must match the
				// names SubwayAnimation checks when its animation stops.
				m_StartAnimation = m_StartAnimation ?? Transform.Find("Animations/Start").GetComponent<SubwayAnimation>();
				return m_StartAnimation;
			}
		}

		protected SubwayAnimation BrakeAnimation
		{
			get
			{
				m_BrakeAnimation = m_BrakeAnimation ?? Transform.Find("Animations/Brake").GetComponent<SubwayAnimation>();
				return m_BrakeAnimation;
			}
		}

		protected SubwayAnimation DrivingAnimation
		{
			get
			{
				m_DrivingAnimation = m_DrivingAnimation ?? Transform.Find("Animations/Driving").GetComponent<SubwayAnimation>();
				return m_DrivingAnimation;
			}
		}

		protected CreatureSensorController[] Creatures
		{
			get
			{
				m_Creatures = m_Creatures ?? Transform.Find("Creatures").GetComponentsInChildren<CreatureSensorController>();
				return m_Creatures;
			}
		}

#endregion
		
#region Public Methods

		public void StartMoving()
		{
			this.State = SubwayState.Starting;
		}
		
		/// <summary>
		/// SubwayCondition calls this to hold the subway at a station. Idle stops WaitingForStop,
		/// so no restart happens until the start animation is played again.
		/// </summary>
		public void StopMoving()
		{
			Speed = 0f;
			State = SubwayState.Idle;
			StartCoroutine(ResetSubwayAnimations());
		}

		public void EnableStartAnimation() 
		{
			PlaySubwayAnimation(StartAnimation);
		}

		public void DoneBraking()
		{
			// Called by the Brake SubwayAnimation when its animation stops.
			State = SubwayState.Stopped;
		}
		
#endregion
		
#region Protected Methods

		protected void UpdateState() 
		{
			// Stopping by string affects only coroutines started by name, which is why they are
			// started with strings here. CreatureWaveLoop is not stopped here; it is stopped only
			// on entering SlowingForStop.
			StopCoroutine("StartingFromStop");
			StopCoroutine("WatchForCollisions");
			StopCoroutine("SlowingForStop");
			StopCoroutine("WaitingForStop");
		
		
			if (State == SubwayState.StartingFromStop)
			{
				// This state only plays the Start animation; movement resumes when that animation
				// ends and SubwayAnimation calls StartMoving.
				PlaySubwayAnimation(StartAnimation);
				StartCoroutine("CreatureWaveLoop");
				AudioSet.Play("Ding");
			}

			if (State == SubwayState.Starting)
			{
				AudioSet.FadeIn("Run", 0.3f);
				StartCoroutine("StartingFromStop");
				PlaySubwayAnimation(DrivingAnimation);
				StartCoroutine("CreatureWaveLoop");
				SetCreaturesToIdle();
			}
			
			if (State == SubwayState.Moving)
			{
				StartCoroutine("WatchForCollisions");
			}
			
			if (State == SubwayState.SlowingForStop)
			{
				StopCoroutine("CreatureWaveLoop");
				AudioSet.FadeOut("Run", 1f);
				AudioSet.Play("Brake");
				PlaySubwayAnimation(BrakeAnimation);
				PlayCreaturesBrakeAnimations();
				StartCoroutine("SlowingForStop");
			}
			
			if (State == SubwayState.Stopped)
			{
				StartCoroutine("WaitingForStop");
			}
		}

		protected void Move()
		{
			if (State != SubwayState.Idle || State != SubwayState.Stopped)
			{
				Vector3 position = Wrap.Position;
				// Moves along +x by Speed per second; at MaxSpeed 5 and 60 frames per second that
				// is about 0.083 per frame.
				Vector3 newPosition = position + Vector3.right * Speed * Time.deltaTime;
				Wrap.Position = newPosition;
				RotateWheels();
			}
		}
		
		protected void RotateWheels()
		{
			foreach (SubwayWheel wheel in SubwayWheels)
			{
				wheel.RotateWheel(Speed);
			}
		}
		
		/// <summary>
		/// Adds 0.1 per frame, not per second, so reaching MaxSpeed from 0 takes about 50 frames
		/// whatever the frame rate. Speed is then pinned to MaxSpeed, and Moving starts
		/// WatchForCollisions.
		/// </summary>
		protected IEnumerator StartingFromStop()
		{
			float accelerationSpeed = 0.1f;
			while (Speed < MaxSpeed)
			{
				Speed += accelerationSpeed;
				yield return null;
			}
			Speed = MaxSpeed;
			State = SubwayState.Moving;
		}
		
		protected IEnumerator WatchForCollisions()
		{
			// Each frame looks for the closest stop collider ahead. A hit at distance 0, where the
			// cast starts inside the collider, is ignored, and the collider must also be tagged
			// SubwayStop. Switching to SlowingForStop ends this loop through UpdateState.
			while (true)
			{
				ClosestHitAhead = FindClosestColliderAhead();
				if (ClosestHitAhead.collider != null)
				{
					if (ClosestHitAhead.distance != 0)
					{
						if (ClosestHitAhead.collider.tag == "SubwayStop")
						{
							State = SubwayState.SlowingForStop;
						}
					}
				}
				yield return null;
			}
		}
		
		protected IEnumerator SlowingForStop()
		{
			// Lowers speed in proportion to the distance covered since braking began, with lerp =
			// 1 - current / start. Example: at speed 5 with the stop 2 ahead, the speed is 2.5
			// when the stop is 1 ahead, and below 0.1 it snaps to 0. The Brake animation ending,
			// not this loop, moves the state on to Stopped.
			float start = Speed;
			float target = 0f;
			float epsilon = 0.1f;
			float startDistance = FindClosestColliderAhead().distance;
			
			while (Speed > epsilon)
			{
				float currentDistance = FindClosestColliderAhead().distance;
				float lerp = 1 - (currentDistance / startDistance);
				float lerpedSpeed = Mathf.Lerp(start, target, lerp);
				Speed = lerpedSpeed;
				yield return null;
			}
			
			Speed = target;
			yield return null;
		}

		protected IEnumerator WaitingForStop()
		{
			// Switches the station's active stop as soon as the subway stops, then waits 2 seconds
			// before StartingFromStop; setting any other state during the wait stops this
			// coroutine.
			SubwayStationController subwayStationController = Transform.root.GetComponentInChildren<SubwayStationController>();
			subwayStationController.UpdateCurrentStop();
			
			yield return new WaitForSeconds(2f);
			
			State = SubwayState.StartingFromStop;
		}
		
		protected RaycastHit2D FindClosestColliderAhead()
		{
			float displacement = 2f;

			// Offsets by one wrap width toward the camera: to the left if the subway is drawn
			// right of the camera, otherwise to the right, so the second cast covers the subway's
			// position on the other side of the wrap.
			float wrapOffsetX = (this.Wrap.DisplayPosition.x > SceneCamera.Transform.position.x ? -Game.WidthInMeters : Game.WidthInMeters);
			
			Vector3 position = this.Wrap.DisplayPosition;
			Vector3 lhsEnd = new Vector3(position.x + displacement, position.y, position.z);

			Vector3 rhsStart = new Vector3(position.x+wrapOffsetX, position.y, position.z);
			Vector3 rhsEnd = new Vector3(rhsStart.x+displacement, rhsStart.y, rhsStart.z);

			// Both casts run 2 units to the right and hit only colliders on the SubwayStop layer.
			RaycastHit2D[] lhsCollisions = Physics2D.LinecastAll(position, lhsEnd, SubwayStopMask.Value);
			RaycastHit2D[] rhsCollisions = Physics2D.LinecastAll(rhsStart, rhsEnd, SubwayStopMask.Value);
			Debug.DrawLine (position, lhsEnd, Color.red);
			Debug.DrawLine (rhsStart, rhsEnd, Color.green);

			// With no hits the result keeps a null collider and an infinite distance.
			RaycastHit2D closestHit = new RaycastHit2D();
			closestHit.distance = Mathf.Infinity;
										
			foreach (RaycastHit2D hit in lhsCollisions)
			{
				if (hit.distance < closestHit.distance)
				{
					closestHit = hit;
				}
			}

			foreach (RaycastHit2D hit in rhsCollisions)
			{
				if (hit.distance < closestHit.distance)
				{
					closestHit = hit;
				}
			}
			return closestHit;
		}
		
		protected void PlaySubwayAnimation(SubwayAnimation animation)
		{
			// Only one of the three animation meshes is visible at a time: all are hidden, then
			// the given one is shown and played.
			StartAnimation.MeshRenderer.enabled = false;
			BrakeAnimation.MeshRenderer.enabled = false;
			DrivingAnimation.MeshRenderer.enabled = false;
			
			animation.MeshRenderer.enabled = true;
			animation.MeshAnimator.Play();
		}
		
		protected IEnumerator ResetSubwayAnimations()
		{
			// One frame later, leaves only the Driving mesh visible, without playing it.
			yield return null;
			StartAnimation.MeshRenderer.enabled = false;
			BrakeAnimation.MeshRenderer.enabled = false;
			DrivingAnimation.MeshRenderer.enabled = true;
		}
		
		protected void PlayCreaturesBrakeAnimations()
		{
			foreach (CreatureSensorController creature in Creatures)
			{	
				creature.TriggerBrake();
			}	
		}

		/// <summary>
		/// Every 1 to 3 seconds makes one random creature wave, until stopped by name on
		/// SlowingForStop. The int overload of Random.Range excludes its upper bound, so the index
		/// stays inside Creatures.
		/// </summary>
		protected IEnumerator CreatureWaveLoop()
		{
			while (true) {
				float randomWaitTime = Random.Range(1f,3f);
				yield return new WaitForSeconds(randomWaitTime);
				
				int randomIndex = Random.Range(0, Creatures.Length);
				Creatures[randomIndex].TriggerWave();
			}
		}

		protected void SetCreaturesToIdle()
		{
			// Calls ChangeToIdle2 on every creature under Creatures as the subway enters Starting.
			foreach (CreatureSensorController creature in Creatures)
			{	
				creature.ChangeToIdle2();
			}	
		}
		
#endregion
	}
}
