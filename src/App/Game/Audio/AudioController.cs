/*
 * Plays clips on pooled child AudioSourceController objects. Play takes a source that is not
 * playing, or creates one, parents it to this controller or to a given transform, zeroes its local
 * pose and plays the clip at full volume in 2D. Finished sources move themselves back under this
 * controller, where they can be reused, and a coroutine started in OnEnable trims the children to
 * five once a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App.Game.Audio
{
  /// <summary>
  /// Controls audio on the global scale.
  /// </summary>
  public class AudioController : MonoBehaviour
  {
    /// <summary>
    /// Plays the specified audio clip from this controller's location.
    /// </summary>
    public void Play(AudioClip audioClip)
    {
      Play(audioClip, null);
    }

    /// <summary>
    /// Plays the specified audio clip using the specified Transforms position.
    /// </summary>
    public void Play(AudioClip audioClip, Transform transform)
    {
      // A null clip is ignored and no source is taken.
      if (audioClip != null)
      {
        AudioSourceController sourceController = FindOrCreateSourceController();

        // Global sound
        if (transform == null)
        {
          sourceController.GetComponent<Transform>().parent = GetComponent<Transform>();
          sourceController.GetComponent<Transform>().localPosition = Vector3.zero;
          sourceController.GetComponent<Transform>().localRotation = Quaternion.identity;
          sourceController.GetComponent<Transform>().localScale = Vector3.one;
        }

        // Single source
        else
        {
          // Parenting to the given transform makes the source follow it while the clip plays.
          sourceController.GetComponent<Transform>().parent = transform;
          sourceController.GetComponent<Transform>().localPosition = Vector3.zero;
          sourceController.GetComponent<Transform>().localRotation = Quaternion.identity;
          sourceController.GetComponent<Transform>().localScale = Vector3.one;
        }

        AudioSource audioSource = sourceController.GetComponent<AudioSource>();
        audioSource.clip = audioClip;
        audioSource.volume = 1f;
        audioSource.spatialBlend = 0f;
        audioSource.Play();
      }
    }

    #region MonoBehaviour

    /// <summary>
    /// Unity stops coroutines when the object is disabled, so the cleanup loop restarts on each
    /// enable.
    /// </summary>
    void OnEnable()
    {
      StartCoroutine(CleanupAsync());
    }

    #endregion

    #region Hidden

    /// <summary>
    /// Once a second destroys children beyond five, taking them from the end of the
    /// hierarchy-ordered list. Sources currently parented under other transforms are not children
    /// here, so they are neither counted nor destroyed.
    /// </summary>
    IEnumerator CleanupAsync()
    {
      while (true)
      {
        List<AudioSourceController> sourceControllers = new List<AudioSourceController>(GetComponentsInChildren<AudioSourceController>());

        while (sourceControllers.Count > 5)
        {
          int index = sourceControllers.Count - 1;
          AudioSourceController sourceController = sourceControllers[index];
          sourceControllers.RemoveAt(index);
          GameObject.Destroy(sourceController.gameObject);
        }

        yield return new WaitForSeconds(1f);
      }
    }

    #endregion

    /// <summary>
    /// Creates a source controller.
    /// </summary>
    public AudioSourceController CreateSourceController()
    {
      GameObject go = new GameObject();
      go.name = "AudioSourceController";
      Transform transform = go.GetComponent<Transform>();
      // New sources start under this controller so FindSourceController and cleanup can see them.
      transform.parent = GetComponent<Transform>();
      transform.localPosition = Vector3.zero;
      transform.localRotation = Quaternion.identity;
      transform.localScale = Vector3.one;
      // RequireComponent on AudioSourceController makes AddComponent add the AudioSource as well.
      AudioSourceController sourceController = go.AddComponent<AudioSourceController>();
      return sourceController;
    }

    /// <summary>
    /// Finds an existing source controller.
    /// </summary>
    public AudioSourceController FindSourceController()
    {
      return GetComponentInChildren<AudioSourceController>();
    }

    /// <summary>
    /// Finds an existing or creates a source controller. 
    /// </summary>
    public AudioSourceController FindOrCreateSourceController()
    {
      // Only the first child source is checked: if it is playing, a new one is created even when
      // another child is idle, so overlapping clips grow the pool until cleanup trims it.
      AudioSourceController sourceController = FindSourceController();
      AudioSource source = sourceController ? sourceController.GetComponent<AudioSource>() : null;

      if (sourceController == null || (source && source.isPlaying))
      {
        sourceController = CreateSourceController();
      }

      return sourceController;
    }
  }
}
