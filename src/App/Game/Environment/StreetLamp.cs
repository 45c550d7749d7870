/*
 * IPowered lamp that, on each power change, toggles the renderer of its glow child and swaps its
 * own mesh for the first mesh of the on or off MeshAnimationAsset. The transform, glow and mesh
 * filter are found lazily and cached.
 */
using IxneTro;
using UnityEngine;

namespace App.Game.Environment {
  public class StreetLamp : MonoBehaviour, IPowered {
    // Dependencies
    [SerializeField]
    protected MeshAnimationAsset m_OnState;
    [SerializeField]
    protected MeshAnimationAsset m_OffState;
    
    // Cached
    [System.NonSerialized]
    protected StreetLampGlow m_GlowMeshRenderer;
    
    // Cached
    [System.NonSerialized]
    protected MeshFilter m_MeshFilter;
    
    // Cached
    [System.NonSerialized]
    protected Transform m_Transform;
    protected Transform Transform {
      get {
        m_Transform = m_Transform ?? GetComponent<Transform>();
        return m_Transform;
      }
    }
    protected StreetLampGlow GlowMeshRenderer {
      get {
        // GetComponentInChildren checks this object first, and the first StreetLampGlow found is
        // used.
        m_GlowMeshRenderer = m_GlowMeshRenderer ?? Transform.GetComponentInChildren<StreetLampGlow>();
        return m_GlowMeshRenderer;
      }
    }
    protected MeshFilter MeshFilter {
      get {
        m_MeshFilter = m_MeshFilter ?? Transform.GetComponent<MeshFilter>();
        return m_MeshFilter;
      }
    }
    
    // Public
    public void PowerOn() {
      GlowMeshRenderer.MeshRenderer.enabled = true;
      // Only frame 0 of the asset is assigned, so the lamp shows a still state rather than an
      // animation.
      MeshFilter.mesh = m_OnState.Meshes[0];
    }
    public void PowerOff() {
      GlowMeshRenderer.MeshRenderer.enabled = false;
      // Mirrors PowerOn: the glow is hidden and the off asset's first mesh is shown.
      MeshFilter.mesh = m_OffState.Meshes[0];
    }
    
  }
}
