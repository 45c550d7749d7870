/*
 * Starts its AudioSource when the player is within 5 units on the x-y plane and stops it beyond
 * that. In range, the volume is 0.5 minus distance over 5, clamped to 0 to 0.5, so 1 unit gives
 * 0.3 and 2.5 units or more give 0. Playback starts at the volume left from earlier frames, 0 at
 * first.
 */
using UnityEngine;
using App.Game.Players;

namespace App.Game.Audio
{
  public class PlayerProximityAudioPlayer : MonoBehaviour
  {
    private Transform m_PlayerTransform;
    private AudioSource m_AudioSource;
    private float m_DistanceThreshold;

    // Use this for initialization
    void Start()
    {
      // The player is the first PlayerController found under this object's root.
      m_PlayerTransform = transform.root.GetComponentInChildren<PlayerController>().transform;
      m_AudioSource = GetComponent<AudioSource>();
      m_DistanceThreshold = 5f;
      m_AudioSource.volume = 0.0f;
      m_AudioSource.spatialBlend = 0f;
    }

    // Update is called once per frame
    void Update()
    {
      var distToPlayer = Vector2.Distance(transform.position, m_PlayerTransform.position);

      if (distToPlayer < m_DistanceThreshold && !m_AudioSource.isPlaying)
      {
        m_AudioSource.Play();
      }
      else if (distToPlayer < m_DistanceThreshold && m_AudioSource.isPlaying)
      {
        float vol = Mathf.Clamp(0.5f - (distToPlayer / m_DistanceThreshold), 0f, .5f);
        m_AudioSource.volume = vol;
      }
      else if (distToPlayer > m_DistanceThreshold && m_AudioSource.isPlaying)
      {
        m_AudioSource.Stop();
      }
    }
  }
}
