/*
 * Switches the house's mesh between an on and an off look when powered. Each state uses the first
 * mesh of its animation asset. The MeshFilter is read from this object through the cached
 * Transform.
 */
using UnityEngine;
using IxneTro;

namespace App.Game.Environment {
    public class JacksHouse : MonoBehaviour, IPowered {
        [SerializeField] protected MeshAnimationAsset m_OnState;
        [SerializeField] protected MeshAnimationAsset m_OffState;
        
        protected Transform Transform {
            get {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        [System.NonSerialized]
        protected Transform m_Transform;
        
        protected MeshFilter MeshFilter {
            get {
                m_MeshFilter = m_MeshFilter ?? Transform.GetComponent<MeshFilter>();
                return m_MeshFilter;
            }
        }
        [System.NonSerialized]
        protected MeshFilter m_MeshFilter;
        
        public void PowerOn() {
            // Powering on or off just swaps the mesh. There is no animation or delay.
            MeshFilter.mesh = m_OnState.Meshes[0];
        }
        
        public void PowerOff() {
            MeshFilter.mesh = m_OffState.Meshes[0];
        }
    }
}
