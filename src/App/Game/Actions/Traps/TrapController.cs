/*
 * Drives one trap through Idle, Snap, Trapped, Released and Done, keeping the camera, player, mesh
 * animations and cars in step with the Flow's current element. Awake gathers the Flow, its
 * MeshSet, the loader and three condition lists. Start points every touch trigger under the Flow
 * at this object and enters Idle. Update runs snap conditions while idle and continue conditions
 * once done, and animator callbacks run release conditions during the hit and call Done when the
 * hit animation completes. Snap, Trap and Done throw when Flow.Current is null.
 */
namespace App.Game.Actions.Traps
{
  using App.Game.Actions.Traps.Conditions;
  using App.Game.Audio;
  using App.Game.Cars;
  using App.Game.Flows;
  using App.Game.Players;
  using App.Game.Triggers;
  using IxneTro;
  using PelneTra;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  public class TrapController : ActionController<TrapState>, ITouchTriggerDelegate
  {
    #region Inspector
    /// <summary>
    /// When set, every car is paused on entering Trapped and unpaused on entering Done, as handled
    /// in OnStateDidChange.
    /// </summary>
    [SerializeField] protected bool m_PauseCarsDuringHit;
    #endregion

    public Flow Flow { get; private set; }
    public MeshAnimator IdleAnimator { get; protected set; }
    public ActionLoader Loader { get; set; }
    public MeshSet MeshSet { get; private set; }
    public MeshAnimator PosterAnimator { get; protected set; }

    internal ContinueCondition[] ContinueConditions { get; set; }
    internal ReleaseCondition[] ReleaseConditions { get; set; }
    internal SnapCondition[] SnapConditions { get; set; }

    /// <summary>
    /// Tries each condition in array order and stops at the first whose Apply returns true, so with
    /// arrays from FindConditions the highest-priority match wins and lower ones are never
    /// consulted; an empty array returns false.
    /// </summary>
    protected virtual bool ApplyConditions(Condition[] conditions)
    {
      foreach (Condition condition in conditions)
      { 
        if (condition.Apply(this))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Collects every T on this object and its children and orders them by descending Priority:
    /// negating the comparison reverses the ascending sort, so priorities 1, 5, 3 come out 5, 3, 1.
    /// List.Sort is not stable, so conditions with equal priority have no fixed order.
    /// </summary>
    protected virtual T[] FindConditions<T>() where T : Condition
    {
      List<T> conditions = new List<T>(GetComponentsInChildren<T>());
      conditions.Sort((T condition, T other) => condition.Priority.CompareTo(other.Priority) * -1);
      return conditions.ToArray();
    }

    /// <summary>
    /// False when no loader was found or it has been destroyed, since Unity objects convert to
    /// false then; otherwise it follows the loader's visibility, so snap conditions are only
    /// evaluated for a trap on screen.
    /// </summary>
    protected virtual bool ShouldApplySnapConditions
    {
      get
      {
        return Loader && Loader.IsVisible;
      }
    }

    #region Interface

    /// <summary>
    /// TrapLoader also calls this after loading and unloading, so the Idle or Poster element is
    /// picked again once the Idle animator's load state changes.
    /// </summary>
    public virtual void Idle()
    {
      State = TrapState.Idle;
        
      PlayIdleAnimation();
      Flow.RewindUnlessNextExists();
    }

    public virtual void Snap()
    {
      if (Flow.Current == null)
      {
        throw new InvalidOperationException("Cannot call TrapController.Snap() when Flow.Current is null");
      }  

      State = TrapState.Snap;

      // Start adds an ActionSnap when one is missing, so this lookup succeeds once Start has run.
      ActionSnap actionSnap = GetComponent<ActionSnap>();
      // Trap is handed to the ActionSnap as its completion callback, and the camera and player
      // report back to it through CameraComplete and PlayerComplete below.
      actionSnap.Reset(() => { Trap(); });

      CameraController.Snap(Flow.Current.CameraBlocking, actionSnap.CameraComplete);
      PlayerController.Snap(Flow.Current.PlayerBlocking, actionSnap.PlayerComplete);
    }

    public virtual void Trap()
    {      
      if (Flow.Current == null)
      {
        throw new InvalidOperationException("Cannot call TrapController.Trap() when Flow.Current is null");
      }  

      // OnMeshAnimatorFrame forwards hit-animator frames and checks release conditions only once
      // the state is Trapped, so the state is set before the hit animation starts.
      State = TrapState.Trapped;

      CameraController.Trap(Flow.Current.CameraBlocking);
      PlayerController.Trap(Flow.Current.PlayerBlocking);

      PlayHitAnimation();
    }

    /// <summary>
    /// The hit animation keeps running; the trap moves on to Done from OnMeshAnimatorStop when the
    /// hit animator completes.
    /// </summary>
    public virtual void Release()
    {
      State = TrapState.Released;

      CameraController.Release(Flow.Current.CameraBlocking);
      PlayerController.Release(Flow.Current.PlayerBlocking);
    }

    /// <summary>
    /// Cuts the hit short: the hit animator is stopped at its last index if it is still the active
    /// element, trap audio fades out, and the state ends at Done without waiting for the animation.
    /// </summary>
    public virtual void ReleaseEarly()
    {
      State = TrapState.Released;

      CameraController.ReleaseEarly(Flow.Current.CameraBlocking);
      PlayerController.ReleaseEarly(Flow.Current.PlayerBlocking);

      FastForwardHitAnimation();

      // Stopping by name first keeps a single fade running when ReleaseEarly is called again
      // during a fade.
      StopCoroutine("ReleaseEarlyAudioFadeOut");
      StartCoroutine("ReleaseEarlyAudioFadeOut");

      Done();
    }

    public virtual void Done()
    {
      if (Flow.Current == null)
      {
        throw new InvalidOperationException("Cannot call TrapController.Done() when Flow.Current is null");
      }

      State = TrapState.Done;
      PlayDoneAnimation();
    }

    #endregion

    #region IEnumerators

    /// <summary>
    /// Each frame moves every source's volume 10 percent of the way to zero, so from 1 it goes 0.9,
    /// 0.81 and drops below 0.01 after 44 frames; the source is then stopped, its volume restored
    /// to 1 for later use, and it leaves the list. The coroutine ends when the list is empty.
    /// </summary>
    private IEnumerator ReleaseEarlyAudioFadeOut()
    {
      List<AudioSourceController> sources = new List<AudioSourceController>(GetComponentsInChildren<AudioSourceController>());

      while (sources.Count > 0)
      {
        // Walking backwards lets RemoveAt drop entries without skipping the ones not yet visited.
        for (int index = sources.Count; index-- > 0;)
        {
          if (sources[index] != null)
          {
            AudioSource source = sources[index].GetComponent<AudioSource>();

            if (source != null)
            {
              source.volume = Mathf.Lerp(source.volume, 0f, 0.1f);

              if (source.volume < 0.01f)
              {
                source.Stop();
                source.volume = 1f;
                sources.RemoveAt(index);
              }
            }
          }
          else
          {
            sources.RemoveAt(index);
          }
        }

        yield return null;
      }
    }

    /// <summary>
    /// Waits one frame, then stops every AudioSource under the given animator; PlayHitAnimation
    /// uses it to silence the element that was active before the hit.
    /// </summary>
    private IEnumerator StopAnimatorAudio(MeshAnimator animator)
    {
      yield return null;

      foreach (AudioSource source in animator.GetComponentsInChildren<AudioSource>())
      {
        source.Stop();
      }
    }

    #endregion

    #region IActionControllerDelegate

    public override void OnStateWillChange()
    {
      base.OnStateWillChange();
    }

    public override void OnStateDidChange()
    {
      base.OnStateDidChange();

      // ReleaseEarly passes through Released into Done, so cars paused for the hit are unpaused on
      // that path too.
      if (m_PauseCarsDuringHit && State == TrapState.Trapped)
      {
        CarsController.Instance.PauseAllCars();
      }

      else if(m_PauseCarsDuringHit && State == TrapState.Done)
      {
        CarsController.Instance.UnpauseAllCars();
      }
    }

    #region MeshAnimator Interface

    /// <summary>
    /// Picks the Idle element and falls back to Poster when Idle is absent, has no animator or is
    /// not loaded yet; the chosen element is activated and its animator started unless already
    /// playing. Without a MeshSet nothing happens.
    /// </summary>
    public virtual void PlayIdleAnimation()
    {
      if (MeshSet == null)
      {
        return;
      }

      MeshSetElement element = null;

      if (element == null || element.Animator == null || !element.Animator.IsLoaded)
      { 
        element = MeshSet.Find("Idle");
      }

      if (element == null || element.Animator == null || !element.Animator.IsLoaded)
      {
        element = MeshSet.Find("Poster");
      }

      MeshSet.Activate(element, (MeshSetElement e) =>
      {
        if (e.Animator && !e.Animator.IsPlaying)
        {
          e.Animator.Play();
        }
      });
    }

    private void PlayHitAnimation()
    {
      if (MeshSet == null)
      {
        return;
      }

      if (Flow.Current == null || Flow.Current.HitAnimator == null)
      {
        return;
      }

      // A disabled hit animator is only logged; activation still goes ahead.
      if (!Flow.Current.HitAnimator.enabled)
      {
        UnityEngine.Debug.Log(string.Format("{0}: Hit animator is disabled", this.name));
      }

      // The outgoing element's audio is stopped through a coroutine, so it happens a frame after
      // the switch.
      if (MeshSet.ActiveElement != null && MeshSet.ActiveElement.Animator != null)
      {
        StartCoroutine("StopAnimatorAudio", MeshSet.ActiveElement.Animator);
      }

      MeshSet.Activate(Flow.Current.HitKey, (MeshSetElement element) =>
      {
        if (element.Animator && !element.Animator.IsPlaying)
        {
          element.Animator.Play();
        }
      });
    }

    /// <summary>
    /// Acts only when the hit animator is still the MeshSet's active element, so a hit that another
    /// element has already replaced is left alone.
    /// </summary>
    private void FastForwardHitAnimation()
    {
      MeshAnimator animator = Flow != null && Flow.Current != null ? Flow.Current.HitAnimator : null;
      MeshAnimator activeAnimator = MeshSet != null && MeshSet.ActiveElement != null ? MeshSet.ActiveElement.Animator : null;

      if (activeAnimator != null && animator != null && activeAnimator == animator)
      {
        animator.Stop(animator.LastIndex);
      }
    }

    /// <summary>
    /// Works like PlayHitAnimation for the current done element, without stopping the previous
    /// element's audio.
    /// </summary>
    private void PlayDoneAnimation()
    {
      if (MeshSet == null)
      {
        return;
      }

      if (Flow.Current == null || Flow.Current.DoneAnimator == null)
      {
        return;
      }

      if (!Flow.Current.DoneAnimator.enabled)
      {
        UnityEngine.Debug.Log(string.Format("{0}: Done animator is disabled", this.name));
      }

      MeshSet.Activate(Flow.Current.DoneKey, (MeshSetElement element) =>
      {
        if (element.Animator && !element.Animator.IsPlaying)
        {
          element.Animator.Play();
        }
      });
    }


    /// <summary>
    /// Forwards a frame to the base handler only for the animator that matches the state: the idle
    /// animator during Idle and Snap, the current hit animator during Trapped and Released, and the
    /// current done animator during Done; frames from other animators are ignored.
    /// </summary>
    public override void OnMeshAnimatorFrame(MeshAnimator animator)
    {
      if (State == TrapState.Idle || State == TrapState.Snap)
      {
        if (IdleAnimator == animator)
        {
          base.OnMeshAnimatorFrame(animator);
        }
      }

      if (Flow.Current != null)
      {
        if (State == TrapState.Trapped || State == TrapState.Released)
        {
          if (Flow.Current.HitAnimator == animator)
          {
            base.OnMeshAnimatorFrame(animator);
          }
        }

        if (State == TrapState.Done && Flow.Current.DoneAnimator == animator)
        {
          base.OnMeshAnimatorFrame(animator); 
        }
      }

      // Release conditions are checked on every hit frame while Trapped, so a condition can end
      // the hit partway; once the state leaves Trapped the checks stop.
      if (State == TrapState.Trapped && Flow.Current != null && Flow.Current.HitAnimator == animator)
      {
        ApplyConditions(ReleaseConditions);
      }
    }

    /// <summary>
    /// Running the frame handler first gives the final frame the same handling as the others,
    /// including a last release check; a hit animator that stops without completing leaves the
    /// state unchanged.
    /// </summary>
    public override void OnMeshAnimatorStop(MeshAnimator animator)
    {
      OnMeshAnimatorFrame(animator);

      if (State == TrapState.Trapped || State == TrapState.Released)
      {
        if (Flow.Current != null && Flow.Current.HitAnimator == animator)
        {
          if (animator.IsComplete)
          {
            Done();
          }
        }
      }
    }

    #endregion

    #endregion

    #region ITouchTriggerDelegate

    /// <summary>
    /// The trigger's nearest FlowElement ancestor decides which element was touched.
    /// </summary>
    public bool OnTouchBegan(TouchTrigger trigger, Touch touch)
    {
      // If we're in Idle state and snapping to the next element
      if  (State == TrapState.Idle && Flow.Next != null && Flow.Next.IsLoaded && PlayerController.IsAllowedToSnap && trigger.GetComponentInParent<FlowElement>() == Flow.Next)  //If we're in idle, our next Flow is not null and loaded, and our player isAllowedToSnap.
      {
        return true;
      }
      // If we're in Done state and snapping back to the last flow element
      else if ((State == TrapState.Done && Flow.Current != null) && (PlayerController.State == PlayerState.Trapped) && trigger.GetComponentInParent<FlowElement>() == Flow.Current)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public void OnTouchMoved(TouchTrigger trigger, Touch touch)
    {
    }

    public void OnTouchEnded(TouchTrigger trigger, Touch touch)
    {
    }

    public void OnTouchCancelled(TouchTrigger trigger, Touch touch)
    {
    }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// When the object awakes from loading
    /// </summary>
    public virtual void Awake()
    {
      // Needs a Flow under this object with a MeshSet on the same GameObject; the Flow is found
      // first because the MeshSet and the Idle and Poster animators are read from it.
      Flow = GetComponentInChildren<Flow>();
      MeshSet = Flow.GetComponent<MeshSet>();
      IdleAnimator = MeshSet.FindAnimator("Idle");
      PosterAnimator = MeshSet.FindAnimator("Poster");
      Loader = GetComponentInChildren<ActionLoader>();
      ContinueConditions = FindConditions<ContinueCondition>();
      ReleaseConditions = FindConditions<ReleaseCondition>();
      SnapConditions = FindConditions<SnapCondition>();
    }

    public override void Start()
    {
      base.Start();

      // Snap reads ActionSnap from this GameObject, so one is added here when the object lacks it.
      if (GetComponent<ActionSnap>() == null)
      {
        gameObject.AddComponent<ActionSnap>();
      }

      // The true argument includes triggers on inactive objects, so elements activated later still
      // report touches here.
      TouchTrigger[] touchTriggers = Flow.GetComponentsInChildren<TouchTrigger>(true);

      foreach(TouchTrigger touchTrigger in touchTriggers)
      {
        touchTrigger.Delegate = this;
      }

      Idle();
    }

    public override void Update()
    {
      base.Update();

      if (State == TrapState.Idle && PlayerController.IsAllowedToSnap && ShouldApplySnapConditions)
      {
        ApplyConditions(SnapConditions);
      }

      // Continue conditions are checked every frame for as long as the trap stays Done.
      if (State == TrapState.Done)
      {
        ApplyConditions(ContinueConditions);
      }
    }

    #endregion
  }
}
