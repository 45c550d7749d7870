/*
 * Every quarter second while the power is on, compares the player's height with a threshold
 * transform. When the player crosses it, asks the ambient light controller to switch to or from
 * underground lighting. IsUnderground remembers the last side, so each crossing triggers one
 * transition. The polling starts in Awake and loops without end.
 */
using SuperHero;
using UnityEngine;

namespace App.Game.Environment {
  public class UndergroundTransitionController : MonoBehaviour {
    // Dependencies
    [SerializeField]
    protected Transform m_TransitionThreshold;
    
    // Cached
    [System.NonSerialized]
    protected Transform m_PlayerTransform;
    protected Transform PlayerTransform {
      get {
        // Searches this object and its children for the player, unlike TrackingEye, which searches
        // from the root.
        m_PlayerTransform = m_PlayerTransform ?? GetComponentInChildren<App.Game.Players.PlayerController>().Transform;
        return m_PlayerTransform;
      }
    }
    
    // State
    protected bool IsUnderground { get; set; }
    
    // Cached
    [System.NonSerialized]
    protected AmbientLightController m_AmbientLightController;
    protected AmbientLightController AmbientLightController {
      get {
        m_AmbientLightController = m_AmbientLightController ?? GetComponent<AmbientLightController>();
        return m_AmbientLightController;
      }
    }
    
    // Cached
    [System.NonSerialized]
    protected PowerController m_PowerController;
    protected PowerController PowerController {
      get {
        // The PowerController must be on the same object.
        m_PowerController = m_PowerController ?? GetComponent<PowerController>();
        return m_PowerController;
      }
    }
    
    // Lifecycle
    void Awake() {
      StartCoroutine("CheckIfShouldTransition");
    }
    
    // Internal
    protected System.Collections.IEnumerator CheckIfShouldTransition() {
      while (true) {
        // While the power is off, no transition is made. IsUnderground keeps the old side, so a
        // crossing made during an outage is handled at the first poll after power returns.
        if (PowerController.IsPowerOn) {
          // The comparisons are strict, so a player exactly at the threshold height changes
          // nothing. Example with the threshold at y 0: at -1 the player goes underground, at 0
          // nothing happens, at 0.1 the player comes back.
          if (PlayerTransform.position.y < m_TransitionThreshold.position.y && !IsUnderground) {
            IsUnderground = true;
            AmbientLightController.TransitionToUnderground();
          }
          else if (PlayerTransform.position.y > m_TransitionThreshold.position.y && IsUnderground) {
            IsUnderground = false;
            AmbientLightController.TransitionFromUnderground();
          }
        }
        yield return new WaitForSeconds(0.25f);
      }
    }
  }
}
