/*
 * Registers the IPowered component on its own game object with the nearest PowerController found
 * on itself or its parents, during Awake. When the object has no such component, it only logs a
 * message.
 */
using UnityEngine;

namespace App.Game.Environment {
  public class PowerObserver : MonoBehaviour {
    // Cached
    [System.NonSerialized]
    protected PowerController m_PowerController;
    protected PowerController PowerController {
      get {
        // GetComponentInParent checks this object first, then walks up the hierarchy.
        m_PowerController = m_PowerController ?? GetComponentInParent<PowerController>();
        return m_PowerController;
      }
    }
    
    // Cached
    [System.NonSerialized]
    protected IPowered m_PoweredComponent;
    protected IPowered PoweredComponent {
      get {
        // The as cast yields null when no component implements IPowered, which sends
        // RegisterWithPowerController to the log branch.
        m_PoweredComponent = m_PoweredComponent ?? GetComponent(typeof(IPowered)) as IPowered;
        return m_PoweredComponent;
      }
    }
    
    // Lifecycle
    void Awake() {
      RegisterWithPowerController();
    }
    
    // Internal
    protected void RegisterWithPowerController() {
      if (PoweredComponent != null) {
        PowerController.Register(PoweredComponent);
      }
      else {
        Debug.Log(name + " doesn't have a component implementing the IPowered interface!");
      }
    }
    
  }
}
