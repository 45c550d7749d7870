/*
 * Places the camera every LateUpdate according to State. In Player mode it follows the player,
 * clamped vertically to the game bounds and held back by a dead zone while the player drags; in
 * Other mode it follows m_OtherTransform almost rigidly. Snap, Trap, Release, ReleaseEarly and
 * Idle switch the mode and reset the shared current, target and velocity fields. Snap animates a
 * hidden "CameraSnap" object that Other mode then follows. Start has to run before the other
 * methods, because it sets the player and camera references they use.
 */
using System;
using App.Game.Actions.Portals;
using App.Game.Players;
using UnityEngine;
using System.Collections;

namespace App.Game.Cameras
{
    public class CameraController : MonoBehaviour
    {
        private Camera m_Camera;
        private Transform m_CameraTransform;
        private Transform m_OtherTransform;
        private PlayerController m_PlayerController;
        private Transform m_PlayerTransform;
        /// <summary>
        /// m_PositionCurrent is what LateUpdate writes to the transform; m_PositionVelocity is
        /// SmoothDamp's running velocity and is reset to zero whenever the position jumps, so no
        /// earlier speed carries over.
        /// </summary>
        private Vector3 m_PositionCurrent;
        private Vector3 m_PositionTarget;
        private Vector3 m_PositionVelocity;
        /// <summary>
        /// Created on the first non-instant Snap and destroyed in OnDisable.
        /// </summary>
        private Transform m_SnapTransform;
        private Coroutine m_SnapCoroutine;
        private CameraState m_State;

        public Camera Camera
        {
            get
            {
                m_Camera = m_Camera ?? this.GetComponentInChildren<Camera>();
                return m_Camera;
            }
        }

        /// <summary>
        /// While the player drags, the larger screen distance (player center or player target to
        /// camera center) becomes a 0..1 multiplier. With Screen.height 800, the threshold is 100
        /// and the span is 400, so a distance of 250 gives (250-100)/(400-100) = 0.5; anything up
        /// to 100 gives 0 and the camera holds still. The m_Camera field is read directly, so Start
        /// must already have set it.
        /// </summary>
        public float DeadZoneMultiplier
        {
            get
            {
                if (m_State == CameraState.Player && m_PlayerController.IsDragging)
                {
                    var playerColliderBounds = m_PlayerController.GetComponent<Collider>().bounds;
                    // The camera point is projected at the player's depth so that both screen
                    // points share the same depth.
                    var positionCamera2 = (Vector2) m_Camera.WorldToScreenPoint(new Vector3(m_CameraTransform.position.x, m_CameraTransform.position.y, playerColliderBounds.center.z));
                    var positionPlayer2 = (Vector2) m_Camera.WorldToScreenPoint(playerColliderBounds.center);
                    var target2 = (Vector2) m_Camera.WorldToScreenPoint(m_PlayerController.PositionTarget);
                    var distance = 0.0f;

                    // calculate distance between center of player and camera
                    distance = Mathf.Max(distance, (positionPlayer2 - positionCamera2).magnitude);
                    // calculate distance between destination of player and camera
                    distance = Mathf.Max(distance, (target2 - positionCamera2).magnitude);

                    var height = Screen.height * 0.5f;
                    var thresholdMax = Screen.height * 0.125f;
                    return Mathf.Clamp((distance - thresholdMax) / (height - thresholdMax), 0.0f, 1.0f);
                }
                return 1.0f;
            }
        }

        public CameraState State
        {
            get { return m_State; }
        }

        public void Idle()
        {
            m_OtherTransform = null;
            m_State = CameraState.Idle;
        }

        /// <summary>
        /// The duration is distance divided by speed, then capped. A non-portal distance of 1.5
        /// takes 0.5 s, while a distance of 6 would take 2 s and is capped at 1. A portal distance
        /// of 4 takes 2 s, while 10 is capped at 2.5. A near-zero duration jumps at once and calls
        /// the handler immediately.
        /// </summary>
        public void Snap(CameraBlocking blocking, Action completionHandler)
        {
            var isPortal = blocking.GetComponentInParent<PortalController>() != null;
            var wrappedPosition = CalculateWrappedPosition(blocking.InPosition);
            var snapSpeed = isPortal ? 2f : 3f;
            var magnitude = (wrappedPosition - m_PositionCurrent).magnitude;
            var duration = Mathf.Min(magnitude / snapSpeed, isPortal ? 2.5f : 1f);
            if (Mathf.Approximately(duration, 0.0f))
            {
                m_State = CameraState.Idle;
                m_PositionCurrent = wrappedPosition;
                m_PositionTarget = wrappedPosition;
                m_PositionVelocity = Vector3.zero;
                m_CameraTransform.position = wrappedPosition;
                m_OtherTransform = null;
                if (completionHandler != null)
                {
                    completionHandler();
                }
            }
            else
            {
                if (m_SnapTransform == null)
                {
                    var snapGameObject = new GameObject();
                    snapGameObject.hideFlags = HideFlags.DontSave;
                    snapGameObject.name = "CameraSnap";
                    m_SnapTransform = snapGameObject.GetComponent<Transform>();
                    m_SnapTransform.position = m_PositionCurrent;
                }

                m_State = CameraState.Other;
                m_OtherTransform = m_SnapTransform;
                var easingMode = isPortal ? 1 : 0;
                // Stopping an earlier snap also drops its completion handler, which never runs.
                if (m_SnapCoroutine != null)
                {
                    StopCoroutine(m_SnapCoroutine);
                }
                m_SnapCoroutine = StartCoroutine(SnapCoroutine(m_PositionCurrent, wrappedPosition, duration, easingMode, completionHandler));
            }
            // LateUpdate is called directly so the camera transform is updated during this call
            // rather than on the next frame.
            LateUpdate();
        }

        /// <summary>
        /// The hidden snap object is moved along an eased path; the camera reaches it only through
        /// LateUpdate's Other mode. The handler runs on the frame after the last sample.
        /// </summary>
        private IEnumerator SnapCoroutine(Vector3 fromPosition, Vector3 toPosition, float duration, int easingMode, Action completionHandler)
        {
            var elapsed = 0f;
            while (elapsed < duration)
            {
                if (m_SnapTransform != null)
                {
                    // default easeinout with cubic
                    if(easingMode == 1)
                    {
                        m_SnapTransform.position = SagoEasing.Exponential.EaseInOut(fromPosition, toPosition, Mathf.Clamp(elapsed / duration, 0f, 1f));
                    }
                    else
                    {
                        m_SnapTransform.position = SagoEasing.Cubic.EaseInOut(fromPosition, toPosition, Mathf.Clamp(elapsed / duration, 0f, 1f));
                    }
                }

                elapsed += Time.deltaTime;
                yield return null;
            }
            if (completionHandler != null)
            {
                completionHandler();
            }
        }

        /// <summary>
        /// Jumps straight to the blocking's In position without wrapping. With a tracking present,
        /// the tracking is placed at the In position and its animation is restarted from the
        /// beginning, and Other mode then follows it along the animated path.
        /// </summary>
        public void Trap(CameraBlocking blocking)
        {
            m_PositionCurrent = blocking.InPosition;
            m_PositionTarget = blocking.InPosition;
            m_PositionVelocity = Vector3.zero;
            m_CameraTransform.position = m_PositionCurrent;
            if (blocking.Tracking == null)
            {
                m_State = CameraState.Idle;
                m_OtherTransform = null;
            }
            else
            {
                m_State = CameraState.Other;
                m_OtherTransform = blocking.Tracking.GetComponent<Transform>();
                blocking.Tracking.GetComponent<Transform>().position = blocking.InPosition;
                if (blocking.Tracking.GetComponent<Animation>() != null)
                {
                    blocking.Tracking.GetComponent<Animation>().Rewind();
                    blocking.Tracking.GetComponent<Animation>().Play();
                }
            }
        }

        /// <summary>
        /// Jumps to the Out position and hands control back to player following.
        /// </summary>
        public void Release(CameraBlocking blocking)
        {
            m_PositionCurrent = blocking.OutPosition;
            m_PositionTarget = blocking.OutPosition;
            m_PositionVelocity = Vector3.zero;
            m_CameraTransform.position = blocking.OutPosition;
            m_OtherTransform = null;
            m_State = CameraState.Player;
        }

        /// <summary>
        /// Keeps the camera wherever it is now and hands it back to player following, clearing the
        /// velocity so the follow starts from rest.
        /// </summary>
        public void ReleaseEarly(CameraBlocking blocking)
        {
            m_PositionCurrent = m_CameraTransform.position;
            m_PositionTarget = m_CameraTransform.position;
            m_PositionVelocity = Vector3.zero;
            m_OtherTransform = null;
            m_State = CameraState.Player;
        }

        public void Shake(float amount, float duration)
        {
            StartCoroutine(ShakeAsync(amount, duration));
        }

        /// <summary>
        /// Both the current and target positions shift by dx world widths and dy world heights, so
        /// the follow offset stays the same and SmoothDamp sees no jump; for dx = 1 with width W,
        /// current.x becomes current.x + W.
        /// </summary>
        public void Wrap(int dx, int dy)
        {
            var wrappedPosition = CalculateWrappedPosition(dx, dy);
            var wrapOffset = wrappedPosition - m_PositionCurrent;

            m_PositionCurrent = m_PositionCurrent + wrapOffset;
            m_PositionTarget = m_PositionTarget + wrapOffset;
            m_CameraTransform.position = wrappedPosition;
        }

        public void OnDisable()
        {
            if (m_SnapTransform)
            {
                Destroy(m_SnapTransform.gameObject);
                m_SnapTransform = null;
            }
        }

        public void Start()
        {
            m_OtherTransform = null;
            m_PlayerController = GetComponentInParent<GameController>().PlayerController;
            m_PlayerTransform = m_PlayerController.GetComponent<Transform>();
            // The fixed depth of -7.5 matches the z that CameraBlocking gives the markers it
            // creates.
            m_PositionCurrent = new Vector3(m_PlayerTransform.position.x, m_PlayerTransform.position.y, -7.5f);
            m_PositionTarget = m_PositionCurrent;
            m_PositionVelocity = Vector3.zero;
            m_State = CameraState.Player;
            m_Camera = this.GetComponentInChildren<Camera>();
            m_Camera.backgroundColor = new Color32(147, 83, 159, 255);
            m_Camera.clearFlags = CameraClearFlags.SolidColor;
            m_Camera.transparencySortMode = TransparencySortMode.Orthographic;
            m_CameraTransform = GetComponent<Transform>();
            m_CameraTransform.position = m_PositionCurrent;
        }

        /// <summary>
        /// In Idle mode, or in Other mode with no transform to follow, neither branch runs and the
        /// camera stays where it is.
        /// </summary>
        public void LateUpdate()
        {
            if(m_State == CameraState.Player)
            {
                m_PositionTarget = ClampPosition(m_PlayerController.GetComponent<Transform>().position);
                m_PositionTarget.z = -7.5f;
                var deadZoneMultiplier = DeadZoneMultiplier;
                var smoothTime = 0.2f;
                var offset = m_PositionTarget - m_PositionCurrent;
                // The camera aims only a fraction of the way to the target: with a multiplier of
                // 0.5 and an offset of 2, it aims 1 unit ahead; SmoothDamp then eases toward that
                // point over about 0.2 s.
                var target = m_PositionCurrent + offset * deadZoneMultiplier;

                m_PositionCurrent = Vector3.SmoothDamp(m_PositionCurrent, target, ref m_PositionVelocity, smoothTime);
            }
            if (m_State == CameraState.Other && m_OtherTransform != null)
            {
                m_PositionTarget = m_OtherTransform.position;
                // As in CameraBlocking, z is forced to be non-positive.
                m_PositionTarget.z = -Mathf.Abs(m_PositionTarget.z);

                // A smoothTime this small makes the camera land almost exactly on the followed
                // transform each frame.
                var smoothTime = 0.001f;
                m_PositionCurrent = Vector3.SmoothDamp(m_PositionCurrent, m_PositionTarget, ref m_PositionVelocity, smoothTime);
            }
            m_CameraTransform.position = m_PositionCurrent;
        }

        public Vector3 CalculateWrappedPosition(int dx, int dy)
        {
            var offset = new Vector3(Game.WidthInMeters * dx, Game.HeightInMeters * dy, 0.0f);
            return m_PositionCurrent + offset;
        }

        /// <summary>
        /// Picks the copy of the position nearest the camera across the wrap, shifting by at most
        /// one width and one height. With width 20, current.x 2 and position.x 17, the offset 15
        /// exceeds 10, so x becomes 17 - 20 = -3.
        /// </summary>
        private Vector3 CalculateWrappedPosition(Vector3 position)
        {
            var offset = position - m_PositionCurrent;
            if (Mathf.Abs(offset.x) > Game.WidthInMeters * 0.5f)
            {
                position.x -= Mathf.Abs(Game.WidthInMeters) * ((offset.x < 0) ? -1 : 1);
            }
            if (Mathf.Abs(offset.y) > Game.HeightInMeters * 0.5f)
            {
                position.y -= Mathf.Abs(Game.HeightInMeters) * ((offset.y < 0) ? -1 : 1);
            }
            return position;
        }

        /// <summary>
        /// Measures the visible half-size on the z = 0 plane, then clamps y so the view stays
        /// inside Game.BoundsInMeters. With bounds y -10..10 and extents.y 4, y is kept within
        /// -6..6. The x value is not clamped.
        /// </summary>
        private Vector3 ClampPosition(Vector3 position)
        {
            var transform = GetComponent<Transform>();
            var camera = Camera;
            var boundsOnZeroPlane = new Bounds
            {
                min = camera.ScreenToWorldPoint(new Vector3(0, 0, 0 - transform.position.z)),
                max = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0 - transform.position.z)),
            };
            var newPosition = position;
            newPosition.y = Mathf.Max(newPosition.y, Game.BoundsInMeters.min.y + boundsOnZeroPlane.extents.y);
            newPosition.y = Mathf.Min(newPosition.y, Game.BoundsInMeters.max.y - boundsOnZeroPlane.extents.y);
            newPosition.z = transform.position.z;
            return newPosition;
        }

        /// <summary>
        /// Each frame flips the roll direction and picks a random direction for the offset, with
        /// both amounts easing toward zero. An amount of 2 starts at 0.2 units and 5 degrees. Only
        /// the Camera component's local transform moves, so the shake adds to the root position
        /// that LateUpdate sets.
        /// </summary>
        private IEnumerator ShakeAsync(float amount, float duration)
        {
            float elapsed = 0;
            float distance = 0.1f * amount;
            float rotation = 2.5f * amount;
            int sign = 1;
            Transform transform = this.Camera.GetComponent<Transform>();

            while(elapsed < duration)
            {
                float t = Mathf.Clamp(elapsed / duration, 0.0f, 1.0f); 
                sign *= -1;
                float degrees = SagoEasing.Cubic.EaseOut(rotation, 0f, t) * sign;
                transform.localEulerAngles = Vector3.forward * degrees;
                
                float radians = UnityEngine.Random.Range(0, 360f) * Mathf.Deg2Rad;
                transform.localPosition = new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0f) * SagoEasing.Cubic.EaseOut(distance, 0f, t);
                elapsed += Time.deltaTime;
                yield return null;
            }

            // Reset local euler angles and position
            transform.localEulerAngles = Vector3.zero;
            transform.localPosition = Vector3.zero;
            yield break;
        }
    }
}
