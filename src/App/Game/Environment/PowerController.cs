/*
 * Watches device acceleration every frame and toggles power for every registered IPowered object
 * when the raw reading moves away from a smoothed average by more than a threshold. Objects join
 * the list through Register, which PowerObserver calls from its Awake. Power-off switches the
 * ambient panel on and starts a SafeGuard coroutine that restores power after at least 30 seconds,
 * once the outage loader renderer is no longer visible. Power-on reverses both, and a one-second
 * lockout coroutine keeps a single shake from toggling again and again.
 */
using System.Collections.Generic;
using App.Game.Actions.Traps;
using SuperHero;
using UnityEngine;

namespace App.Game.Environment {

  public class PowerController : MonoBehaviour {
    // State
    [System.NonSerialized]
    protected List<IPowered> m_PoweredObjects;
    public bool IsPowerOn { get; set; }
    protected List<IPowered> PoweredObjects {
      get {
        // Created on first use rather than in Start, so Register still works when another object's
        // Awake calls it before this component's Start has run.
        m_PoweredObjects = m_PoweredObjects ?? new List<IPowered>();
        return m_PoweredObjects;
      }
    }
    
    // Cached
    [System.NonSerialized]
    protected AmbientLightController m_AmbientLightController;
    
    // Cached
    [System.NonSerialized]
    protected PowerOutageController m_PowerOutageController;
    protected AmbientLightController AmbientLightController {
      get {
        m_AmbientLightController = m_AmbientLightController ?? GetComponent<AmbientLightController>();
        return m_AmbientLightController;
      }
    }
    
    // State
    protected float ShakeAllowance { get; set; }
    protected float LowPassFilterFactor { get; set; }
    protected Vector3 LowPassValue { get; set; }
    protected bool IsAllowedToSwitch { get; set; }
    
    // Cached
    protected PowerOutageController PowerOutageController {
      get {
        // Fixed child path: if nothing exists there, Find returns null and the GetComponent call
        // on it throws.
        m_PowerOutageController = m_PowerOutageController ?? transform.Find("Contents/Actions/Animations/PowerOutage").GetComponent<PowerOutageController>();
        return m_PowerOutageController;
      }
    }
    
    // Public
    public void Register(IPowered poweredObject) {
      // Duplicates are ignored, so each object is switched once per toggle.
      if (!PoweredObjects.Contains(poweredObject)) {
        PoweredObjects.Add(poweredObject);
      }
    }
    public void PowerOff() {
      // Do the stuff
      foreach (IPowered poweredObject in PoweredObjects) {
        poweredObject.PowerOff();
      }
      IsPowerOn = false;
      
      // Sync the panel
      AmbientLightController.TurnOn();
      
      // Make sure we turn the lights back on at some point
      StartCoroutine("SafeGuard");
    }
    public void PowerOn() {
      // Do the stuff
      foreach (IPowered poweredObject in PoweredObjects) {
        poweredObject.PowerOn();
      }
      IsPowerOn = true;
      
      // Sync the panel
      AmbientLightController.TurnOff();
      
      // Stop the safeguard
      StopCoroutine("SafeGuard");
    }
    
    // Lifecycle
    protected void Start() {
      IsPowerOn = true;
      IsAllowedToSwitch = true;
      ShakeAllowance = 5.0f;
      // Each frame the smoothed value moves 1/60 of the way toward the current reading. For
      // example, smoothed 0 and reading 1 give about 0.0167 after one frame.
      LowPassFilterFactor = (1.0f / 60.0f) / 1.0f;
      // Seeding with the current reading keeps the first frames from looking like a shake.
      LowPassValue = Input.acceleration;
    }
    protected void Update() {
      // The squared length must exceed 5, a distance of about 2.24. A difference of (2,1,0) gives
      // exactly 5 and does not switch; (2,1,0.5) gives 5.25 and does. LowPassFilter is called
      // here, so the average advances once per frame.
      if ((Input.acceleration - LowPassFilter()).sqrMagnitude > ShakeAllowance) {
        SwitchPower();
      }
    }
    
    // Internal
    protected Vector3 LowPassFilter() {
      LowPassValue = Vector3.Lerp(LowPassValue, Input.acceleration, LowPassFilterFactor);
      return LowPassValue;
    }
    protected void SwitchPower() {
      if (IsAllowedToSwitch) {
        // The lockout starts before the toggle. For the next second IsAllowedToSwitch is false, so
        // further shakes are ignored.
        StartCoroutine("PowerSwitchDelay");
        
        if (IsPowerOn) {
          PowerOff();
        }
        else {
          PowerOn();
        }
      }
    }
    protected System.Collections.IEnumerator PowerSwitchDelay() {
      IsAllowedToSwitch = false;
      yield return new WaitForSeconds(1.0f);
      IsAllowedToSwitch = true;
    }
    protected System.Collections.IEnumerator SafeGuard() {
      float waitTime = 30.0f;
      yield return new WaitForSeconds(waitTime);
      // After the 30-second wait, checks once a second and holds off while the loader renderer is
      // still visible.
      while (PowerOutageController.LoaderRenderer.isVisible) {
        yield return new WaitForSeconds(1.0f);
      }
      // Restores the objects and the panel, then resets the outage controller to its on state.
      PowerOn();
      PowerOutageController.ResetToOn();
    }
    
  }
}
