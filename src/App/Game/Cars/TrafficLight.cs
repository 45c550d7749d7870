/*
 * Cycles a traffic light through green, yellow and red. It shows one lamp renderer at a time and
 * toggles a BoxCollider2D that is enabled only from red onward. A single coroutine started in
 * Awake loops forever, advancing State after each timed wait.
 */
using UnityEngine;
using System.Collections;

namespace App.Game.Cars {
    public class TrafficLight : MonoBehaviour {
        public enum TrafficLightState {
            Green,
            Yellow,
            Red,
        }

        protected TrafficLightState State {
            get;
            set;
        }
        [System.NonSerialized]
        protected TrafficLightState m_State;

        public Transform Transform {
            get {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        [System.NonSerialized]
        protected Transform m_Transform;

        protected BoxCollider2D BoxCollider2D {
            get {
                m_BoxCollider2D = m_BoxCollider2D ?? GetComponent<BoxCollider2D>();
                return m_BoxCollider2D;
            }
        }
        [System.NonSerialized]
        protected BoxCollider2D m_BoxCollider2D;

        protected MeshFilter MeshFilter {
            get {
                m_MeshFilter = m_MeshFilter ?? GetComponent<MeshFilter>();
                return m_MeshFilter;
            }
        }
        [System.NonSerialized]
        protected MeshFilter m_MeshFilter;

        [SerializeField]
        protected MeshRenderer m_GreenLight;

        [SerializeField]
        protected MeshRenderer m_YellowLight;

        [SerializeField]
        protected MeshRenderer m_RedLight;

        [SerializeField]
        protected bool m_DebugAlwaysRed = false;
        
        /// <summary>
        /// One full cycle takes 5 + 2 + 5 = 12 s. The three ifs run in sequence, so each pass
        /// through the outer loop covers all three phases.
        /// </summary>
        protected IEnumerator CycleLight() {
            float greenLightTime = 5f;
            float yellowLightTime = 2f;
            float redLightTime = 5f;
            
            while (true) {
                if (State == TrafficLightState.Green) {
                    m_GreenLight.enabled = true;
                    m_YellowLight.enabled = false;
                    m_RedLight.enabled = false;
                    
                    // Green turns the collider off. Yellow leaves it as it is, so it stays off
                    // until red.
                    BoxCollider2D.enabled = false;
                    
                    yield return new WaitForSeconds(greenLightTime);
                    State = TrafficLightState.Yellow;
                }
                
                if (State == TrafficLightState.Yellow) {
                    m_GreenLight.enabled = false;
                    m_YellowLight.enabled = true;
                    m_RedLight.enabled = false;
                    
                    yield return new WaitForSeconds(yellowLightTime);
                    State = TrafficLightState.Red;
                }
                
                if (State == TrafficLightState.Red) {
                    m_GreenLight.enabled = false;
                    m_YellowLight.enabled = false;
                    m_RedLight.enabled = true;
                    
                    // The collider is only enabled during red. This is the phase in which the
                    // light can stand in the way of anything that casts against it.
                    BoxCollider2D.enabled = true;
                    
                    yield return new WaitForSeconds(redLightTime);
                    State = TrafficLightState.Green;
                }
            }
        }

        protected void Awake() {
            State = TrafficLightState.Green;

            // When m_DebugAlwaysRed is set, no cycle runs. The lamps and collider then keep
            // whatever state the scene gives them.
            if (!m_DebugAlwaysRed) {
                StartCoroutine(CycleLight());
            }
        }
    }
}
