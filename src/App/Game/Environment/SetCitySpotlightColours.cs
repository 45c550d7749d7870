/*
 * Writes a vertical two-colour gradient into the vertex colours of the object's shared mesh each
 * time the component is enabled. Because of ExecuteInEditMode, this also happens in the editor.
 */
using UnityEngine;

namespace App.Game.Environment {
  [ExecuteInEditMode]
  public class SetCitySpotlightColours : MonoBehaviour {
    // Dependencies
    [SerializeField]
    protected Color m_Top;
    [SerializeField]
    protected Color m_Bottom;
    
    // Cached
    [System.NonSerialized]
    protected MeshFilter m_MeshFilter;
    protected MeshFilter MeshFilter {
      get {
        m_MeshFilter = m_MeshFilter ?? GetComponent<MeshFilter>();
        return m_MeshFilter;
      }
    }
    
    // Lifecycle
    void OnEnable() {
      SetGradientColour(m_Top, m_Bottom);
    }
    
    // Internal
    protected void SetGradientColour(Color top, Color bottom) {
      // The shared mesh asset is changed, so every object using this mesh shows these colours.
      Mesh mesh = MeshFilter.sharedMesh;
      // The mesh needs at least four vertices. Vertices 0 and 1 take the bottom colour and 2 and 3
      // take the top colour; any further vertices keep the default all-zero Color.
      Color[] colors = new Color[mesh.vertices.Length];
      colors[0] = bottom;
      colors[1] = bottom;
      colors[2] = top;
      colors[3] = top;
      mesh.colors = colors;
    }
  }
}
