/*
 * Exposes the MeshRenderer on its own object, cached on first access, so StreetLamp can show or
 * hide the glow.
 */
using UnityEngine;

namespace App.Game.Environment {
  public class StreetLampGlow : MonoBehaviour {
    // Cached
    [System.NonSerialized]
    protected MeshRenderer m_MeshRenderer;
    public MeshRenderer MeshRenderer {
      get {
        m_MeshRenderer = m_MeshRenderer ?? GetComponent<MeshRenderer>();
        return m_MeshRenderer;
      }
    }
    
  }
}
