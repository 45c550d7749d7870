/*
 * One pooled audio source: it forces 2D playback with no play on awake. Whenever its AudioSource
 * is not playing, it clears the clip and moves back under the AudioController so it can be found
 * and reused. The GameController, and through it the AudioController, is looked up among the
 * parents once and cached.
 */
using UnityEngine;

namespace App.Game.Audio
{
  /// <summary>
  /// Controls a source for audio.
  /// </summary>
  [RequireComponent(typeof(AudioSource))]
  public class AudioSourceController : MonoBehaviour
  {
    /// <summary>
    /// The relative audio controller.
    /// </summary>
    public AudioController AudioController
    {
      get
      {
        return this.GameController ? this.GameController.AudioController : null;
      }
    }

    /// <summary>
    /// The relative game controller.
    /// </summary>
    public GameController GameController
    {
      get
      {
        if (m_GameController == null)
        {
          // The first lookup has to happen while the object is still under the GameController;
          // afterwards the cached value is used even while the object is parented elsewhere.
          m_GameController = GetComponentInParent<GameController>();
        }

        return m_GameController;
      }
    }

    [System.NonSerialized]
    protected GameController m_GameController;

    #region MonoBehaviour

    /// <summary>
    /// When the behaviour awakes.
    /// </summary>
    public void Awake()
    {
      AudioSource audioSource = GetComponent<AudioSource>();
      audioSource.spatialBlend = 0f;
      audioSource.playOnAwake = false;
    }

    public void Update()
    {
      AudioSource audioSource = GetComponent<AudioSource>();

      // This runs on every idle frame, re-parenting a source that is already under the
      // AudioController.
      if (!audioSource.isPlaying)
      {
        GetComponent<AudioSource>().clip = null;
        GetComponent<Transform>().parent = AudioController.GetComponent<Transform>();
        GetComponent<Transform>().position = Vector3.zero;
      }
    }

    #endregion
  }
}
