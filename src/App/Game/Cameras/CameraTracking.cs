/*
 * Marks an animated path for the camera. CameraBlocking samples its clip to find the In and Out
 * positions, and CameraController.Trap makes it the follow target in Other mode. Awake poses it at
 * the clip's first frame, and ExecuteInEditMode makes that happen in the editor too. Time only
 * stores the serialized _time value.
 */
using System;
using UnityEngine;

namespace App.Game.Cameras
{
    [RequireComponent(typeof(Animation))]
    [ExecuteInEditMode]
    public class CameraTracking : MonoBehaviour
    {
        [NonSerialized]
        protected Transform m_CameraTransform;
        [NonSerialized]
        protected Transform m_Transform;

        [SerializeField]
        private float _time;

        public Transform CameraTransform
        {
            get
            {
                if (m_CameraTransform == null)
                {
                    // This lookup needs a GameController in a parent, with a CameraController
                    // assigned.
                    m_CameraTransform = GetComponentInParent<GameController>().CameraController.GetComponent<Transform>();
                }
                return m_CameraTransform;
            }
        }

        public Transform Transform
        {
            get
            {
                if (m_Transform == null)
                {
                    m_Transform = GetComponent<Transform>();
                }
                return m_Transform;
            }
        }

        public float Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
            }
        }

        public void Awake()
        {
            // find animation
            var animation = GetComponent<Animation>();
            if (animation == null)
            {
                return;
            }

            // find clip
            var clip = animation.clip;
            if (clip == null || clip.length == 0)
            {
                return;
            }

            // set sample position of clip to beginning
            var state = animation[clip.name];
            state.enabled = true;
            state.weight = 1.0f;
            // Setting normalized time 0 and sampling puts the object at the clip's first keyframe
            // before anything plays it.
            state.normalizedTime = 0.0f;
            animation.Sample();
        }

        public void Update()
        {
        }
    }
}
