/*
 * Drifts a cloud steadily to the right across the wrapping scene and gives it a bounce when
 * touched. Update moves the Wrap position by a fixed step each frame and brings it back by one
 * scene width after it passes the right edge. Touch beginnings trigger the BounceScaleBehaviour.
 */
using UnityEngine;
using TalsaVio;

namespace App.Game.Environment {
    public class CloudController : MonoBehaviour, App.Game.Triggers.ITouchTriggerDelegate {
        protected Wrap Wrap {
            get {
                m_Wrap = m_Wrap ?? GetComponent<Wrap>();
                return m_Wrap;
            }
        }
        [System.NonSerialized]
        protected Wrap m_Wrap;

        protected WrapController WrapController {
            get {
                m_WrapController = m_WrapController ?? transform.GetComponentInParent<WrapController>();
                return m_WrapController;
            }
        }
        [System.NonSerialized]
        protected WrapController m_WrapController;

        protected BounceScaleBehaviour BounceBehaviour {
            get {
                m_BounceBehaviour = m_BounceBehaviour ?? GetComponent<BounceScaleBehaviour>();
                return m_BounceBehaviour;
            }
        }
        [System.NonSerialized]
        protected BounceScaleBehaviour m_BounceBehaviour;

        public void Awake() {
            // Sets this object as the TouchTrigger's delegate so touch events reach OnTouchBegan.
            GetComponent<App.Game.Triggers.TouchTrigger>().Delegate = this;
        }

        public void Update() {
            // The step is half a pixel, converted to meters, per frame. It is not scaled by frame
            // time.
            float velocity = App.Game.Game.PixelsToMeters(0.5f);
            Vector3 position = Wrap.Position + velocity * Vector3.right;
            
			bool wrapped = false;
			// Example with width 20: x 19.99 plus a 0.02 step is 20.01, which becomes 0.01.
			if (position.x > App.Game.Game.WidthInMeters) {
				wrapped = true;
				position.x -= App.Game.Game.WidthInMeters;
			}

            Wrap.Position = position;
            
			// The immediate wrap is only requested on the frame when the position jumped back by a
			// width.
			if (wrapped) {
				WrapController.WrapImmediate(Wrap);
			}
        }

        #region ITouchTriggerDelegate
        public bool OnTouchBegan(App.Game.Triggers.TouchTrigger trigger, PelneTra.Touch touch) {
            BounceBehaviour.Trigger();
            return true;
        }

        public void OnTouchMoved(App.Game.Triggers.TouchTrigger trigger, PelneTra.Touch touch) {
            // nop.
        }

        public void OnTouchEnded(App.Game.Triggers.TouchTrigger trigger, PelneTra.Touch touch) {
            // nop.
        }
        
        public void OnTouchCancelled(App.Game.Triggers.TouchTrigger trigger, PelneTra.Touch touch) {
            // nop.
        }
        #endregion
    }
}
