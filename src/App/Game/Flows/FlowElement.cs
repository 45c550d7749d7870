/*
 * In Start, gathers camera, player-blocking and trigger components from its children and a MeshSet
 * from itself or its parents. It then builds MeshSet-relative paths for "Done", "DoneToIdle" and
 * "Hit" from the names of its ancestors and looks up a MeshAnimator at each path. Load starts one
 * sequential load of the animators found and returns a coroutine that waits for it to finish, so
 * repeated calls share the running load. Unload releases the animators. The status properties
 * report trigger state and exit frames, with defaults when a component is missing.
 */
using System.Collections;
using App.Game.Cameras;
using App.Game.Players;
using App.Game.Triggers;
using IxneTro;
using UnityEngine;

namespace App.Game.Flows {
  public class FlowElement : MonoBehaviour {
    // Cached
    private CameraBlocking m_CameraBlocking;
    public CameraBlocking CameraBlocking {
      get {
        return m_CameraBlocking;
      }
    }
    
    // Cached
    private CameraTracking m_CameraTracking;
    public CameraTracking CameraTracking {
      get {
        return m_CameraTracking;
      }
    }
    
    // Cached
    private MeshAnimator m_DoneAnimator;
    public MeshAnimator DoneAnimator {
      get {
        return m_DoneAnimator;
      }
    }
    
    // Cached
    private MeshAnimator m_DoneToIdleAnimator;
    public MeshAnimator DoneToIdleAnimator {
      get {
        return m_DoneToIdleAnimator;
      }
    }
    
    // Cached
    private string m_DoneKey;
    public string DoneKey {
      get {
        return m_DoneKey;
      }
    }
    
    // Cached
    private string m_DoneToIdleKey;
    public string DoneToIdleKey {
      get {
        return m_DoneToIdleKey;
      }
    }
    
    // Cached
    private MeshAnimator m_HitAnimator;
    public MeshAnimator HitAnimator {
      get {
        return m_HitAnimator;
      }
    }
    
    // Cached
    private string m_HitKey;
    public string HitKey {
      get {
        return m_HitKey;
      }
    }
    
    // Cached
    private MeshSet m_MeshSet;
    
    // Cached
    private PlayerBlocking m_PlayerBlocking;
    public PlayerBlocking PlayerBlocking {
      get {
        return m_PlayerBlocking;
      }
    }
    
    // Cached
    private PlayerTrigger m_PlayerTrigger;
    
    // Cached
    private TouchTrigger m_TouchTrigger;
    
    // Lifecycle
    private void Start() {
      // These lookups happen in Start, so the properties return null until this object's Start has
      // run.
      m_CameraBlocking = GetComponentInChildren<CameraBlocking>();
      m_CameraTracking = GetComponentInChildren<CameraTracking>();
      m_MeshSet = GetComponentInParent<MeshSet>();
      m_PlayerBlocking = GetComponentInChildren<PlayerBlocking>();
      m_PlayerTrigger = GetComponentInChildren<PlayerTrigger>();
      m_TouchTrigger = GetComponentInChildren<TouchTrigger>();
      
      m_DoneKey = FindMeshSetKey("Done");
      // Find returns null when no child exists at that path. The animator then stays null, and
      // loading and unloading skip it.
      Transform doneTransform = m_MeshSet.GetComponent<Transform>().Find(m_DoneKey);
      m_DoneAnimator = doneTransform ? doneTransform.GetComponent<MeshAnimator>() : null;
      
      m_DoneToIdleKey = FindMeshSetKey("DoneToIdle");
      Transform doneToIdleTransform = m_MeshSet.GetComponent<Transform>().Find(m_DoneToIdleKey);
      m_DoneToIdleAnimator = doneToIdleTransform ? doneToIdleTransform.GetComponent<MeshAnimator>() : null;
      
      m_HitKey = FindMeshSetKey("Hit");
      Transform hitTransform = m_MeshSet.GetComponent<Transform>().Find(m_HitKey);
      m_HitAnimator = hitTransform ? hitTransform.GetComponent<MeshAnimator>() : null;
    }
    
    // Status
    public bool IsColliding { get { return m_PlayerTrigger != null ? m_PlayerTrigger.IsColliding : false; } }
    public bool IsTouching { get { return m_TouchTrigger != null ? m_TouchTrigger.IsTouching : false; } }
    
    // Public
    public int ExitFrame { get { return m_PlayerBlocking ? m_PlayerBlocking.ExitFrame : -1; } }
    public int EarlyExitFrame { get { return m_PlayerBlocking ? m_PlayerBlocking.EarlyExitFrame : -1; } }
    
    // Internal
    protected string FindMeshSetKey(string name) {
      Transform root = m_MeshSet.GetComponent<Transform>();
      Transform transform = GetComponent<Transform>();
      string path = name;
      for (; transform != null && transform != root; transform = transform.parent) {
        path = transform.name + "/" + path;
      }
      return path;
    }
    
    // Loading
    internal IEnumerator LoadCoroutine(int priority) {
      // Also set here, so the flag holds even when this coroutine is started directly rather than
      // through Load.
      IsLoading = true;
      if (HitAnimator) {
        // Each load is awaited before the next begins: Hit first, then Done, then DoneToIdle.
        yield return HitAnimator.Load(priority);
      }
      if (DoneAnimator) {
        yield return DoneAnimator.Load(priority);
      }
      if (DoneToIdleAnimator) {
        yield return DoneToIdleAnimator.Load(priority);
      }
      // Cleared only after all three loads have finished; waiting callers are released on their
      // next frame check.
      IsLoading = false;
    }
    internal IEnumerator WaitCoroutine() {
      // Checks once per frame.
      while (IsLoading) {
        yield return null;
      }
    }
    public bool IsLoaded {
      get {
        // A missing animator counts as loaded, so an element with no animators is always loaded.
        if (DoneAnimator && !DoneAnimator.IsLoaded) {
          return false;
        }
        if (DoneToIdleAnimator && !DoneToIdleAnimator.IsLoaded) {
          return false;
        }
        if (HitAnimator && !HitAnimator.IsLoaded) {
          return false;
        }
        return true;
      }
    }
    public bool IsLoading { get; internal set; }
    public Coroutine Load() {
      return Load(0);
    }
    public Coroutine Load(int priority) {
      // Returns null when already loaded; yielding null from a caller's coroutine just waits one
      // frame.
      if (IsLoaded) {
        return null;
      }
      // Only the first call starts loading. Later calls return another waiting coroutine, and all
      // of them run on this element.
      if (!IsLoading) {
        IsLoading = true;
        StartCoroutine(LoadCoroutine(priority));
      }
      return StartCoroutine(WaitCoroutine());
    }
    /// <summary>
    /// Unloads each animator that exists; IsLoading is left as it is.
    /// </summary>
    public void Unload() {
      if (DoneAnimator) {
        DoneAnimator.Unload();
      }
      if (DoneToIdleAnimator) {
        DoneToIdleAnimator.Unload();
      }
      if (HitAnimator) {
        HitAnimator.Unload();
      }
    }
    
  }
}
