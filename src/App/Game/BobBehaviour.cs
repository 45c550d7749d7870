/*
 * Bobs the object up and down on a sine wave around the Y it had at Awake, writing each frame
 * through the Wrap component; Start begins the loop and Play/Stop start or stop the "Bob"
 * coroutine by name.
 */
using UnityEngine;
using System.Collections;
using System;

namespace App.Game
{
    public class BobBehaviour : MonoBehaviour
    {
        [NonSerialized]
        protected Transform m_Transform;
        
        [NonSerialized]
        protected Wrap m_Wrap;
        
        protected float StartY { get; set; }

        public void Play()
        {
            StartCoroutine("Bob");
        }

        public void Stop()
        {
            StopCoroutine("Bob");
        }

        protected void Awake()
        {
            // Cache start Y position
            StartY = Transform.position.y;
        }

        protected void Start()
        {
            Play();
        }

        protected IEnumerator Bob()
        {
            while (true)
            {
                // Mathf.Sin spans -1..1, so the offset stays within ±0.25 of StartY and repeats
                // about every 6.28 seconds of game time.
                var height = Mathf.Sin(Time.time) * 0.25f;
                var p = Wrap.Position;
                p.y = StartY + height;

                // Apply new bobbing position
                Wrap.Position = p;

                yield return null;
            }
        }

        protected Transform Transform
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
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
    }

}
