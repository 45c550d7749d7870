/*
 * An eye that wakes when a collider enters its trigger. It opens its lids and moves its pupil
 * toward the player every frame, within a rectangle set by two marker children. When its
 * VisibilityCheck renderer is no longer visible, it goes back to sleep. Setting State always runs
 * UpdateState, which stops every coroutine on the eye and then either starts tracking or closes
 * the lids. An eye may name a slave: in Start the slave records this eye as its Master, and a
 * trigger on either eye wakes the other.
 */
using App.Game.Players;
using UnityEngine;

namespace App.Game.Environment {
  public class TrackingEye : MonoBehaviour {
    // Dependencies
    [Range(0.0f, 10.0f)]
    [SerializeField]
    protected float m_TrackingSpeed = 3.0f;
    [SerializeField]
    protected TrackingEye m_Slave;
    
    // State
    public enum TrackingEyeState { Sleeping, Tracking }
    public TrackingEye Master { get; set; }
    
    // Cached
    [System.NonSerialized]
    protected Transform m_Pupil;
    protected Transform Pupil {
      get {
        m_Pupil = m_Pupil ?? Transform.Find("Pupil");
        return m_Pupil;
      }
    }
    
    // Cached
    [System.NonSerialized]
    protected Transform m_Transform;
    protected Transform Transform {
      get {
        m_Transform = m_Transform ?? GetComponent<Transform>();
        return m_Transform;
      }
    }
    
    // Cached
    [System.NonSerialized]
    protected Transform m_Player;
    protected Transform Player {
      get {
        // Searches the whole hierarchy under this object's root and uses the first
        // PlayerController found.
        m_Player = m_Player ?? Transform.root.GetComponentInChildren<PlayerController>().Transform;
        return m_Player;
      }
    }
    
    // Cached
    [System.NonSerialized]
    protected float? m_MaxDistanceX;
    protected float MaxDistanceX {
      get {
        // Read once from the marker's local x. The nullable field lets a marker at zero still
        // count as cached.
        m_MaxDistanceX = m_MaxDistanceX ?? Transform.Find("Pupil/MaxDistanceX").localPosition.x;
        return (float)m_MaxDistanceX;
      }
    }
    
    // Cached
    [System.NonSerialized]
    protected float? m_MaxDistanceY;
    protected float MaxDistanceY {
      get {
        m_MaxDistanceY = m_MaxDistanceY ?? Transform.Find("Pupil/MaxDistanceY").localPosition.y;
        return (float)m_MaxDistanceY;
      }
    }
    
    // State
    [System.NonSerialized]
    protected TrackingEyeState m_State;
    protected TrackingEyeState State {
      get {
        return m_State;
      }
      set {
        m_State = value;
        // Every assignment restarts the coroutines through UpdateState, even when the value does
        // not change.
        UpdateState();
      }
    }
    
    // Cached
    [System.NonSerialized]
    protected EyeLidController m_EyeLidController;
    protected EyeLidController EyeLidController {
      get {
        m_EyeLidController = m_EyeLidController ?? GetComponentInChildren<EyeLidController>();
        return m_EyeLidController;
      }
    }
    
    // Cached
    [System.NonSerialized]
    protected Renderer m_VisibilityCheckRenderer;
    protected Renderer VisibilityCheckRenderer {
      get {
        // Renderer.isVisible is true while any camera renders this object, so tracking lasts as
        // long as the eye can be seen.
        m_VisibilityCheckRenderer = m_VisibilityCheckRenderer ?? Transform.Find("VisibilityCheck").GetComponent<Renderer>();
        return m_VisibilityCheckRenderer;
      }
    }
    
    // Lifecycle
    protected void Start() {
      State = TrackingEyeState.Sleeping;
      if (m_Slave) {
        // Links the pair both ways: this eye reaches the slave through the serialized field, and
        // the slave reaches this eye through Master.
        m_Slave.Master = this;
      }
    }
    
    // Lifecycle
    public void OnTriggerEnter(Collider other) {
      // This check stops the mutual calls from looping. For example, A wakes and calls its slave
      // B. B wakes and calls its Master A. A is already Tracking, so the chain stops there.
      if (State != TrackingEyeState.Tracking) {
        State = TrackingEyeState.Tracking;
        if (m_Slave != null) {
          m_Slave.OnTriggerEnter(other);
        }
        if (Master != null) {
          Master.OnTriggerEnter(other);
        }
      }
    }
    
    // Internal
    protected void UpdateState() {
      // Stopping first ensures only one TrackPlayer loop runs, since entering Tracking always
      // starts a fresh one.
      StopAllCoroutines();
      // Track the Player.
      if (State == TrackingEyeState.Tracking) {
        StartCoroutine("TrackPlayer");
        EyeLidController.TurnOn();
      }
      // Sleep.
      if (State == TrackingEyeState.Sleeping) {
        EyeLidController.TurnOff();
      }
    }
    protected System.Collections.IEnumerator TrackPlayer() {
      while (VisibilityCheckRenderer.isVisible) {
        // Example: the player is 0.5 to the right of the eye and the speed is 3, giving 1.5. With
        // MaxDistanceX at 0.4, the pupil's x is clamped to 0.4. The offsets come from world
        // positions but are written as a local position.
        float newPositionX = (Player.position.x - transform.position.x) * m_TrackingSpeed;
        float newPositionY = (Player.position.y - transform.position.y) * m_TrackingSpeed;
        
        // Ensure we stay within the boundaries
        newPositionX = newPositionX > MaxDistanceX ? MaxDistanceX : newPositionX;
        // Clamps x to the range from -MaxDistanceX to MaxDistanceX, and the next two lines do the
        // same for y.
        newPositionX = newPositionX < -MaxDistanceX ? -MaxDistanceX : newPositionX;
        newPositionY = newPositionY > MaxDistanceY ? MaxDistanceY : newPositionY;
        newPositionY = newPositionY < -MaxDistanceY ? -MaxDistanceY : newPositionY;
        
        // Do the actual tracking.
        Vector3 newPosition = new Vector3(newPositionX, newPositionY, Pupil.localPosition.z);
        Pupil.localPosition = newPosition;
        
        // One step per frame while the eye remains visible.
        yield return null;
      }
      // If the check renderer is not visible when tracking starts, the loop never runs and the eye
      // goes straight back to sleep.
      State = TrackingEyeState.Sleeping;
    }
  
  }
}
