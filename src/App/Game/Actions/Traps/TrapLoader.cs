/*
 * Loads and unloads the parent trap's assets: the Idle animator first, then flow elements. Awake
 * chooses between keeping the current or the next element loaded, depending on whether the flow
 * holds a SnapToCurrentElementCondition. After the Idle animator loads or unloads, an idle trap
 * re-enters Idle so it switches between its Idle and Poster elements.
 */
namespace App.Game.Actions.Traps
{
  using App.Game.Actions.Traps.Conditions;
  using App.Game.Flows;
  using IxneTro;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  public class TrapLoader : ActionLoader
  {
    #region Protected

    protected TrapLoaderMode m_Mode;
    protected Flow m_Flow;
    protected TrapController m_Trap;

    protected override void Awake()
    {
      base.Awake();

      m_Trap = GetComponentInParent<TrapController>();
      m_Flow = m_Trap.GetComponentInChildren<Flow>();
      m_Mode = m_Flow.GetComponentInChildren<SnapToCurrentElementCondition>() ? TrapLoaderMode.LoadCurrentFlowElement : TrapLoaderMode.LoadNextFlowElement;
    }

    #endregion

    #region ActionLoader

    protected override IEnumerator Load()
    {
      yield return null;

      if (m_Trap.IdleAnimator && !m_Trap.IdleAnimator.IsLoaded)
      {
        yield return m_Trap.IdleAnimator.Load();
      }

      if (m_Trap.State == TrapState.Idle)
      {
        m_Trap.Idle();
      }

      // Concurrent flows, and flows carrying IdleWhenLastElementNotTriggeredCondition, load every
      // element once and the coroutine then ends.
      if (m_Flow is ConcurrentFlow || m_Flow.GetComponent<IdleWhenLastElementNotTriggeredCondition>())
      {
        foreach (FlowElement element in m_Flow.Elements)
        {
          if (!element.IsLoaded)
          {
            yield return element.Load();
          }
        }
      }

      else while (m_Renderer.isVisible)
      {
        // Otherwise, while the renderer is visible, at most one element is loaded per pass and a
        // frame is yielded when nothing needs loading; the loop ends when the renderer goes off
        // screen.
        if (m_Mode == TrapLoaderMode.LoadCurrentFlowElement && m_Flow.Current != null && !m_Flow.Current.IsLoaded)
        {
          yield return m_Flow.Current.Load();
        }

        else if (m_Mode == TrapLoaderMode.LoadNextFlowElement && m_Flow.Next != null && !m_Flow.Next.IsLoaded)
        {
          yield return m_Flow.Next.Load();
        }

        else
        {
          yield return null;
        }
      }
    }

    protected override void Unload()
    {
      if (m_Trap.IdleAnimator)
      {
        m_Trap.IdleAnimator.Unload();
      }

      if (m_Trap.State == TrapState.Idle)
      {
        m_Trap.Idle();
      }

      foreach (FlowElement element in m_Flow.Elements)
      {
        element.Unload();
      }
    }

    #endregion
  }
}
