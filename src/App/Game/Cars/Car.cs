/*
 * Drives a physics car sideways through a horizontally wrapping scene. Changing State stops every
 * driving coroutine by name and starts the one for the new state, and the coroutines change State
 * themselves when the obstacle check says the way is blocked or clear. Each frame Update refreshes
 * ClosestHitAhead with two short linecasts, and LateUpdate moves the car by a full scene width
 * when it drifts more than half a width from the camera. Components are looked up once on first
 * use and cached in the non-serialized fields. Touch input reaches HonkAndBounce, and
 * CarsController reaches Pause and Unpause.
 */
using UnityEngine;
using System.Collections;

using App.Game;
using App.Game.Cameras;

namespace App.Game.Cars {
    public class Car : MonoBehaviour, IHardWrapObserver {
        #region IHardWrapObserver
        /// <summary>
        /// Only x is shifted, by dx whole scene widths; for example, dx = -1 moves the car one
        /// width to the left. dy is not used.
        /// </summary>
        public void OnHardWrap(int dx, int dy) {
            //Wrap my transform

            Vector3 position = Transform.position;
            Transform.position = new Vector3(position.x + Game.WidthInMeters * dx, position.y, position.z);
        }
        #endregion

        public enum CarState {
            Accelerating,
            Braking,
            Reversing,
            Pausing
        }
        /// <summary>
        /// Assigning State restarts the coroutines through UpdateState even when the value has not
        /// changed. When this happens inside a coroutine, the running coroutine is stopped by name
        /// and does not resume after its next yield.
        /// </summary>
        public CarState State {
            get {
                return m_State;
            }
            set {
                m_State = value;

                UpdateState();
            }
        }
        [System.NonSerialized]
        protected CarState m_State;

        protected Transform CameraTransform {
            get {
                // Resolved from the GameController in the parents. This is the camera that
                // UpdateWrap measures against.
                m_CameraControllerTransform = m_CameraControllerTransform ?? GetComponentInParent<GameController>().CameraController.transform;
                return m_CameraControllerTransform;
            }
        }
        [System.NonSerialized]
        protected Transform m_CameraControllerTransform = null;

        protected Transform Transform {
            get {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        [System.NonSerialized]
        protected Transform m_Transform = null;

        protected Rigidbody2D Rigidbody2D {
            get {
                m_Rigidbody2D = m_Rigidbody2D ?? GetComponent<Rigidbody2D>();
                return m_Rigidbody2D;
            }
        }
        [System.NonSerialized]
        protected Rigidbody2D m_Rigidbody2D = null;

        protected Rigidbody2D[] WheelRigidBodies {
            get {
                // GetComponentsInChildren also includes this object's own Rigidbody2D, so drag
                // changes made through this array also set the body's drag.
                m_WheelRigidBodies = m_WheelRigidBodies ?? GetComponentsInChildren<Rigidbody2D>();
                return m_WheelRigidBodies;
            }
        }
        [System.NonSerialized]
        protected Rigidbody2D[] m_WheelRigidBodies = null;

        protected int? ObstacleMask {
            get {
                // This is a bitmask with the single bit of the "CarObstacle" layer. The linecasts
                // only see colliders on that layer.
                m_ObstacleMask = m_ObstacleMask ?? (1 << LayerMask.NameToLayer("CarObstacle"));
                return m_ObstacleMask;
            }
        }
        [System.NonSerialized]
        protected int? m_ObstacleMask = null;

        protected SceneCamera SceneCamera {
            get {
                m_SceneCamera = m_SceneCamera ?? Transform.root.GetComponentInChildren<SceneCamera>();
                return m_SceneCamera;
            }
        }
        [System.NonSerialized]
        protected SceneCamera m_SceneCamera = null;

        protected AudioSource AudioSource {
            get {
                m_AudioSource = m_AudioSource ?? GetComponent<AudioSource>();
                return m_AudioSource;
            }
        }
        [System.NonSerialized]
        protected AudioSource m_AudioSource = null;

        protected MeshRenderer CarBodyMeshRenderer {
            get {
                m_CarBodyMeshRenderer = m_CarBodyMeshRenderer ?? Transform.Find("CarBody").GetComponent<MeshRenderer>();
                return m_CarBodyMeshRenderer;
            }
        }
        [System.NonSerialized]
        protected MeshRenderer m_CarBodyMeshRenderer = null;

        /// <summary>
        /// Holds null when nothing is within reach ahead. It is written once per frame by
        /// WatchForCollisions and read by every driving coroutine.
        /// </summary>
        protected RaycastHit2D? ClosestHitAhead {
            get;
            set;
        }

        protected float LastHonkTime {
            get;
            set;
        }

        protected WrapController WrapController {
            get {
                m_WrapController = m_WrapController ?? GetComponentInParent<WrapController>();
                return m_WrapController;
            }
        }
        [System.NonSerialized]
        protected WrapController m_WrapController;
        
        public void HonkAndBounce() {
            Honk();
            Bounce();
        }
        
        public void Pause() {
            State = CarState.Pausing;
        }

        public void Unpause() {
            // Restarts driving by running Awake again, which sets Accelerating and calls
            // WrapController.Add again.
            Awake();
        }

        protected void Awake() {
            // Setting State here starts the Accelerate coroutine through UpdateState.
            State = CarState.Accelerating;

            WrapController.Add(this);
        }

        protected void OnEnable() {
            // Instance is null outside play mode, so registration only happens while the game
            // runs.
            if (CarsController.Instance != null) {
                CarsController.Instance.Register(this);
            }
        }

        protected void OnDisable() {
            if (CarsController.Instance != null) {
                CarsController.Instance.Unregister(this);
            }
        }
        
        /// <summary>
        /// Obstacle detection runs in Update so the coroutines, which resume after Update, see this
        /// frame's result.
        /// </summary>
        protected void Update() {
            WatchForCollisions();
        }

        protected void LateUpdate() {
            UpdateWrap();
        }
        
        protected void UpdateState() {
            // Prepare to restart
            StopCoroutine("Accelerate");
            StopCoroutine("Brake");
            StopCoroutine("Reverse");
            StopCoroutine("PauseCoroutine");
            
            
            // The checks are separate ifs, but State holds one value, so at most one coroutine
            // starts.
            if (State == CarState.Accelerating) {
                StartCoroutine("Accelerate");
            }
            
            if (State == CarState.Braking) {
                // Passing false means this is a real stop, so Brake goes on to honk and then
                // choose between reversing and accelerating.
                StartCoroutine("Brake", false);
            }
            
            if (State == CarState.Reversing) {
                StartCoroutine("Reverse");
            }
            
            if (State == CarState.Pausing) {
                StartCoroutine("PauseCoroutine");
            }
        }
        
        protected IEnumerator Accelerate() {
            Rigidbody2D.drag = 0f;
            
            foreach (Rigidbody2D r in WheelRigidBodies) {
                r.drag = 0;
            }
            
            while (true) {
                // Force is only ramped while speed squared is under 5, that is about 2.24 units
                // per second. Above that the loop just watches for obstacles.
                if (Rigidbody2D.velocity.sqrMagnitude < 5f) {
                    float endLevel = Random.Range(1f, 2f);
                    float currentLevel = 0;
                    float step = 0.03f;
                    // Force grows by 0.03 each frame up to a random cap in [1, 2]. With a cap of
                    // 1.5, this is about 50 frames of gently rising push.
                    while (currentLevel < endLevel) {
                        Rigidbody2D.AddForce(Vector2.right * currentLevel);
                        
                        currentLevel += step;
                        
                        // Interruptions
                        if (ClosestHitAhead != null) {
                            State = CarState.Braking;
                        }
                        
                        yield return null;
                    }
                }
                
                // Interruptions
                if (ClosestHitAhead != null) {
                    State = CarState.Braking;
                }
                
                yield return null;
            }
        }
        
        protected IEnumerator Brake(bool IsPausing) {
            float endLevel = 10f;
            float currentLevel = 0;
            float step = 2f;
            // Drag on the body and on every wheel steps through 0, 2, 4, 6 and 8 over five frames.
            // The loop ends once the level reaches 10.
            while (currentLevel < endLevel) {
                Rigidbody2D.drag = currentLevel;
                
                foreach (Rigidbody2D r in WheelRigidBodies) {
                    r.drag = currentLevel;
                }
                
                currentLevel += step;
                
                yield return null;
            }
            
            yield return null;
            
            if (!IsPausing) {
                Honk();
                
                float waitTime = 0.5f;
                float elapsed = 0;
                
                // Runs until a State change replaces this coroutine. A clear path resumes
                // accelerating, and after more than 0.5 s the car backs up instead. If both hold
                // in the same frame, the later assignment, Accelerating, is the one that remains.
                while (true) {
                    if (elapsed > waitTime) {
                        State = CarState.Reversing;
                    }
                    
                    if (ClosestHitAhead == null) {
                        State = CarState.Accelerating;
                    }
                    
                    elapsed += Time.deltaTime;
                    
                    yield return null;
                }
            }
        }
        
        protected IEnumerator Reverse() {
            Rigidbody2D.drag = 0f;
            
            foreach (Rigidbody2D r in WheelRigidBodies) {
                r.drag = 0;
            }
            
            while (true) {
                // Reverse force is only applied while the car is not already moving left faster
                // than 0.5.
                if (Rigidbody2D.velocity.x > -0.5) {
                    if (Rigidbody2D.velocity.sqrMagnitude < 5f) {
                        float endLevel = 0.75f;
                        float currentLevel = 0;
                        float step = 0.01f;
                        // Backward force ramps by 0.01 per frame up to 0.75, about 75 frames. The
                        // ramp is cut short as soon as the way ahead is clear.
                        while (currentLevel < endLevel) {
                            Rigidbody2D.AddForce(-Vector2.right * currentLevel);
                            
                            currentLevel += step;
                            
                            // Interruptions
                            if (ClosestHitAhead == null) {
                                State = CarState.Accelerating;
                            }
                            
                            yield return null;
                        }
                    }
                }
                
                // Interruptions
                if (ClosestHitAhead == null) {
                    State = CarState.Accelerating;
                }
                
                yield return null;
            }
        }
        
        protected IEnumerator PauseCoroutine() {
            Rigidbody2D backWheel = Transform.Find("BackWheel").GetComponent<Rigidbody2D>();
            float increment = 75f;
            // Spins the back wheel 75 more in the negative direction every frame until the body
            // mesh is off every camera. Only then does it brake, without honking.
            while (CarBodyMeshRenderer.isVisible) {
                backWheel.angularVelocity -= increment;
                yield return null;
            }
            
            // Started by name, so a later UpdateState's StopCoroutine("Brake") also stops this
            // pause brake.
            StartCoroutine("Brake", true);
        }
        
        protected void UpdateWrap() {
            if (CameraTransform && Rigidbody2D) {
                // Find direction
                float dx = CameraTransform.position.x - Rigidbody2D.position.x;
                float width = Game.WidthInMeters;
                
                // Check to see if we are in the "skip" region and position the meshes accordingly
                if (Mathf.Abs(dx) > width * 0.5f) {
                    // Bump the car over to the other side
                    Vector3 position = Rigidbody2D.position;
                    position.x += width * Mathf.Sign(dx);
                    position.z = Transform.position.z;
                    
                    // The body and the transform are both moved so that physics and rendering
                    // agree within the same frame.
                    Rigidbody2D.position = position;
                    Transform.position = position;
                }
            }
        }
        
        protected void WatchForCollisions() {
            ClosestHitAhead = FindClosestColliderAhead();
        }
        
        protected RaycastHit2D? FindClosestColliderAhead() {
            float distance = 0.75f;
            float width = 0.1f;
            
            Vector3 start;
            Vector3 end;
            
            // The second cast is made one width over, on the far side of the scene camera. This
            // lets an obstacle just across the wrap seam be seen.
            float wrapOffset = Transform.position.x > SceneCamera.Transform.position.x ? -Game.WidthInMeters : Game.WidthInMeters;
            Vector3 oppositePosition = Transform.position;
            
            // The cast starts 0.1 in front of the car's origin and reaches 0.75 further right.
            // Cars only look in the +x direction.
            start = Transform.position + Vector3.right * width;
            end = new Vector3(start.x + distance, start.y, start.z);
            oppositePosition = new Vector3(oppositePosition.x + wrapOffset + width, oppositePosition.y, oppositePosition.z);
            Vector3 oppositeEnd = new Vector3(oppositePosition.x + distance, oppositePosition.y, oppositePosition.z);
            
            RaycastHit2D[] hits = Physics2D.LinecastAll(start, end, ObstacleMask.Value);
            RaycastHit2D[] oppositeHits = Physics2D.LinecastAll(oppositePosition, oppositeEnd, ObstacleMask.Value);
            
            Debug.DrawLine(start, end, Color.red);
            Debug.DrawLine(oppositePosition, oppositeEnd, Color.green);
            
            // Starts at infinite distance, so the first real hit from either cast replaces it. A
            // default hit has no collider, which is how "nothing found" is detected.
            RaycastHit2D closestHit = new RaycastHit2D();
            closestHit.distance = float.PositiveInfinity;
            
            foreach (RaycastHit2D hit in hits) {
                if (hit.distance < closestHit.distance) {
                    closestHit = hit;
                }
            }
            
            foreach (RaycastHit2D hit in oppositeHits) {
                if (hit.distance < closestHit.distance) {
                    closestHit = hit;
                }
            }
            
            return closestHit.collider == null ? (RaycastHit2D?) null : closestHit;
        }
        
        protected void Honk() {
			float honkLimitTime = 3;
			float elapsed = Time.time - LastHonkTime;

            // LastHonkTime starts at 0, so no car honks until Time.time passes 3. After that, each
            // car honks at most once every 3 s, and only while its body is visible.
            bool canHonk = CarBodyMeshRenderer.isVisible && elapsed > honkLimitTime;

            if (canHonk) {
                AudioSource.Play();
                LastHonkTime = Time.time;
            }
        }
        
        protected void Bounce() {
            // Applies one frame of downward force with magnitude 30.
            Rigidbody2D.AddForce(-Vector2.up * 30);
        }
    }
}
