/*
 * IPowered object that shows its mesh renderer when power is on and hides it when power is off.
 * The transform and the renderer are each looked up once and cached.
 */
using UnityEngine;

namespace App.Game.Environment {
  public class PowerOutageBulb : MonoBehaviour, IPowered {
    // Cached
    [System.NonSerialized]
    protected MeshRenderer m_MeshRenderer;
    
    // Cached
    [System.NonSerialized]
    protected Transform m_Transform;
    protected Transform Transform {
      get {
        m_Transform = m_Transform ?? GetComponent<Transform>();
        return m_Transform;
      }
    }
    protected MeshRenderer MeshRenderer {
      get {
        // The renderer is taken from the same object, reached through the cached transform.
        m_MeshRenderer = m_MeshRenderer ?? Transform.GetComponent<MeshRenderer>();
        return m_MeshRenderer;
      }
    }
    
    // Public
    public void PowerOn() {
      MeshRenderer.enabled = true;
    }
    public void PowerOff() {
      MeshRenderer.enabled = false;
    }
    
  }
}
