using UnityEngine;
using System;
using System.Collections;
using App.Game.Players;
using SuperHero;

namespace App.Game.Audio
{
    public class UndergroundAudioTransitionController : MonoBehaviour
    {
        [SerializeField]
        protected Transform m_TransitionThreshold;
        
        [NonSerialized]
        protected Transform m_PlayerTransform;

        [NonSerialized]
        protected AmbientLightController m_AmbientLightController;

        [NonSerialized]
        protected AudioLowPassFilter m_AudioLowPassFilter;

        protected Transform PlayerTransform
        {
            get
            {
                // Assign the player transform if its unassigned
                m_PlayerTransform = m_PlayerTransform ?? transform
                    .parent
                    .GetComponentInChildren<PlayerController>()
                    .Transform;

                // Return player transform
                return m_PlayerTransform;
            }
        }
        protected Boolean IsUnderground { get; set; }

        protected AmbientLightController AmbientLightController
        {
            get
            {
                // Assign the AmbientLightController if its unassigned
                m_AmbientLightController = m_AmbientLightController ?? GetComponent<AmbientLightController>();
                return m_AmbientLightController;
            }
        }

        protected AudioLowPassFilter AudioLowPassFilter
        {
            get
            {
                // Assign the AudioLowPassFilter if its unassigned
                m_AudioLowPassFilter = m_AudioLowPassFilter ?? GetComponent<AudioLowPassFilter>();
                return m_AudioLowPassFilter;
            }
        }
        
        private void Awake()
        {
            // Start the coroutine for determining if the player has gone underground
            StartCoroutine("CheckIfShouldTransition");
        }

        protected IEnumerator CheckIfShouldTransition()
        {
            while(true)
            {
                // Entering underground
                if(PlayerTransform.position.y < m_TransitionThreshold.position.y && IsUnderground == false)
                {
                    IsUnderground = true;
                    
                    // Stop any transition
                    StopCoroutine("TransitionToUnderground");
                    StopCoroutine("TransitionFromUnderground");

                    // Start the fade-in process
                    // This will start the changes to go from surface to underground,
                    // like applying the lowpass filter
                    StartCoroutine("TransitionToUnderground");
                }
                // Exiting underground
                else if (PlayerTransform.position.y > m_TransitionThreshold.position.y && IsUnderground == true)
                {
                    IsUnderground = false;

                    // Stop any transition
                    StopCoroutine("TransitionToUnderground");
                    StopCoroutine("TransitionFromUnderground");

                    // Start the fade-out process
                    // This will start the changes to go back onto surface
                    // like removing the lowpass filter
                    StartCoroutine("TransitionFromUnderground");
                }

                // Lets wait a little bit before our next check
                yield return new WaitForSeconds(0.25f);
            }
        }

        protected IEnumerator TransitionToUnderground()
        {
            float duration = 0.5f;
            
            // Get the cutoff frequency currently
            float current = AudioLowPassFilter.cutoffFrequency;
            
            // 1000 is the target frequency underground
            float target = 1000f;
            float elapsed = 0;
            
            // Lets animate the cutoff frequency from the current value to 1000 hz
            while (elapsed < duration)
            {
                float t = elapsed / duration;
                float lerpedValue = Mathf.SmoothStep(current, target, t);

                AudioLowPassFilter.cutoffFrequency = lerpedValue;
                elapsed += Time.deltaTime;
                yield return null;
            }

            AudioLowPassFilter.cutoffFrequency = target;
        }

        protected IEnumerator TransitionFromUnderground()
        {
            float duration = 0.5f;
            
            // Get the cutoff frequency currently
            float current = AudioLowPassFilter.cutoffFrequency;
            
            // 5000 is the target frequency above ground
            float target = 5000f;
            float elapsed = 0;

            // Lets animate the cutoff frequency from the current value to 5000 hz
            while (elapsed < duration)
            {
                float t = elapsed / duration;
                float lerpedValue = Mathf.SmoothStep(current, target, t);

                AudioLowPassFilter.cutoffFrequency = lerpedValue;
                elapsed += Time.deltaTime;
                yield return null;
            }

            AudioLowPassFilter.cutoffFrequency = target;
        }
    }
}
