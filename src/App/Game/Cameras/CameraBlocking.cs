/*
 * Keeps two marker children, "CameraIn" and "CameraOut", plus a "CameraTracking" child under this
 * object, creating any that are missing. Setup, run from Awake, finds or creates all three and
 * then samples the tracking child's animation clip at its first and last frame to place the In and
 * Out markers. CameraController reads InPosition, OutPosition and Tracking when it snaps, traps or
 * releases the camera at this blocking.
 */
using UnityEngine;
using System;

namespace App.Game.Cameras
{
    public class CameraBlocking : MonoBehaviour
    {
        public Vector3 InPosition
        {
            get
            {
                var p = InTransform.position;
                // A positive z is negated, so a marker at z 7.5 reports -7.5; zero or negative z
                // is returned unchanged.
                p.z = p.z > 0 ? -p.z : p.z;
                return p;
            }
        }
        public Transform InTransform { get; protected set; }
        public Vector3 OutPosition
        {
            get
            {
                var p = OutTransform.position;
                p.z = p.z > 0 ? -p.z : p.z;
                return p;
            }
        }
        public Transform OutTransform { get; protected set; }
        public CameraTracking Tracking { get; protected set; }
        
        public void Awake()
        {
            Setup();
        }

        /// <summary>
        /// The markers must exist before FindInAndOutPositions writes their positions. A newly
        /// created tracking gets an Animation through CameraTracking's RequireComponent, but that
        /// Animation has no clip, so the sampling step returns early and the markers keep their
        /// created positions.
        /// </summary>
        public void Setup()
        {
            // Find blocking transforms
            InTransform = FindOrCreateTransform("CameraIn");
            OutTransform = FindOrCreateTransform("CameraOut");

            // Find tracking transform
            Tracking = FindOrCreateTracking("CameraTracking");

            // Setup in/out based on tracking animation
            FindInAndOutPositions();
        }

        /// <summary>
        /// playAutomatically is turned off so the clip does not run on its own;
        /// CameraController.Trap rewinds and plays it.
        /// </summary>
        CameraTracking CreateTracking(String name)
        {
            // Create new game object
            var gameObject = new GameObject();
            gameObject.name = name;

            // Get transform
            var transform = gameObject.GetComponent<Transform>();

            // Setup transform
            transform.parent = GetComponent<Transform>();
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            // The position is set in world space after parenting, so the marker sits at this
            // object's x and y at the fixed world depth of -7.5.
            transform.position = new Vector3(GetComponent<Transform>().position.x, GetComponent<Transform>().position.y, -7.5f);

            // Add behaviour
            var behaviour = gameObject.AddComponent<CameraTracking>();

            // Get animation component
            var animation = behaviour.GetComponent<Animation>();
            if (animation != null)
            {
                // Disable play automatically
                animation.playAutomatically = false;
            }

            // Return tracking
            return behaviour;
        }

        /// <summary>
        /// Same placement as CreateTracking, but with a bare transform and no CameraTracking
        /// component.
        /// </summary>
        Transform CreateTransform(String name)
        {
            // Create new game object
            var gameObject = new GameObject();
            gameObject.name = name;

            // Get transform
            var transform = gameObject.GetComponent<Transform>();

            // Setup transform
            transform.parent = GetComponent<Transform>();
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            transform.position = new Vector3(GetComponent<Transform>().position.x, GetComponent<Transform>().position.y, -7.5f);

            // Return track
            return transform;
        }

        CameraTracking FindTracking(String name)
        {
            var transform = FindTransform(name);
            // The Unity object's bool conversion is false for a missing transform, so null is
            // returned when no child has this name.
            return transform ? transform.GetComponent<CameraTracking>() : null;
        }

        Transform FindTransform(String name)
        {
            // Find with a plain name looks only at direct children of this object.
            return GetComponent<Transform>().Find(name);
        }

        CameraTracking FindOrCreateTracking(String name)
        {
            var tracking = FindTracking(name);
            if (tracking == null)
            {
                tracking = CreateTracking(name);
            }
            return tracking;
        }

        Transform FindOrCreateTransform(String name)
        {
            var transform = FindTransform(name);
            if (transform == null)
            {
                transform = CreateTransform(name);
            }

            return transform;
        }

        /// <summary>
        /// Searches the hierarchy for a CameraTracking again rather than using the Tracking
        /// property, and leaves both markers untouched when there is no tracking, no Animation, or
        /// no clip with a non-zero length.
        /// </summary>
        void FindInAndOutPositions()
        {
            // Find the tracking component
            var tracking = GetComponentInChildren<CameraTracking>();
            if (tracking == null)
            {
                return;
            }

            // Get animation component
            var animation = tracking.GetComponent<Animation>();
            if (animation == null)
            {
                return;
            }

            // Get clip
            var clip = animation.clip;
            if (clip == null || clip.length == 0.0f)
            {
                return;
            }

            // Get state for clip
            var state = animation[clip.name];
            // The state is enabled with full weight so that Sample applies this clip's pose to the
            // tracking transform.
            state.enabled = true;
            state.weight = 1.0f;

            
            // Calculate in position by seeking to the beginning of the animation
            state.normalizedTime = 0.0f;
            // Sample evaluates the pose at the chosen normalized time without advancing time, so
            // the tracking's world position at the start of the clip can be copied onto the In
            // marker.
            animation.Sample();
            InTransform.position = tracking.GetComponent<Transform>().position;
            
            // Calculate out position by seeking to the end of the animation
            state.normalizedTime = 1.0f;
            // The same tracking is then moved to the clip's end pose, and that position becomes
            // the Out marker.
            animation.Sample();
            OutTransform.position = tracking.GetComponent<Transform>().position;
        }
    }

}
