/*
 * Every frame while visible, sets the material's _Size float to a sine pulse between 1.25 and
 * 1.75.
 */
using UnityEngine;

namespace App.Game.Environment {
  public class WindowGlowPulse : MonoBehaviour {
    // Cached
    [System.NonSerialized]
    protected Renderer m_Renderer;
    protected Renderer Renderer {
      get {
        m_Renderer = m_Renderer ?? GetComponent<Renderer>();
        return m_Renderer;
      }
    }
    
    // Lifecycle
    void Update() {
      Pulse();
    }
    
    // Internal
    protected void Pulse() {
      if (Renderer.isVisible) {
        // The sine ranges from -1 to 1, giving (5 to 7) × 0.25, which is 1.25 to 1.75. Doubling
        // the time makes one cycle last π seconds.
        float pulse = (6.0f + Mathf.Sin(Time.time * 2.0f)) * 0.25f;
        // Renderer.material gives this renderer its own material instance, so the value is not
        // written to the shared material.
        Renderer.material.SetFloat("_Size", pulse);
      }
    }
    
  }
}
