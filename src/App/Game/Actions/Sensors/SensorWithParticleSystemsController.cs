/*
 * A sensor that plays its child particle systems and a random sound clip when hit. The particle
 * systems and the AudioSource are looked up on first use and cached. Awake applies the configured
 * playback speed, and Hit starts the effects before the base hit logic runs.
 */
using UnityEngine;

namespace App.Game.Actions.Sensors {
	public class SensorWithParticleSystemsController : SensorController {
		[SerializeField]
		protected AudioClip[] m_SFX;
		[System.NonSerialized]
		protected ParticleSystem[] m_ParticleSystems;
		[System.NonSerialized]
		protected AudioSource m_AudioSource;
		[Range(0.1f, 10.0f)]
		[SerializeField]
		protected float m_ParticleSystemSpeed = 1.0f;

		protected ParticleSystem[] ParticleSystems {
			get {
				m_ParticleSystems = m_ParticleSystems ?? GetComponentsInChildren<ParticleSystem>();
				return m_ParticleSystems;
			}
		}

		protected AudioSource AudioSource {
			get {
				m_AudioSource = m_AudioSource ?? GetComponent<AudioSource>();
				return m_AudioSource;
			}
		}

		public override void Hit() {
			PlayParticleSystems();
			base.Hit();
		}

		public override void Update() {
			base.Update();

			// Moves straight from Hit to Done when the current hit animation has exactly one mesh.
			if (State == SensorState.Hit && Flow.Current.HitAnimator.Animation.Meshes.Length == 1) {
				State = SensorState.Done;
			}
		}

		public override void Awake() {
			base.Awake();
			SetPlaybackSpeeds();
		}

		protected void SetPlaybackSpeeds() {
			foreach (var system in ParticleSystems) {
				system.playbackSpeed = m_ParticleSystemSpeed;
			}
		}

		protected void PlayParticleSystems() {
			bool allSystemsStopped = true;

			foreach (var system in ParticleSystems) {
				// Any playing system clears the flag. With no particle systems the flag stays
				// true, so the sound still plays.
				allSystemsStopped = system.isPlaying ? false : allSystemsStopped;
			}

			if (allSystemsStopped) {
				foreach (var system in ParticleSystems) {
					// The speed is applied again on every play, so a changed value takes effect at
					// the next hit.
					system.playbackSpeed = m_ParticleSystemSpeed;
					system.Play();
				}
				PlaySFX();
			}
		}

		protected void PlaySFX() {
			if (m_SFX.Length == 0) {
				return;
			}
			// The integer overload excludes the upper bound: with three clips the index is 0, 1 or
			// 2.
			int i = Random.Range(0, m_SFX.Length);
			var clip = m_SFX[i];

			AudioSource.clip = clip;
			AudioSource.Play();
		}
	}
}
