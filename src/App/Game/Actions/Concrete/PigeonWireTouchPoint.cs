/*
 * Lets the user grab one wire joint and drag it, and tells the drawer above it when the drag goes
 * too far. OnTouchBegan sets IsBeingTouched and stores the offset from this point to the touch's
 * world position, so the grab does not jump. OnTouchMoved keeps that offset while it moves the
 * point, and PigeonWireDrawer reads IsBeingTouched each step to let the point drive the wire.
 * Ending or cancelling the touch clears both.
 */
using System;
using PelneTra;
using IxneTro;
using UnityEngine;
using App.Game.Triggers;
using Touch = PelneTra.Touch;

namespace App.Game.Actions.Concrete
{
    public class PigeonWireTouchPoint : MonoBehaviour, ITouchTriggerDelegate
    {
        /// <summary>
        /// Past 140 pixels of reported touch movement, the grab is dropped and the wire's
        /// over-stretch response fires.
        /// </summary>
        const float MaxStretch = 140;

        public bool IsBeingTouched;

        [NonSerialized]
        protected Transform m_Transform;
        public Transform Transform
        {
            get
            {
                m_Transform = m_Transform ?? this.GetComponent<Transform>();
                return m_Transform;
            }
        }

        public Vector3? Offset { get; set; }
        /// <summary>
        /// Occupancy flag read and set by the spawner and by landing or departing pigeons.
        /// </summary>
        public bool IsPigeonsPerch { get; set; }

        [NonSerialized]
        protected TouchTrigger m_TouchTrigger;
        protected TouchTrigger TouchTrigger
        {
            get
            {
                m_TouchTrigger = m_TouchTrigger ?? this.GetComponent<TouchTrigger>();
                return m_TouchTrigger;
            }
        }

        [NonSerialized]
        protected Camera m_Camera;
        protected Camera Camera
        {
            get
            {
                m_Camera = m_Camera ?? this.Transform.root.Find("Contents/CameraController/Camera").GetComponent<Camera>();
                return m_Camera;
            }
        }

        [NonSerialized]
        protected PigeonWireDrawer m_PigeonWireDrawer;
        protected PigeonWireDrawer PigeonWireDrawer
        {
            get
            {
                m_PigeonWireDrawer = m_PigeonWireDrawer ?? this.GetComponentInParent<PigeonWireDrawer>();
                return m_PigeonWireDrawer;
            }
        }

        [NonSerialized]
        protected Transform m_CameraTransform;
        protected Transform CameraTransform
        {
            get
            {
                m_CameraTransform = m_CameraTransform ?? this.Camera.GetComponent<Transform>();
                return m_CameraTransform;
            }
        }

        public bool OnTouchBegan(TouchTrigger trigger, Touch touch)
        {
            this.IsBeingTouched = true;

            var touchScreenPosition = touch.Position;
            // The depth passed to ScreenToWorldPoint is the camera's distance to z 0, so a camera
            // looking along z maps the touch onto the wire's plane. Example: a camera at z -10
            // gives depth 10.
            var absoluteDistanceFromCam = Mathf.Abs(CameraTransform.position.z);
            var touchWorldPosition = this.Camera.ScreenToWorldPoint(
                    new Vector3(touchScreenPosition.x, touchScreenPosition.y, absoluteDistanceFromCam)
                );
            this.Offset = touchWorldPosition - this.Transform.position;

            return true;
        }
        public void OnTouchMoved(TouchTrigger trigger, Touch touch)
        {
            if (IsBeingTouched == false) return;

            // Clearing IsBeingTouched first makes later moves of this touch return early, and the
            // drawer's next step lets the point follow the wire again.
            if (touch.DistanceMovedInPixels > MaxStretch)
            {
                this.IsBeingTouched = false;
                this.PigeonWireDrawer.StretchedPassedLimit();
            }
            else
            {
                var touchScreenPosition = touch.Position;
                var absoluteDistanceFromCam = Mathf.Abs(CameraTransform.position.z);
                var touchWorldPosition = this.Camera.ScreenToWorldPoint(
                        new Vector3(touchScreenPosition.x, touchScreenPosition.y, absoluteDistanceFromCam)
                    );
                this.Transform.position = touchWorldPosition - this.Offset.Value;
            }
        }
        public void OnTouchEnded(TouchTrigger trigger, Touch touch)
        {
            this.IsBeingTouched = false;
            this.Offset = null;
        }
        public void OnTouchCancelled(TouchTrigger trigger, Touch touch)
        {
            this.IsBeingTouched = false;
            this.Offset = null;
        }

        protected void Start()
        {
            // Needed so the TouchTrigger added beside this component forwards its touches here.
            this.TouchTrigger.Delegate = this;
        }
    }
}
