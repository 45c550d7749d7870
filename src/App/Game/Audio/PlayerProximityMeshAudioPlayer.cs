/*
 * Plays frame-tied clips from a MeshAnimator like MeshAudioPlayer, then scales the AudioSources
 * under this object by the player's distance. Each frame that yields clips restarts a coroutine.
 * Every frame it sets those sources to 1 minus Proximity, which is 0 inside m_InsideRadius and 1
 * beyond m_OutsideRadius. The coroutine ends once no AudioSource remains under this object.
 */
using App.Game.Players;
using System;
using System.Collections;
using IxneTro;
using UnityEngine;

namespace App.Game.Audio
{
  /// <summary>
  /// Changes individual MeshAnimator and AudioSource mix by distance to the player.
  /// </summary>
  public class PlayerProximityMeshAudioPlayer : MonoBehaviour, IMeshAnimatorDelegate
  {
    #region Properties

    /// <summary>
    /// The relative game controller.
    /// </summary>
    public GameController GameController
    {
      get
      {
        if (m_GameController == null)
        {
          m_GameController = GetComponentInParent<GameController>();
        }

        return m_GameController;
      }
    }

    [NonSerialized]
    protected GameController m_GameController;

    #endregion

    #region Inspector

    [SerializeField]
    protected float m_InsideRadius;

    [SerializeField]
    protected float m_OutsideRadius;

    #endregion

    #region Gizmos

    /// <summary>
    /// Green marks the full-volume radius, red the radius where volume reaches zero.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
      Gizmos.color = Color.green;
      Gizmos.DrawWireSphere(Transform.position, m_InsideRadius);
      Gizmos.color = Color.red;
      Gizmos.DrawWireSphere(Transform.position, m_OutsideRadius);
    }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor: full volume within 1
    /// unit, silence beyond 2.5.
    /// </summary>
    public void Reset()
    {
      m_InsideRadius = 1f;
      m_OutsideRadius = 2.5f;
    }

    #endregion

    #region IMeshAnimatorDelegate

    public void OnMeshAnimatorPlay(MeshAnimator animator)
    {
    }

    public void OnMeshAnimatorFrame(MeshAnimator animator)
    {
      AudioClip[] audioClips = null;

      if (animator.Animation != null && animator.Animation.Audio != null)
      {
        audioClips = animator.Animation.Audio.GetAudioClips(animator.CurrentIndex);
      }

      if (audioClips != null)
      {
        foreach (AudioClip audioClip in audioClips)
        {
          GameController.AudioController.Play(audioClip, GetComponent<Transform>());
        }

        // Restarting by name keeps a single volume coroutine running.
        StopCoroutine("ChangeVolumeAsync");
        StartCoroutine("ChangeVolumeAsync");
      }
    }

    public void OnMeshAnimatorStop(MeshAnimator animator)
    {
    }

    #endregion

    #region IEnumerator

    private IEnumerator ChangeVolumeAsync()
    {
      while (true)
      {
        float proximity = Proximity;

        AudioSource[] sources = GetComponentsInChildren<AudioSource>();

        // AudioSourceController moves finished pooled sources back to the AudioController, so when
        // only pooled sources sit here the loop ends after every clip has finished.
        if (sources.Length == 0)
        {
          yield break;
        }

        foreach (AudioSource source in sources)
        {
          // Every source under this object is set, not only those started on this frame.
          source.volume = 1f - proximity;
        }

        yield return null;
      }
    }

    #endregion

    #region Hidden

    /// <summary>
    /// Maps the x-y distance to the player linearly from the inside radius to the outside radius,
    /// clamped to 0 to 1. With radii 1 and 2.5, a distance of 1.75 gives 0.75 / 1.5 = 0.5, so the
    /// sources play at half volume.
    /// </summary>
    float Proximity
    {
      get
      {
        // The player comes from the GameController found among this object's parents.
        Transform player = GameController.PlayerController.Transform;
        Transform destination = this.Transform;
        float distance = Vector2.Distance(destination.position, player.position);
        return Mathf.Clamp((distance - m_InsideRadius) / (m_OutsideRadius - m_InsideRadius), 0f, 1f);
      }
    }

    public Transform Transform
    {
      get
      {
        m_Transform = m_Transform ?? GetComponent<Transform>();
        return m_Transform;
      }
    }

    [NonSerialized]
    protected Transform m_Transform;

    #endregion
  }
}
