/*
 * Shows a neon sign's lit or unlit mesh and flickers it at random moments. The flicker coroutine
 * starts in Awake, is restarted by PowerOn, and is stopped by PowerOff, which leaves the unlit
 * mesh in place. Each flicker burst briefly swaps in the unlit mesh and then restores the lit one.
 */
using UnityEngine;
using System.Collections;
using IxneTro;

namespace App.Game.Environment {
    public class NeonSign : MonoBehaviour, IPowered {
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
            // Started by name so that PowerOff's StopCoroutine("Flicker") can stop it.
            StartCoroutine("Flicker");
            MeshFilter.mesh = m_OnState.Meshes[0];            
        }
        
        public void PowerOff() {
            // Stopping first keeps a pending flicker from putting the lit mesh back after power is
            // off.
            StopCoroutine("Flicker");
            MeshFilter.mesh = m_OffState.Meshes[0];
        }

        protected void Awake() {
            // The sign flickers from the start, before any PowerOn, and a flicker leaves the lit
            // mesh showing.
            StartCoroutine("Flicker");
        }

        protected IEnumerator Flicker() {
            float minDelay = 1;
            float maxDelay = 3;
            
            while (true) {
                
                float randomDelay = Random.Range(minDelay, maxDelay);
                yield return new WaitForSeconds(randomDelay);
                
                // Random.Range with integers excludes the maximum, so each burst has 1 or 2
                // flickers.
                int numberOfFlickers = Random.Range(1, 3);
                int count = 0;
                while (count < numberOfFlickers) {
                    MeshFilter.mesh = m_OffState.Meshes[0];
                    
                    // Each flicker is off for 0.01–0.2 s and then on for 0.01–0.2 s, and it ends
                    // on the lit mesh.
                    randomDelay = Random.Range(0.01f, 0.2f);
                    yield return new WaitForSeconds(randomDelay);
                    
                    MeshFilter.mesh = m_OnState.Meshes[0];
                    
                    randomDelay = Random.Range(0.01f, 0.2f);
                    yield return new WaitForSeconds(randomDelay);
                    
                    count++;
                }
                
                
            }
        }
    }
}
