/*
 * Each frame passes the vertical extent of its renderer, in the object's local space, to the
 * material as _Top and _Bottom through a MaterialPropertyBlock, so the shader gets values for this
 * renderer alone without a separate material. The block, renderer and transform are fetched once
 * and cached.
 */
using UnityEngine;

namespace App.Game.Actions.Traps
{
  public class UFOSpotlight : MonoBehaviour
  {
    #region Properties

    protected MaterialPropertyBlock Block
    {
      get
      {
        m_Block = m_Block ?? new MaterialPropertyBlock();

        return m_Block;
      }
    }

    [System.NonSerialized] protected MaterialPropertyBlock m_Block;

    protected Renderer Renderer
    {
      get
      {
        m_Renderer = m_Renderer ?? GetComponent<Renderer>();

        return m_Renderer;
      }
    }

    [System.NonSerialized] protected Renderer m_Renderer;

    protected Transform Transform
    {
      get
      {
        m_Transform = m_Transform ?? GetComponent<Transform>();

        return m_Transform;
      }
    }

    [System.NonSerialized] protected Transform m_Transform;

    #endregion

    #region MonoBehaviour

    private void Update()
    {
      // Renderer bounds are in world space, so their corners are converted to local space before
      // taking y.
      float top = Transform.InverseTransformPoint(Renderer.bounds.max).y;
      float bottom = Transform.InverseTransformPoint(Renderer.bounds.min).y;

      // Clearing first keeps values from earlier frames from piling up in the block.
      Block.Clear();
      Block.AddFloat("_Top", top);
      Block.AddFloat("_Bottom", bottom);
      Renderer.SetPropertyBlock(Block);
    }

    #endregion
  }
}
