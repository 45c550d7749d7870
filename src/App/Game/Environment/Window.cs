/*
 * IPowered window that swaps its mesh between the first frames of an on asset and an off asset.
 * With flipping enabled (the default), a coroutine started in Awake and again on power-on sets a
 * random state one frame later, then every 10 to 15 seconds. Power-off stops that coroutine and
 * forces the window off. With flipping disabled, power-on simply turns the window on.
 */
using System.Collections.Generic;
using IxneTro;
using UnityEngine;

namespace App.Game.Environment {
  public class Window : MonoBehaviour, IPowered {
    // Defaults
    [SerializeField]
    protected bool m_FlipBetweenOnAndOff = true;
    
    // Dependencies
    [SerializeField]
    protected MeshAnimationAsset m_OnState;
    [SerializeField]
    protected MeshAnimationAsset m_OffState;
    
    // State
    public enum WindowState { On, Off }
    protected WindowState State { get; set; }
    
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
    protected void Awake() {
      if (m_FlipBetweenOnAndOff) {
        // Started by name, so PowerOff can stop it using the same string.
        StartCoroutine("RepeatingDelayedStateSwitch");
      }
    }
    
    // Public
    public void PowerOn() {
      if (m_FlipBetweenOnAndOff) {
        // Resumes the random switching; the first new state comes one frame later.
        StartCoroutine("RepeatingDelayedStateSwitch");
      }
      else {
        TurnOn();
      }
    }
    public void PowerOff() {
      if (m_FlipBetweenOnAndOff) {
        StopCoroutine("RepeatingDelayedStateSwitch");
      }
      TurnOff();
    }
    public void TurnOn() {
      State = WindowState.On;
      MeshFilter.mesh = m_OnState.Meshes[0];
    }
    public void TurnOff() {
      State = WindowState.Off;
      MeshFilter.mesh = m_OffState.Meshes[0];
    }
    
    // Internal
    protected void SetRandomState() {
      // Random.value lies between 0 and 1, so the window is lit about 85% of the time.
      if (Random.value > 0.15f) {
        TurnOn();
      }
      else {
        TurnOff();
      }
    }
    protected System.Collections.IEnumerator RepeatingDelayedStateSwitch() {
      float minDelay = 10.0f;
      float maxDelay = 15.0f;
      
      // Waits one frame before the first state is set.
      yield return null;
      SetRandomState();
      
      while (true) {
        // Picks a fresh delay between 10 and 15 seconds each round, so windows started together
        // drift apart.
        float randomDelay = Random.Range(minDelay, maxDelay);
        yield return new WaitForSeconds(randomDelay);
        SetRandomState();
      }
    }
    /// <summary>
    /// State defaults to On, the first enum value, until TurnOn or TurnOff sets it.
    /// </summary>
    protected void FlipState() {
      if (State == WindowState.On) {
        TurnOff();
      }
      else {
        TurnOn();
      }
    }
    
  }
}
