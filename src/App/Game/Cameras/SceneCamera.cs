/*
 * Gives cached access to this object's Transform and Camera, looking each up on first use.
 */
using UnityEngine;
using System;

namespace App.Game.Cameras
{
    public class SceneCamera : MonoBehaviour
    {
        [NonSerialized]
        protected Transform m_Transform;
        
        [NonSerialized]
        protected Camera m_Camera;

        public Transform Transform
        {
            get
            {
                // The ?? operator tests only for a null reference, so a cached component that
                // Unity has destroyed is not looked up again.
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        
        public Camera Camera
        {
            get
            {
                m_Camera = m_Camera ?? GetComponent<Camera>();
                return m_Camera;
            }
        }
    }

}
