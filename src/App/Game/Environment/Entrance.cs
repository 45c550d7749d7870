/*
 * Switches the entrance's mesh between an on and an off look when powered. Each state uses the
 * first mesh of its animation asset.
 */
using UnityEngine;
using IxneTro;

namespace App.Game.Environment {
    public class Entrance : MonoBehaviour, IPowered {
        /// <summary>
        /// Only Meshes[0] is read, so each asset needs at least one mesh.
        /// </summary>
        [SerializeField] protected MeshAnimationAsset m_OnState;
        [SerializeField] protected MeshAnimationAsset m_OffState;
        
        protected MeshFilter MeshFilter {
            get {
                m_MeshFilter = m_MeshFilter ?? GetComponent<MeshFilter>();
                return m_MeshFilter;
            }
        }
        [System.NonSerialized]
        protected MeshFilter m_MeshFilter;
        
        public void PowerOn() {
            MeshFilter.mesh = m_OnState.Meshes[0];
        }
        
        public void PowerOff() {
            MeshFilter.mesh = m_OffState.Meshes[0];
        }
    }
}
