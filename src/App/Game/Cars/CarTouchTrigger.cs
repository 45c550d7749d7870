/*
 * Lets a touch on a car make it honk and bounce. On Awake it sets itself as the TouchTrigger's
 * delegate, and only a touch beginning acts, by calling HonkAndBounce on the Car found in its
 * parents.
 */
using Touch = PelneTra.Touch;
using UnityEngine;

using App.Game;
using App.Game.Triggers;

namespace App.Game.Cars {
    public class CarTouchTrigger : MonoBehaviour, ITouchTriggerDelegate {
        #region ITouchTriggerDelegate
        /// <summary>
        /// Honk still respects the car's visibility and its 3 s limit, but Bounce always happens.
        /// </summary>
        public bool OnTouchBegan(TouchTrigger trigger, Touch touch) {
            Car.HonkAndBounce();
            return true;
        }
        
        public void OnTouchMoved(TouchTrigger trigger, Touch touch) {
            // N/A
        }
        
        public void OnTouchEnded(TouchTrigger trigger, Touch touch) {
            // N/A
        }
        
        public void OnTouchCancelled(TouchTrigger trigger, Touch touch) {
            // N/A
        }
        #endregion

        protected TouchTrigger TouchTrigger {
            get {
                m_TouchTrigger = m_TouchTrigger ?? GetComponent<TouchTrigger>();
                return m_TouchTrigger;
            }
        }
        [System.NonSerialized]
        protected TouchTrigger m_TouchTrigger;
        
        protected Car Car {
            get {
                m_Car = m_Car ?? GetComponentInParent<Car>();
                return m_Car;
            }
        }
        [System.NonSerialized]
        protected Car m_Car;

        protected void Awake() {
            // Without this assignment, the TouchTrigger on this object has no delegate set by this
            // class, and car touches would not call HonkAndBounce.
            TouchTrigger.Delegate = this;
        }
    }
}
