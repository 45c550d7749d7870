/*
 * Drives the player character, which moves across the screen toward touch points and is positioned
 * and animated by hand each frame. Touch callbacks and the public Move, Snap, Trap, Release and
 * Wrap calls only set a state and a target position. Update then runs a fixed sequence: direction,
 * position, rotation, scale, touch offset, animator, hover, transform, particles and audio. Each
 * step reads values written by the steps before it. A set of mesh animators is switched so that
 * only one is visible at a time, and they cover idle, turning, idle timeouts and a carrot copter
 * mode. In carrot copter mode the player hovers, plays a looping sound and flies to an exit point
 * before landing in a blocking object.
 */
namespace App.Game.Players
{
	using App.Game.Actions.Concrete.CarrotCopter;
	using App.Game.Cameras;
	using JalteTra;
    using IxneTro;
    using PelneTra;
    using System.Collections;
    using System.Collections.Generic;
	using System.Linq;
    using UnityEngine;

    public class PlayerController : MonoBehaviour, IMeshAnimatorDelegate, ISingleTouchObserver
    {
        /// <summary>
        /// Every MeshAnimator under the "Animations" child. SetAnimatorCurrent stops, rewinds and
        /// hides all of them before it shows the chosen one.
        /// </summary>
        private MeshAnimator[] m_Animators;

        // ----------------------------------------
        // Animators
        // ----------------------
        private MeshAnimator m_AnimatorCurrent;
        private MeshAnimator m_AnimatorIdle;
        private MeshAnimator m_AnimatorIdleToTurn;
        private MeshAnimator m_AnimatorTurn;
        private MeshAnimator m_AnimatorTurnToIdle;
        private MeshAnimator m_AnimatorTimeout0;
        private MeshAnimator m_AnimatorTimeout1;

        // ----------------------------------------
        // Carrot Copter Animators
        // ----------------------
        private MeshAnimator m_AnimatorCarrotCopterExitLeft;
        private MeshAnimator m_AnimatorCarrotCopterExitRight;
        private MeshAnimator m_AnimatorCarrotCopterIdle;
        private MeshAnimator m_AnimatorCarrotCopterTimeout0;
        private MeshAnimator m_AnimatorCarrotCopterTimeout1;

        private PlayerBlocking m_Blocking;
        private Camera m_Camera;
        private CameraController m_CameraController;
        private Transform m_CameraTransform;

        public delegate void CompletionHandler();
        private CompletionHandler m_CompletionHandler;

        /// <summary>
        /// Signed facing value that blends between the integer PlayerDirection values. A positive
        /// value mirrors the intro and outro animators. GetTurnFrame maps the range -1 to 1 onto
        /// the turn angles.
        /// </summary>
        private float m_DirectionCurrent;

        // Use these temporary variables to set the Direction of the
        // Player on the next Idle --> Turn transition
        //
        private PlayerDirection m_DirectionIdleToTurn;
        /// <summary>
        /// Direction the player should face. SetPositionTarget sets it from horizontal movement,
        /// and snapping sets it from the blocking object's entry direction.
        /// </summary>
        private PlayerDirection m_DirectionTarget;

        // Use these temporary variables to set the Direction of the
        // Player on the next Turn --> Idle transition
        private PlayerDirection m_DirectionTurnToIdle;

        private bool m_IsDragging;
        private float m_DragRadius;
        /// <summary>
        /// Equals 2 on slow devices and 1 otherwise. It scales the per-frame lerp and step rates so
        /// the motion covers about the same ground at a lower frame rate.
        /// </summary>
        private float m_FrameRateFactor;

        private GameController m_GameController;

        /// <summary>
        /// Vertical bob offset. It is added only to the rendered transform position, so
        /// m_PositionCurrent and all target checks ignore it.
        /// </summary>
        private Vector3 m_Hover;
        private float m_HoverAmplitude;
        private float m_HoverAmplitudeMax;
        private float m_HoverRadians;
        private float m_HoverSpeed;

        // Set to false briefly when exiting a blocking object
        // This lets us make a smoother transition when releasing
        // the player in Update.
        private bool m_IsAllowedToSnap;

        private Vector3 m_PositionCurrent;
        private Vector3 m_PositionDefault;
        private Vector3 m_PositionTarget;
        private float m_PositionThreshold;
        private Vector3 m_PositionVelocity;

        private float m_RotationCurrent;
        private float m_RotationDegreesDown;
        private float m_RotationDegreesUp;
        private float m_RotationThreshold;

        private float m_CarrotCopterRotationDegreesDown;
        private float m_CarrotCopterRotationDegreesUp;

        private float m_RotationTarget;
        private float m_RotationVelocity;
        private float m_ScaleTarget;
        private float m_ScaleCurrent;
        private float m_SpeedMax;
        private PlayerState m_State;

        /// <summary>
        /// Idle timeout animators to rotate through. CheckAnimatorCurrent and IsTimeoutAnimator
        /// also use the list to decide whether the current animator is a timeout animation.
        /// </summary>
        private List<MeshAnimator> m_TimeoutAnimators;
		private List<MeshAnimator> m_TimeoutAnimatorsCarrotCopter;
        /// <summary>
        /// Seconds spent in the idle animator. A timeout animation starts once this passes
        /// m_TimeoutThreshold, which is drawn again between 3 and 5 seconds on every ResetTimeout.
        /// </summary>
        private float m_TimeoutElapsed;
        private float m_TimeoutThreshold;
        private float m_TimeoutThresholdMin;
        private float m_TimeoutThresholdMax;
        /// <summary>
        /// Holds the timeout animators still to be played in the current round. GetTimeoutAnimator
        /// refills it.
        /// </summary>
        private Queue<MeshAnimator> m_TimeoutQueue;
		private Queue<MeshAnimator> m_TimeoutQueueCarrotCopter;

        /// <summary>
        /// The single touch this player currently follows. Null means no finger is held, and a
        /// second touch is refused while it is set.
        /// </summary>
        private Touch m_Touch;
        private Vector3 m_TouchMovedPosition;
        private float m_TouchMovedRadius;
        /// <summary>
        /// Gap between the finger and the player's position at the start of a drag. It keeps the
        /// grab point under the finger, and UpdateTouch shrinks it toward zero while the player
        /// moves.
        /// </summary>
        private Vector3 m_TouchOffset;
        private Transform m_Transform;

        /// <summary>
        /// Time counter for stepping through the frames of the current turn angle. GetTurnFrame
        /// advances and wraps it.
        /// </summary>
        private float m_TurnAccumulatedTime;
        private int m_TurnFrame;

        // For the CarrotCopter
        //
        private PlayerDirection m_CarrotCopterExitDirection;
        /// <summary>
        /// Point the copter flies to before its exit animation plays. When not in copter mode it
        /// equals the snap target.
        /// </summary>
        private Vector3 m_CarrotCopterExitPosition;
        private ParticleSystem m_CarrotCopterParticles;
        private float m_CarrotCopterHoverSpeed;
        private CarrotCopterDone m_CarrotCopterDone;

        public float DirectionCurrent
        {
            get { return this.m_DirectionCurrent; }
        }

        public GameController GameController
        {
            get
            {
                // Found once on first use by searching the parents, then cached.
                if (m_GameController == null)
                {
                    m_GameController = GetComponentInParent<GameController>();
                }
                return m_GameController;
            }
        }

        /// <summary>
        /// Snapping is allowed only after the short delay that Release starts, only while idle or
        /// moving, and only when no finger is held on the player.
        /// </summary>
        public bool IsAllowedToSnap
        {
            get
            {
                return m_IsAllowedToSnap
                    && (m_State == PlayerState.Idle || m_State == PlayerState.Move)
                    && m_Touch == null;
            }
        }

        public bool IsDragging
        {
            get { return m_IsDragging; }
        }

        public bool IsInSubway { get; set; }

        public Vector3 PositionTarget
        {
            get { return this.m_PositionTarget; }
        }

        public PlayerState State
        {
            get { return this.m_State; }
        }

        public Vector3 PositionVelocity
        {
            get { return this.m_PositionVelocity; }
        }

        public Transform Transform
        {
            get
            {
                // Looked up on first use because other objects may read this property before Awake
                // has run.
                this.m_Transform = this.m_Transform ?? GetComponent<Transform>();
                return this.m_Transform;
            }
        }

        public bool IsCarrotCopter
        {
            // Copter mode lasts exactly as long as a CarrotCopterController is assigned. The exit
            // sequence in UpdatePosition clears it.
            get { return (CarrotCopterController != null); }
        }

        public CarrotCopterController CarrotCopterController { get; set; }

		private AudioSet m_AudioSet;
		public AudioSet AudioSet {
			get {
				m_AudioSet = m_AudioSet ?? GetComponentInChildren<AudioSet>();
				return m_AudioSet;
			}
		}

		/// <summary>
		/// Caches every child the controller needs. Each child named by a Find path must exist,
		/// because Find returns null and the GetComponent call after it would then throw. The
		/// timeout window and the motion tuning values are also set here.
		/// </summary>
		private void Awake()
        {
			m_Transform = GetComponent<Transform>();

			// Expects a CameraController somewhere under the scene root of this object.
			// ScreenToWorldPoint depends on its camera and transform.
			m_CameraController = m_Transform.root.GetComponentInChildren<CameraController> ();
			m_Camera = m_CameraController.Camera;
			m_CameraTransform = m_CameraController.GetComponent<Transform>();

			m_Animators = m_Transform.Find("Animations").GetComponentsInChildren<MeshAnimator>();

			m_AnimatorIdle = m_Transform.Find("Animations/Idle").GetComponent<MeshAnimator>();
			m_AnimatorIdleToTurn = m_Transform.Find("Animations/IdleToTurn").GetComponent<MeshAnimator>();
			m_AnimatorTurn = m_Transform.Find("Animations/Turn").GetComponent<MeshAnimator>();
			m_AnimatorTurnToIdle = m_Transform.Find("Animations/TurnToIdle").GetComponent<MeshAnimator>();
			m_AnimatorTimeout0 = m_Transform.Find("Animations/Timeout0").GetComponent<MeshAnimator>();
			m_AnimatorTimeout1 = m_Transform.Find("Animations/Timeout1").GetComponent<MeshAnimator>();

			m_AnimatorCarrotCopterExitLeft = m_Transform.Find("Animations/CarrotCopterExitLeft").GetComponent<MeshAnimator>();
			m_AnimatorCarrotCopterExitRight = m_Transform.Find("Animations/CarrotCopterExitRight").GetComponent<MeshAnimator>();
			m_AnimatorCarrotCopterIdle = m_Transform.Find("Animations/CarrotCopterIdle").GetComponent<MeshAnimator>();
			m_AnimatorCarrotCopterTimeout0 = m_Transform.Find("Animations/CarrotCopterTimeout0").GetComponent<MeshAnimator>();
			m_AnimatorCarrotCopterTimeout1 = m_Transform.Find("Animations/CarrotCopterTimeout1").GetComponent<MeshAnimator>();

			m_TimeoutAnimators = new List<MeshAnimator> {
				m_AnimatorTimeout0, 
				m_AnimatorTimeout1
			};

			m_TimeoutAnimatorsCarrotCopter = new List<MeshAnimator> {
				m_AnimatorCarrotCopterTimeout0, 
				m_AnimatorCarrotCopterTimeout1
			};

			m_TimeoutThresholdMin = 3f;
			m_TimeoutThresholdMax = 5f;
			m_TimeoutThreshold = Random.Range(m_TimeoutThresholdMin, m_TimeoutThresholdMax);

			m_DirectionCurrent = 0f;
			m_DirectionTarget = PlayerDirection.Front;

			m_DragRadius = 0.5f;

			m_HoverAmplitude = 0f;
			m_HoverAmplitudeMax = 0.05f;
			m_HoverRadians = 0f;
			// Hover phase step per Update call, not per second. At PI/72 a full bob cycle takes
			// 144 calls.
			m_HoverSpeed = Mathf.PI / 72f;

			m_IsAllowedToSnap = true;

			m_PositionCurrent = m_Transform.position;
			// Only the z value of this default is used: ClampPosition, Trap and Release force
			// every position to this depth.
			m_PositionDefault = new Vector3(0f, 0f, -0.02f);
			m_PositionTarget = m_Transform.position;
			m_PositionThreshold = 0.05f;

			m_RotationDegreesDown = 30f;
			m_RotationDegreesUp = 15f;
			m_RotationThreshold = 10f;

			m_CarrotCopterRotationDegreesDown = 10f;
			m_CarrotCopterRotationDegreesUp = 10f;

            m_ScaleTarget = 1f;
            m_ScaleCurrent = 1f;

			m_SpeedMax = 6f;

            m_TouchMovedRadius = 0.1f;

            m_CarrotCopterParticles = m_Transform.Find("CarrotCopterParticles").GetComponent<ParticleSystem>();
            m_CarrotCopterHoverSpeed = Mathf.PI / 72f;

			// The factor is squared in UpdateScale. On a slow device 0.25 × 2 × 2 gives 1, so the
			// scale jumps straight to its target.
			m_FrameRateFactor = Game.IsSlowDevice ? 2f : 1f;

			m_CarrotCopterDone = m_Transform.Find("CarrotCopterDone/DoneFrame").GetComponent<CarrotCopterDone>();
		}

        void OnEnable()
        {
            // The null check lets the player be enabled without a touch dispatcher present.
            // Registration then simply does not happen.
            if (TouchDispatcher.Instance)
            {
                TouchDispatcher.Instance.Add(this, -1, true);
            }
        }

        void OnDisable()
        {
            if (TouchDispatcher.Instance)
            {
                TouchDispatcher.Instance.Remove(this);
            }
        }

        void Start()
        {
            // Includes inactive children, so animators that are switched on later still report
            // their frames back to this controller for audio.
            MeshAnimator[] animators = GetComponentsInChildren<MeshAnimator>(true);
            foreach(MeshAnimator animator in animators)
            {
                animator.Delegate = this;
            }

            // Starts idle with the idle animator visible. SetAnimatorCurrent does not start
            // playback.
            m_State = PlayerState.Idle;
            SetAnimatorCurrent(m_AnimatorIdle);
        }

        void Update()
        {
            // The order matters. UpdatePosition reads the direction that UpdateDirection has just
            // set to decide whether the player may move. UpdateAnimator runs after the touch step,
            // and the transform is written only after hover has been computed.
            UpdateDirection();
            UpdatePosition();
            UpdateRotation();
            UpdateScale();
            UpdateTouch();
            UpdateAnimator();
            UpdateHover();
            UpdateTransforms();
            UpdateSmokePuffs();
			UpdateCopterAudio ();
        }

        #region IMeshAnimatorDelegate

        /// <summary>
        /// For each frame the animator reports, plays every audio clip that the animation's audio
        /// data lists for the frame index, placed at the player's transform. Animations without
        /// audio data play nothing.
        /// </summary>
        public void OnMeshAnimatorFrame(MeshAnimator animator)
        {
            // Play every AudioClip in the AudioClips on this frame
            AudioClip[] clips = null;
            if (animator.Animation != null && animator.Animation.Audio != null)
            {
                clips = animator.Animation.Audio.GetAudioClips(animator.CurrentIndex);
            }

            if (clips != null)
            {
                foreach (AudioClip clip in clips)
                {
                    this.GameController.AudioController.Play(clip, GetComponent<Transform>());
                }
            }
        }

        public void OnMeshAnimatorPlay(MeshAnimator animator)
        {
        }

        public void OnMeshAnimatorStop(MeshAnimator animator)
        {
        }

        #endregion

        #region ISingleTouchObserver

        /// <summary>
        /// Claims a new touch only while idle, moving or in a timeout and only when no other touch
        /// is held. It returns false otherwise. A press within m_DragRadius (0.5) of the player
        /// starts a drag that keeps the grab offset. A press farther away sends the player to the
        /// touch point itself.
        /// </summary>
        public bool OnTouchBegan(Touch touch)
        {
            // Any touch restarts the idle timeout, even one that is then refused.
            ResetTimeout();

            if (m_State != PlayerState.Idle &&
                m_State != PlayerState.Move &&
                m_State != PlayerState.Timeout)
            {
                return false;
            }

            if (m_Touch != null)
            {
                return false;
            }

            Vector3 touchWorld = ScreenToWorldPoint(touch.Position);
            if ((m_PositionCurrent - touchWorld).magnitude < m_DragRadius)
            {
                m_IsDragging = true;
                // Cast to Vector2 so the offset has no z part and cannot shift the player's depth.
                m_TouchOffset = (Vector2)(touchWorld - m_Transform.position);
            }
            else
            {
                m_IsDragging = false;
                m_TouchOffset = Vector3.zero;
            }
            m_Touch = touch;

            m_TouchMovedPosition = touchWorld;
            Move(touchWorld - m_TouchOffset);
            // Run now so that a timeout animation in progress switches back to idle right away,
            // because a touch is now held.
            UpdateAnimator();

            return true;
        }

        /// <summary>
        /// Follows only the touch claimed in OnTouchBegan. A touch that started far away becomes a
        /// drag once the finger comes within m_DragRadius of the player.
        /// </summary>
        public void OnTouchMoved(Touch touch)
        {
            ResetTimeout();

            if (m_Touch != touch)
            {
                return;
            }

            Vector3 touchWorld = ScreenToWorldPoint(touch.Position);
            if ((m_PositionCurrent - touchWorld).magnitude < m_DragRadius)
            {
                m_IsDragging = true;
            }

            // Re-targets only after the finger has moved more than 0.1 units from the last target
            // point, which filters out jitter. Example: a move of 0.05 is ignored while the player
            // faces front. While turning toward a side, every move re-targets.
            if ((m_TouchMovedPosition - touchWorld).magnitude > m_TouchMovedRadius ||
                m_DirectionTarget != PlayerDirection.Front)
            {
                m_TouchMovedPosition = touchWorld;
                Move(touchWorld - m_TouchOffset);
            }
        }

        /// <summary>
        /// Releases the held touch and drops the drag offset. The player keeps going to its last
        /// target, and UpdatePosition sets it idle once it arrives.
        /// </summary>
        public void OnTouchEnded(Touch touch)
        {
            ResetTimeout();

            if (m_Touch == touch)
            {
                m_IsDragging = false;
                m_Touch = null;
                m_TouchMovedPosition = Vector3.zero;
                m_TouchOffset = Vector3.zero;
            }
        }

        public void OnTouchCancelled(Touch touch)
        {
            OnTouchEnded(touch);
        }

        #endregion

        /// <summary>
        /// Animator state machine, called once per Update and once from OnTouchBegan. The blocks
        /// are checked in order with no early exit, so one call can chain transitions. For example,
        /// when TurnToIdle completes the player switches to Idle, and the Idle timeout check then
        /// runs in the same call. Side intro and outro animators are mirrored by turning them 180
        /// degrees about Y when the direction is positive.
        /// </summary>
        private void CheckAnimatorCurrent()
        {
            if (m_AnimatorCurrent == null)
            {
                return;
            }

            // Idle --> IdleToTurn
            //
            if (m_AnimatorCurrent == m_AnimatorIdle &&
                m_DirectionTarget != PlayerDirection.Front)
            {
                SetAnimatorCurrent(m_AnimatorIdleToTurn);

                m_DirectionIdleToTurn = m_DirectionTarget;

                Transform animatorTransform = m_AnimatorCurrent.GetComponent<Transform>();
                animatorTransform.localEulerAngles = ((int)m_DirectionIdleToTurn > 0 ? Vector3.up : Vector3.zero) * 180f;

                m_AnimatorCurrent.Play(0);
            }

            // IdleToTurn --> Turn
            //
            if ((m_AnimatorCurrent == m_AnimatorIdleToTurn) &&
                (m_AnimatorCurrent.IsComplete))
            {
                SetAnimatorCurrent(GetTurnAnimator());
                m_AnimatorCurrent.Stop();
            }

            // Turn --> TurnToIdle
            //
            if (IsTurnAnimator(m_AnimatorCurrent) &&
                m_DirectionTarget == PlayerDirection.Front)
            {
                SetAnimatorCurrent(m_AnimatorTurnToIdle);

                // The sign of the current blended direction picks the side the outro plays from,
                // so a player leaving a rightward turn settles from the right.
                m_DirectionTurnToIdle = (PlayerDirection)Mathf.Sign(m_DirectionCurrent);

                Transform animatorTransform = m_AnimatorCurrent.GetComponent<Transform>();
                animatorTransform.localEulerAngles = ((int)m_DirectionTurnToIdle > 0 ? Vector3.up : Vector3.zero) * 180f;

                m_AnimatorCurrent.Play(0);
            }

            // TurnToIdle --> Idle
            //
            if (m_AnimatorCurrent == m_AnimatorTurnToIdle &&
                m_AnimatorCurrent.IsComplete)
            {
                SetAnimatorCurrent(m_AnimatorIdle);
                m_AnimatorCurrent.Play(0);
            }

            // Idle --> Timeout
            //
            if (m_AnimatorCurrent == m_AnimatorIdle)
            {
                // Time counts only while the plain idle animator is showing. Moving into any other
                // animator stops the count, and ResetTimeout clears it.
                m_TimeoutElapsed += Time.deltaTime;
                if (m_TimeoutElapsed > m_TimeoutThreshold)
                {
                    SetAnimatorCurrent(GetTimeoutAnimator());
                    m_AnimatorCurrent.Play(0);

                    ResetTimeout();
                }
            }

            // Timeout --> Idle
            //
            if (IsTimeoutAnimator(m_AnimatorCurrent))
            {
                // A held touch cuts a timeout animation short, so the player reacts to input
                // straight away.
                if (m_AnimatorCurrent.IsComplete ||
                    m_Touch != null)
                {
                    SetAnimatorCurrent(m_AnimatorIdle);
                    m_AnimatorCurrent.Play(0);

                    ResetTimeout();
                }
            }
            //---------------------------------------
            // CarrotCopter Animators
            //
            if (IsCarrotCopterAnimator(m_AnimatorCurrent))
            {
                // *Always* Idle --> Timeout
                //
                if (m_AnimatorCurrent == m_AnimatorCarrotCopterIdle)
                {
                    m_TimeoutElapsed += Time.deltaTime;
                    if (m_TimeoutElapsed > m_TimeoutThreshold)
                    {
                        SetAnimatorCurrent(GetTimeoutAnimatorCarrotCopter());
                        m_AnimatorCurrent.Play(0);

                        ResetTimeout();
                    }
                }

                // Timeout --> Idle
                //
                if (IsTimeoutAnimatorCarrotCopter(m_AnimatorCurrent))
                {
                    if (m_AnimatorCurrent.IsComplete)
                    {
                        SetAnimatorCurrent(m_AnimatorCarrotCopterIdle);
                        m_AnimatorCurrent.Play(0);

                        ResetTimeout();
                    }
                }
            }
        }

        /// <summary>
        /// Ignores repeated calls with the animator already current, so that animator is not
        /// rewound. Otherwise it stops every animator, rewinds it to frame 0 and hides its
        /// renderer, then shows the new one. Passing null leaves nothing visible, which Trap uses.
        /// Callers must call Play themselves when they need playback.
        /// </summary>
        private void SetAnimatorCurrent(MeshAnimator value)
        {
            if (value == m_AnimatorCurrent)
            {
                return;
            }

            // Disable everything
            foreach (MeshAnimator animator in m_Animators)
            {
                animator.Stop();
                animator.Jump(0);
                animator.GetComponent<MeshRenderer>().enabled = false;
            }

            m_AnimatorCurrent = value;
            if (m_AnimatorCurrent)
            {
                m_AnimatorCurrent.GetComponent<MeshRenderer>().enabled = true;
            }
        }

        private void SetDirectionTarget(PlayerDirection value)
        {
            m_DirectionTarget = value;
        }

        /// <summary>
        /// Clamps the target vertically and then faces the player toward it by comparing x with the
        /// current position. An unchanged x gives Front, even for a purely vertical move.
        /// </summary>
        private void SetPositionTarget(Vector3 value)
        {
            this.m_PositionTarget = ClampPosition(value);

            if (m_PositionTarget.x < m_PositionCurrent.x)
            {
                SetDirectionTarget(PlayerDirection.Left);
            }
            else if (m_PositionTarget.x > m_PositionCurrent.x)
            {
                SetDirectionTarget(PlayerDirection.Right);
            }
            else
            {
                SetDirectionTarget(PlayerDirection.Front);
            }
        }

        private void SetRotationTarget(float value)
        {
            m_RotationTarget = value;
        }

        /// <summary>
        /// After the state machine has run, the turn animator is not played in time. Instead it
        /// jumps to a frame chosen from the blended direction. Copter animators are kept playing on
        /// every call.
        /// </summary>
        private void UpdateAnimator()
        {
            CheckAnimatorCurrent();

            if (IsTurnAnimator(m_AnimatorCurrent))
            {
                m_AnimatorCurrent.Jump(GetTurnFrame(m_AnimatorCurrent, m_DirectionCurrent));
            }
            else if (IsCarrotCopterAnimator(m_AnimatorCurrent))
            {
                m_AnimatorCurrent.Play();
            }
        }

        /// <summary>
        /// Moves m_DirectionCurrent toward the direction target. During the intro and outro the
        /// value follows the animator's frame index. During the turn it steps toward the target at
        /// a speed that depends on distance.
        /// </summary>
        private void UpdateDirection()
        {
            if (m_AnimatorCurrent == m_AnimatorIdleToTurn)
            {
                m_DirectionCurrent = (float)m_DirectionIdleToTurn * (m_AnimatorCurrent.CurrentIndex / m_AnimatorCurrent.LastIndex);
            }
            else if (m_AnimatorCurrent == m_AnimatorTurnToIdle)
            {
                m_DirectionCurrent = (int)m_DirectionTurnToIdle * (1f - m_AnimatorCurrent.CurrentIndex / m_AnimatorCurrent.LastIndex);
            }
            else if (IsTurnAnimator(m_AnimatorCurrent))
            {
                float distanceFar = 1f;
                float distanceNear = 0.5f;
                float distance = (this.m_PositionTarget - m_PositionCurrent).magnitude;
                // Maps distance to a factor from 0 at 0.5 units to 1 at 1 unit. Example: at 0.75
                // units the factor is 0.5, so the speed is 0.111 + 0.889 × 0.5 ≈ 0.556 per 60 fps
                // frame. Far targets turn the player quickly and near ones slowly.
                float distanceFactor = Mathf.Clamp((distance - distanceNear) / (distanceFar - distanceNear), 0f, 1f);

                float directionSpeedMax = 1f;
                float directionSpeedMin = 0.11111111f;
                float directionSpeed = directionSpeedMin + (directionSpeedMax - directionSpeedMin) * distanceFactor;
                // Scales the per-frame speed by elapsed time so the turn rate does not depend on
                // frame rate. At 60 fps this multiplier is 1.
                directionSpeed *= 60f * Time.deltaTime;

                float directionDifference = (int)m_DirectionTarget - m_DirectionCurrent;
                // Snaps exactly onto the target when the remaining gap is smaller than one step,
                // so the value does not overshoot and oscillate.
                if (Mathf.Abs(directionDifference) < directionSpeed)
                {
                    m_DirectionCurrent = (int)m_DirectionTarget;
                }
                else
                {
                    m_DirectionCurrent = (m_DirectionCurrent + directionSpeed * Mathf.Sign(directionDifference));
                }
            }
        }

        private void UpdateHover()
        {
            // The bob fades in while the player is free, at 10% per call, and fades out at 50% per
            // call while snapping, snapped or trapped. In copter mode it always bobs. On slow
            // devices the fade-out factor reaches 1 and removes the bob at once.
            bool hover = m_State == PlayerState.Idle || m_State == PlayerState.Move;
            if (IsCarrotCopter)
            {
                hover = true;
            }

            if (hover)
            {
                m_HoverAmplitude = Mathf.Lerp(m_HoverAmplitude, this.m_HoverAmplitudeMax, 0.1f * m_FrameRateFactor);
            }
            else
            {
                m_HoverAmplitude = Mathf.Lerp(m_HoverAmplitude, 0f, 0.5f * m_FrameRateFactor);
            }

            m_HoverRadians += (IsCarrotCopter ? this.m_CarrotCopterHoverSpeed : this.m_HoverSpeed);
            m_Hover.y = Mathf.Sin(m_HoverRadians) * m_HoverAmplitude;
        }

        /// <summary>
        /// The player may move only once the blended direction is within 0.5 of the target.
        /// UpdatePosition uses this by setting SmoothDamp's maximum speed to 0 until the turn is
        /// far enough along. Copter movement is never held back.
        /// </summary>
        private bool IsFacingTargetDirection()
        {
            if (IsCarrotCopter)
            {
                return true;
            }

            return (Mathf.Abs(m_DirectionCurrent - (int)m_DirectionTarget) < 0.5f);
        }

        private void UpdatePosition()
        {
            // Both distances are taken in 2D, so differences in z do not affect the threshold
            // checks.
            Vector2 direction = (this.m_PositionTarget - this.m_PositionCurrent);
            Vector2 directionCarrotCopter = (this.m_CarrotCopterExitPosition - this.m_PositionCurrent);

            // Update movement
            //
            if (m_State == PlayerState.Move)
            {
                if (direction.magnitude > m_PositionThreshold)
                {
                    // A shorter smooth time while dragging (0.1 rather than 0.2) keeps the player
                    // close behind the finger. The speed cap is 6 units per second once the player
                    // faces the target direction.
                    m_PositionCurrent = Vector3.SmoothDamp(m_PositionCurrent,
                        m_PositionTarget,
                        ref m_PositionVelocity,
                        (m_IsDragging ? 0.1f : 0.2f),
                        (IsFacingTargetDirection()
                            ? m_SpeedMax
                            : 0f)
                    );

                    // Rotation
                    //
                    float degrees = 0f;
					float factor = 0f;

					if (IsCarrotCopter) {
						degrees = (m_PositionVelocity.y > 0f ? m_CarrotCopterRotationDegreesUp : m_CarrotCopterRotationDegreesDown);
						// Tilts the body with the direction of travel. The factor sin(2 × angle)
						// is 0 for purely horizontal or vertical travel and largest on diagonals.
						// Example: moving up-right at 45° gives sin(90°) = 1, a tilt of +15
						// degrees. Moving down-right at -45° gives -1 × 30 = -30 degrees.
						factor = Mathf.Sin (Mathf.Atan2 (m_PositionVelocity.y, m_PositionVelocity.x) * 2f);
					} else {
						degrees = (m_PositionVelocity.y > 0f ? m_RotationDegreesUp : m_RotationDegreesDown);
						factor = Mathf.Sin (Mathf.Atan2 (m_PositionVelocity.y, m_PositionVelocity.x) * 2f);
					}

                    float rotation = degrees * factor;
					SetRotationTarget(rotation);
                }
                else if (m_Touch != null)
                {
                    // Prevent from being pushed away while touching and dragging
                    m_PositionVelocity = Vector3.zero;
                    // While a finger is held at the target the player is pinned in place with zero
                    // velocity, so leftover velocity cannot carry it past the finger.
                    m_PositionCurrent = m_PositionTarget;

                    SetRotationTarget(0f);
                }
                else
                {
                    // Without a touch and within the 0.05 threshold, the player makes one last
                    // damped step, faces front and becomes idle.
                    m_PositionCurrent = Vector3.SmoothDamp(m_PositionCurrent,
                        m_PositionTarget,
                        ref m_PositionVelocity,
                        0.2f,
                        m_SpeedMax);

                    SetDirectionTarget(PlayerDirection.Front);
                    m_State = PlayerState.Idle;
                }
            }

            // Update snapping
            //
            if (m_State == PlayerState.Snapping)
            {
                if (IsCarrotCopterAnimator(m_AnimatorCurrent))
                {
                    if (directionCarrotCopter.magnitude > m_PositionThreshold)
                    {
                        // Get copter towards exit destination
                        //
                        float speed = 0.1f;
						// The copter covers 10% of the remaining distance per call (20% on slow
						// devices). This step depends on frame rate, not on time. Example: a gap
						// of 1.0 closes by 0.1, then by 0.09, and so on until it falls under 0.05.
						m_PositionVelocity = directionCarrotCopter * m_FrameRateFactor * speed;
                        m_PositionCurrent += m_PositionVelocity;

                        // Rotation
                        //
                        float degrees = (m_PositionVelocity.y > 0f ? m_RotationDegreesUp : m_RotationDegreesDown);
                        float factor = Mathf.Sin(Mathf.Atan2(m_PositionVelocity.y, m_PositionVelocity.x) * 2f);
                        float rotation = degrees * factor;
                        SetRotationTarget(rotation);
                    }

                    // Copter has reached target, so send it to take off animation
                    //
                    else if (m_AnimatorCurrent == m_AnimatorCarrotCopterIdle)
                    {
                        // On arrival the idle loop gives way to the exit animation for the entry
                        // side. The next branch waits until that animation completes.
                        SetAnimatorCurrent(m_CarrotCopterExitDirection == PlayerDirection.Left
                            ? m_AnimatorCarrotCopterExitLeft
                            : m_AnimatorCarrotCopterExitRight);

                        // Reduce rotation
                        SetRotationTarget(0f);
                    }

                    // Take-off animation is done, move player to blocking object
                    //
                    else if (m_AnimatorCurrent.IsComplete)
                    {
                        // Reset Copter back to normal
                        CarrotCopterController.PlayerHasExitedCarrotCopter();
                        // Clearing the controller ends copter mode, so IsCarrotCopter is false
                        // from here on.
                        CarrotCopterController = null;

                        // Match direction variables
                        m_DirectionCurrent = (int)m_CarrotCopterExitDirection;
                        m_DirectionTarget = m_CarrotCopterExitDirection;

                        // Places the player directly on the snap target and resets direction and
                        // tilt, so the turn animator shows the player already facing the entry
                        // side.
                        m_PositionCurrent = m_PositionTarget;
                        m_PositionVelocity = Vector3.zero;

                        // Reset Snap
                        m_RotationCurrent = 0f;
                        m_RotationTarget = 0f;

                        // Trigger turn
                        SetAnimatorCurrent(m_AnimatorTurn);

                        // Show DONE frame
                        m_CarrotCopterDone.Play();

                    }
                }
                else if (direction.magnitude > m_PositionThreshold)
                {
                    m_PositionCurrent = Vector3.SmoothDamp(m_PositionCurrent,
                        m_PositionTarget,
                        ref m_PositionVelocity,
                        0.2f,
                        (IsFacingTargetDirection()
                            ? m_SpeedMax
                            : 0f)
                    );

                    float degrees = (m_PositionVelocity.y > 0f ? m_RotationDegreesUp : m_RotationDegreesDown);
                    float factor = Mathf.Sin(Mathf.Atan2(m_PositionVelocity.y, m_PositionVelocity.x) * 2f);
                    float rotation = degrees * factor;
                    SetRotationTarget(rotation);
                }
                else
                {
                    // At the target the player turns to the blocking object's entry direction, or
                    // to front when snapping to a bare position. Snapping finishes only when the
                    // direction is within 0.1 of it and the tilt within 10 degrees of level.
                    SetDirectionTarget(m_Blocking ? (PlayerDirection)m_Blocking.EnterDirection : PlayerDirection.Front);
                    SetRotationTarget(0f);

                    float directionDifference = (int)m_DirectionTarget - m_DirectionCurrent;
                    float rotationDifference = m_RotationTarget - m_RotationCurrent;

                    if (Mathf.Abs(directionDifference) < 0.1f &&
                        Mathf.Abs(rotationDifference) < m_RotationThreshold)
                    {
                        m_PositionVelocity = Vector3.zero;
                        m_PositionCurrent = m_PositionTarget;
                        m_RotationCurrent = m_RotationTarget;
                        m_RotationVelocity = 0f;

                        bool isFacingTarget = true;
                        if (isFacingTarget)
                        {
                            SetAnimatorCurrent(GetTurnAnimator());
                            m_State = PlayerState.Snapped;

                            // The handler runs once and is then cleared, so a later snap cannot
                            // call it again.
                            if (m_CompletionHandler != null)
                            {
                                m_CompletionHandler();
                                m_CompletionHandler = null;
                            }
                        }
                    }
                }
            }

            // Snapped or trapped players keep zero velocity, so UpdateTouch stops shrinking the
            // drag offset and later SmoothDamp calls start from rest.
            if (m_State == PlayerState.Snapped ||
                m_State == PlayerState.Trapped)
            {
                m_PositionVelocity = Vector3.zero;
            }
        }
        
        private void UpdateSmokePuffs()
        {
            // Particles play only while a copter moves right, and they stop as soon as any part of
            // the condition fails.
            bool play = (IsCarrotCopter && m_State == PlayerState.Move && m_DirectionTarget == PlayerDirection.Right);
            if (play)
            {
                if (!this.m_CarrotCopterParticles.isPlaying)
                {
                    this.m_CarrotCopterParticles.Play();
                }
            }
            else if (this.m_CarrotCopterParticles.isPlaying)
            {
                this.m_CarrotCopterParticles.Stop();
            }
        }
		
		/// <summary>
		/// Keeps the "Copter" sound looping while the copter idle or a copter timeout animator is
		/// showing. It starts the sound only when it is not already playing, and it stops the sound
		/// once none of these animators is showing.
		/// </summary>
		private void UpdateCopterAudio() {
			bool play = IsCarrotCopter;

			if (
				(play && m_AnimatorCurrent == m_AnimatorCarrotCopterIdle) ||
				m_AnimatorCurrent == m_AnimatorCarrotCopterTimeout0 ||
				m_AnimatorCurrent == m_AnimatorCarrotCopterTimeout1
			) {
				if (!AudioSet.IsPlaying ("Copter")) {
					AudioSet.Play ("Copter");
				}
			} else {
				if (AudioSet.IsPlaying ("Copter")) {
					AudioSet.Stop ("Copter");
				}
			}
		}

        private void UpdateRotation()
        {
            // Keeps the stored angle within ±360 degrees before damping, so a large value cannot
            // build up.
            m_RotationCurrent = NormalizeRotation(m_RotationCurrent);

            if (m_State == PlayerState.Move || m_State == PlayerState.Snapping)
            {
                m_RotationCurrent = Mathf.SmoothDamp(m_RotationCurrent,
                    m_RotationTarget,
                    ref m_RotationVelocity,
                    0.3f);
            }

            if (m_State == PlayerState.Snapped ||
                m_State == PlayerState.Trapped)
            {
                m_RotationVelocity = 0f;
            }

            if (m_State == PlayerState.Idle)
            {
				if (IsCarrotCopter) {
					// A copter levels its tilt twice as fast as the walking player when idle
					// (smooth time 0.15 rather than 0.3).
					m_RotationCurrent = Mathf.SmoothDamp (m_RotationCurrent, 0f, ref m_RotationVelocity, 0.15f);
				} else {
					m_RotationCurrent = Mathf.SmoothDamp (m_RotationCurrent, 0f, ref m_RotationVelocity, 0.3f);
				}
            }
        }

        private void UpdateScale()
        {
            if (!IsCarrotCopter) {
				m_ScaleTarget = m_IsDragging ? 1.25f : 1f;
				// Grows the player to 125% while it is being dragged and returns it to normal size
				// otherwise. Copter mode leaves the scale as it is.
				m_ScaleCurrent = Mathf.Lerp (m_ScaleCurrent, m_ScaleTarget, 0.25f * m_FrameRateFactor * m_FrameRateFactor);
			}
        }

        /// <summary>
        /// While the player is moving, the drag offset shrinks by 10% per call, and below 0.01 it
        /// is set to zero. A dragged player therefore slides until it is centred under the finger.
        /// </summary>
        private void UpdateTouch()
        {
            if (m_PositionVelocity.magnitude > 0.0001f)
            {
                if (m_TouchOffset.magnitude > 0.01f)
                {
                    m_TouchOffset *= 0.9f;
                }
                else
                {
                    m_TouchOffset = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// The only place the transform is written. Hover is added here alone, so logic positions
        /// stay free of the bob.
        /// </summary>
        private void UpdateTransforms()
        {
            m_Transform.localEulerAngles = new Vector3(0f, 0f, m_RotationCurrent);
            m_Transform.localScale = (Vector3.one * m_ScaleCurrent);
            m_Transform.position = m_PositionCurrent + m_Hover;
        }

        /// <summary>
        /// Starting a move drops any pending snap completion handler, so an interrupted snap never
        /// reports completion.
        /// </summary>
        public void Move(Vector3 position)
        {
            m_State = PlayerState.Move;
            m_CompletionHandler = null;

            SetPositionTarget(position);
        }

        /// <summary>
        /// Snaps to a bare position. With no blocking object, UpdatePosition finishes the snap
        /// facing front, and the copter exit point is the target itself.
        /// </summary>
        public void Snap(Vector3 position, CompletionHandler completionHandler)
        {
            m_State = PlayerState.Snapping;
            m_Blocking = null;
            m_IsDragging = false;
            m_CompletionHandler = completionHandler;

            SetPositionTarget(position);

            m_CarrotCopterExitDirection = PlayerDirection.Front;
            m_CarrotCopterExitPosition = m_PositionTarget;
        }

        /// <summary>
        /// Snaps into a blocking object's entry position. In copter mode the copter first flies to
        /// a point offset from that entry, plays its exit animation, and only then lands on the
        /// entry.
        /// </summary>
        public void Snap(PlayerBlocking blocking, CompletionHandler completionHandler)
        {
            m_State = PlayerState.Snapping;
            m_Blocking = blocking;
            m_IsDragging = false;
            m_CompletionHandler = completionHandler;

            SetPositionTarget(blocking.InPosition);

            if (IsCarrotCopter)
            {
                m_CarrotCopterExitDirection = (PlayerDirection)m_Blocking.EnterDirection;
                m_CarrotCopterExitPosition = m_PositionTarget + new Vector3(-0.31f, -1.01f, 0f); // Weird hack because exit horizontal direction is now set after calling this function
            }
            else
            {
                m_CarrotCopterExitDirection = PlayerDirection.Front;
                m_CarrotCopterExitPosition = m_PositionTarget;
            }
        }

        /// <summary>
        /// Locks the player inside a blocking object, facing front and level. Its position is set
        /// at once with no damping, and no animator is shown.
        /// </summary>
        public void Trap(PlayerBlocking blocking)
        {
            m_State = PlayerState.Trapped;
            m_Blocking = blocking;

            m_RotationCurrent = 0f;
            m_RotationTarget = 0f;

            m_DirectionCurrent = 0f;
            m_DirectionTarget = PlayerDirection.Front;

            m_PositionCurrent = m_Blocking.InPosition;
            m_PositionCurrent.z = m_PositionDefault.z;
            m_PositionTarget = m_Blocking.InPosition;
            m_PositionTarget.z = m_PositionDefault.z;
            m_PositionVelocity = Vector3.zero;

            SetAnimatorCurrent(null);
        }

        /// <summary>
        /// Puts the player at the blocking object's exit, idle and facing out. A zero exit
        /// direction shows the idle animator and any other value shows the turn animator, and
        /// copter mode overrides both with the copter idle. The held touch is dropped, and snapping
        /// is blocked for a short delay so the player is not pulled straight back in.
        /// </summary>
        public void Release(PlayerBlocking blocking)
        {
            m_RotationCurrent = 0f;
            m_RotationTarget = 0f;

            m_DirectionCurrent = (int)blocking.ExitDirection;
            m_DirectionTarget = PlayerDirection.Front;

            m_PositionCurrent = blocking.OutPosition;
            m_PositionCurrent.z = m_PositionDefault.z;
            m_PositionTarget = blocking.OutPosition;
            m_PositionTarget.z = m_PositionDefault.z;
            m_PositionVelocity = Vector3.zero;

            m_State = PlayerState.Idle;
            m_Blocking = null;
            m_CompletionHandler = null;

            m_Touch = null;

            PreventSnapUntilNextUpdate();

            if (m_DirectionCurrent == 0)
            {
                SetAnimatorCurrent(m_AnimatorIdle);
            }
            else
            {
                SetAnimatorCurrent(GetTurnAnimator());
            }

            if (IsCarrotCopter)
            {
                SetAnimatorCurrent(m_AnimatorCarrotCopterIdle);

                // Restarts the hover from zero so the copter does not appear with a sudden
                // vertical offset.
                m_HoverRadians = 0f;
                m_HoverAmplitude = 0f;
                m_Hover = Vector3.zero;
            }
            m_AnimatorCurrent.Play();

            // Runs one full Update at once so the transform and animator match the new state
            // within this frame.
            Update();

            ResetTimeout();
        }

        public void ReleaseEarly(PlayerBlocking blocking)
        {
            Release(blocking);
        }

        /// <summary>
        /// Shifts the current position and the target by whole multiples of the play area's size.
        /// Because both move together, damping sees no jump, and the transform is updated at once.
        /// </summary>
        public void Wrap(int dx, int dy)
        {
            this.m_PositionCurrent.x += Game.WidthInMeters * dx;
            this.m_PositionCurrent.y += Game.HeightInMeters * dy;

            this.m_PositionTarget.x += Game.WidthInMeters * dx;
            this.m_PositionTarget.y += Game.HeightInMeters * dy;

            UpdateTransforms();
        }

        private void PreventSnapUntilNextUpdate()
        {
            m_IsAllowedToSnap = false;
            // The flag comes back after two fixed-update steps. Until then, IsAllowedToSnap
            // reports false.
            StartCoroutine(PreventSnapUntilNextUpdateCoroutine());
        }

        private IEnumerator PreventSnapUntilNextUpdateCoroutine()
        {
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            m_IsAllowedToSnap = true;
        }

        private bool Approximately(float n1, float n2)
        {
            return (Mathf.Abs(n2 - n1) < 0.001f);
        }

        /// <summary>
        /// Clamps only y and forces z to the default depth. The collider bounds' offsets from the
        /// current transform position keep the whole collider inside 0 to Game.HeightInMeters.
        /// Example: if the collider reaches 0.3 above the pivot and the height is 10, the largest
        /// allowed y is 9.7.
        /// </summary>
        private Vector3 ClampPosition(Vector3 position)
        {
            Transform transform = GetComponent<Transform>();
            Bounds bounds = GetComponentInChildren<Collider>().bounds;

            float max = Game.HeightInMeters - (bounds.max.y - transform.position.y);
            float min = 0f + (transform.position.y - bounds.min.y);

            Vector3 clampedPosition = position;
            clampedPosition.y = Mathf.Clamp(clampedPosition.y, min, max);
            clampedPosition.z = m_PositionDefault.z;
            return clampedPosition;
        }

        /// <summary>
        /// Returns no animator for an empty list and the single one for a one-item list. For more,
        /// it plays them in rounds. When a round runs out, the refill leaves out the animator just
        /// returned, so no animator plays twice in a row. Example with A and B: the calls return A,
        /// B, A, B, and so on.
        /// </summary>
        private MeshAnimator GetTimeoutAnimator()
        {
            if (m_TimeoutAnimators.Count == 0)
            {
                return null;
            }

            if (m_TimeoutAnimators.Count == 1)
            {
                return m_TimeoutAnimators[0];
            }

            if (m_TimeoutQueue == null || m_TimeoutQueue.Count == 0)
            {
                m_TimeoutQueue = new Queue<MeshAnimator>(m_TimeoutAnimators);
            }

            MeshAnimator animator = m_TimeoutQueue.Dequeue();

            if (m_TimeoutQueue.Count == 0)
            {
                List<MeshAnimator> list = new List<MeshAnimator>(m_TimeoutAnimators);
                list.Remove(animator);
                m_TimeoutQueue = new Queue<MeshAnimator>(list);
            }

            return animator;
        }

		private MeshAnimator GetTimeoutAnimatorCarrotCopter()
		{
			if (m_TimeoutAnimatorsCarrotCopter.Count == 0)
			{
				return null;
			}

			if (m_TimeoutAnimatorsCarrotCopter.Count == 1)
			{
				return m_TimeoutAnimatorsCarrotCopter[0];
			}

			if (m_TimeoutQueueCarrotCopter == null || m_TimeoutQueueCarrotCopter.Count == 0)
			{
				m_TimeoutQueueCarrotCopter = new Queue<MeshAnimator>(m_TimeoutAnimatorsCarrotCopter);
			}

			MeshAnimator animator = m_TimeoutQueueCarrotCopter.Dequeue();

			if (m_TimeoutQueueCarrotCopter.Count == 0)
			{
				List<MeshAnimator> list = new List<MeshAnimator>(m_TimeoutAnimatorsCarrotCopter);
				list.Remove(animator);
				m_TimeoutQueueCarrotCopter = new Queue<MeshAnimator>(list);
			}

			return animator;
		}

        private MeshAnimator GetTurnAnimator()
        {
			return m_AnimatorTurn;
        }

        /// <summary>
        /// Reads the blended direction field and chooses one of PlayerTurn.NumberOfAngles angle
        /// blocks, each NumberOfFramesPerAngle frames long. It then loops through that block at 15
        /// frames per second. Example: a direction of 0 maps to 0.5, which with 5 angles gives
        /// block floor(0.5 × 4) = 2. When the accumulator passes 1/15 s, the frame advances, wraps
        /// within the block, and the accumulator keeps only the remainder.
        /// </summary>
        private int GetTurnFrame(MeshAnimator animator, float direction)
        {
            if (IsTurnAnimator(animator))
            {
                float unitDirection = Mathf.Clamp((m_DirectionCurrent + 1) / 2, 0, 1);
                int angleIndex = Mathf.FloorToInt(unitDirection * (PlayerTurn.NumberOfAngles - 1));

                int firstFrameOfAngle = angleIndex * PlayerTurn.NumberOfFramesPerAngle;

                float frameDuration = 1f / 15f;

                if (m_TurnAccumulatedTime > frameDuration)
                {
                    m_TurnFrame++;

                    m_TurnFrame %= PlayerTurn.NumberOfFramesPerAngle;
                    m_TurnAccumulatedTime %= frameDuration;
                }
                else
                {
                    m_TurnAccumulatedTime += Time.deltaTime;
                }

                return firstFrameOfAngle + m_TurnFrame;
            }

            // -1 is returned for any animator other than the turn animator. UpdateAnimator calls
            // this only when the turn animator is current.
            return -1;
        }

        private bool IsTimeoutAnimator(MeshAnimator animator)
        {
            return (m_TimeoutAnimators != null && m_TimeoutAnimators.Contains(animator));
        }

		private bool IsTimeoutAnimatorCarrotCopter(MeshAnimator animator)
		{
			return (m_TimeoutAnimatorsCarrotCopter != null && m_TimeoutAnimatorsCarrotCopter.Contains(animator));
		}

        private bool IsTurnAnimator(MeshAnimator animator)
        {
			return (animator == null) ? false : (animator == m_AnimatorTurn);
        }
		
		private bool IsCarrotCopterAnimator(MeshAnimator animator) {
			return (animator == null) ? false : (animator == m_AnimatorCarrotCopterExitLeft
				|| animator == m_AnimatorCarrotCopterExitRight 
				|| animator == m_AnimatorCarrotCopterIdle
				|| animator == m_AnimatorCarrotCopterTimeout0
				|| animator == m_AnimatorCarrotCopterTimeout1);
		}

        /// <summary>
        /// Compares rounded values, so angles within half a degree of ±360 also wrap. Example:
        /// 359.6 rounds to 360 and becomes -0.4.
        /// </summary>
        private float NormalizeRotation(float rotation)
        {
            while (Mathf.Round(rotation) >= +360f)
            {
                rotation -= 360f;
            }

            while (Mathf.Round(rotation) <= -360f)
            {
                rotation += 360f;
            }

            return rotation;
        }

        private int RandomDirection()
        {
            return (Random.value < 0.5f ? -1 : 1);
        }

        /// <summary>
        /// Clears the idle timer and draws a new wait between 3 and 5 seconds, so the timeout
        /// animations do not start at a fixed rhythm.
        /// </summary>
        private void ResetTimeout()
        {
            m_TimeoutElapsed = 0f;
            m_TimeoutThreshold = Random.Range(m_TimeoutThresholdMin, m_TimeoutThresholdMax);
        }

        /// <summary>
        /// Sets the screen point's z to the distance along z from the camera to the player.
        /// Camera.ScreenToWorldPoint then returns the touch position on the player's plane.
        /// </summary>
        private Vector3 ScreenToWorldPoint(Vector2 screenPosition)
        {
            Vector3 screenPoint = screenPosition;
            screenPoint.z = m_Transform.position.z - m_CameraTransform.position.z;
            return m_Camera.ScreenToWorldPoint(screenPoint);
        }
    }
}
