/*
 * Plays the clips tied to each frame of a MeshAnimator. On every frame callback it asks the
 * animation's audio data for the clips at the animator's current index. Each clip is then sent
 * through the GameController's AudioController, attached to this object's transform. The play and
 * stop callbacks do nothing.
 */
using System;
using IxneTro;
using UnityEngine;

namespace App.Game.Audio
{
  /// <summary>
  /// Plays audio based on MeshAnimator playback.
  /// </summary>
  public class MeshAudioPlayer : MonoBehaviour, IMeshAnimatorDelegate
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

    #region IMeshAnimatorDelegate

    public void OnMeshAnimatorPlay(MeshAnimator animator)
    {
    }

    /// <summary>
    /// If a MeshAnimator animates, play an associated audio clip.
    /// </summary>
    public void OnMeshAnimatorFrame(MeshAnimator animator)
    {
      AudioClip[] audioClips = null;

      // Animations without audio data yield no clips, and a null array means no clips for this
      // frame.
      if (animator.Animation != null && animator.Animation.Audio != null)
      {
        audioClips = animator.Animation.Audio.GetAudioClips(animator.CurrentIndex);
      }

      if (audioClips != null)
      {
        foreach (AudioClip audioClip in audioClips)
        {
          // Each clip on the same frame takes its own pooled source.
          GameController.AudioController.Play(audioClip, GetComponent<Transform>());
        }
      }
    }

    public void OnMeshAnimatorStop(MeshAnimator animator)
    {
    }

    #endregion
  }
}
