/*
 * Runs a firework pickup through a cycle of Ready, Fired and Complete. After a two-second delay it
 * applies a color preset and shows its glow and mesh, which twinkle and spin until the player
 * comes within Radius. Firing hides them, bursts the particle system with colors varied around the
 * mesh color, and plays a sound. Once the particles stop, the firework waits until the player has
 * stayed outside Radius for a second, then becomes Ready again. Glow and mesh scales come from
 * initial, ready and twinkle scales multiplied together.
 */
using System;
using SagoEasing;
using UnityEngine;
using System.Collections;
using App.Game.Players;

namespace App.Game.Actions.Concrete
{
	/// <summary>
	/// Firework controller.
	/// </summary>
	public class FireworkController : MonoBehaviour
	{
		[SerializeField]
		private AudioClip m_AudioClip;

		[SerializeField]
		private FireworkColorPreset m_ColorPreset;
		
		[NonSerialized]
		private GameController m_GameController;
		
		[NonSerialized]
		private MeshRenderer m_GlowRenderer;
		
		[NonSerialized]
		private Transform m_GlowTransform;
		
		/// <summary>
		/// Serialized but hidden in the Inspector; Reset sets opaque green, and ApplyColorPreset
		/// replaces the RGB while keeping alpha.
		/// </summary>
		[SerializeField, HideInInspector]
		private Color m_MeshColor;
		
		[NonSerialized]
		private MeshRenderer m_MeshRenderer;
		
		[NonSerialized]
		private MaterialPropertyBlock m_MeshPropertyBlock;
		
		[NonSerialized]
		private Transform m_MeshTransform;
		
		[NonSerialized]
		private ParticleSystem m_ParticleSystem;
		
		[NonSerialized]
		private PlayerController m_Player;
		
		[SerializeField]
		private float m_Radius;
		
		[NonSerialized]
		private FireworkState m_State;
		
		[NonSerialized]
		private Transform m_Transform;

		public AudioClip AudioClip
		{
			get
			{
				return m_AudioClip;
			}
			set
			{
				m_AudioClip = value;
			}
		}

		public FireworkColorPreset ColorPreset
		{
			get
			{
				return m_ColorPreset;
			}
			set
			{
				m_ColorPreset = value;
			}
		}
		
		public float InitialGlowScale { get; set; }
		
		public float InitialMeshScale { get; set; }
		
		public float ReadyScale { get; set; }
		
		public float TwinkleScale { get; set; }

		public GameController GameController
		{
			get
			{
				m_GameController = m_GameController ?? GetComponentInParent<GameController>();
				return m_GameController;
			}
		}
		
		public MeshRenderer GlowRenderer
		{
			get
			{
				m_GlowRenderer = m_GlowRenderer ?? GlowTransform.GetComponent<MeshRenderer>();
				return m_GlowRenderer;
			}
		}
		
		public Transform GlowTransform
		{
			get
			{
				m_GlowTransform = m_GlowTransform ?? Transform.Find("Glow");
				return m_GlowTransform;
			}
		}

		public MaterialPropertyBlock MeshPropertyBlock
		{
			get
			{
				m_MeshPropertyBlock = m_MeshPropertyBlock ?? new MaterialPropertyBlock();
				return m_MeshPropertyBlock;
			}
		}

		public float MeshAlpha 
		{
			get
			{
				return m_MeshColor.a;
			}
			set
			{
				m_MeshColor.a = value;
			}
		}

		public Color MeshColor
		{
			get
			{
				return m_MeshColor;
			}
			set
			{
				m_MeshColor = value;
			}
		}
		
		public MeshRenderer MeshRenderer
		{
			get
			{
				m_MeshRenderer = m_MeshRenderer ?? MeshTransform.GetComponent<MeshRenderer>();
				return m_MeshRenderer;
			}
		}
		
		public Transform MeshTransform
		{
			get
			{
				m_MeshTransform = m_MeshTransform ?? Transform.Find("Mesh");
				return m_MeshTransform;
			}
		}
		
		public ParticleSystem ParticleSystem
		{
			get
			{
				m_ParticleSystem = m_ParticleSystem ?? GetComponentInChildren<ParticleSystem>();
				return m_ParticleSystem;
			}
		}
		
		public PlayerController Player
		{
			get
			{
				// With no GameController this stays null; the Ready loop then never fires, and the
				// Complete wait ends at once.
				m_Player = m_Player ?? (GameController ? GameController.PlayerController : null);
				return m_Player;
			}
		}
		
		public float Radius
		{
			get
			{
				return m_Radius;
			}
			set
			{
				m_Radius = value;
			}
		}
		
		public FireworkState State
		{
			get
			{
				return m_State;
			}
			set
			{
				m_State = value;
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

		public void Reset()
		{
			MeshColor	= new Color(0f, 1f, 0f, 1f);
			Radius		= 1f;
		}
		
		public IEnumerator Start()
		{
			InitialGlowScale		= Mathf.Max(GlowTransform.localScale.x, GlowTransform.localScale.y);
			InitialMeshScale		= Mathf.Max(MeshTransform.localScale.x, MeshTransform.localScale.y);
			
			GlowRenderer.enabled	= false;
			MeshRenderer.enabled	= false;
			
			GlowTransform.localScale	= Vector3.zero;
			MeshTransform.localScale	= Vector3.zero;
			
			// The firework stays hidden for two seconds before its first Ready.
			yield return new WaitForSeconds(2f);
			
			ApplyColorPreset();
			Ready();
		}
		
		public void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(Transform.position, Radius);
		}
		
		public void Ready()
		{
			// Ready starts only from Unknown or after Complete; calls in any other state are
			// ignored.
			if (State == FireworkState.Unknown || State == FireworkState.Complete) {
				State = FireworkState.Ready;
			}
			else {
				return;
			}
			
			// Stopping the hide first keeps it from fighting the show animation over alpha and
			// scale.
			StopCoroutine("TurnMeshOffAsync");
			StartCoroutine("TurnMeshOnAsync", true);
			StartCoroutine("UpdateReadyAsync");
		}
		
		public void Fire()
		{
			if (State != FireworkState.Ready) {
				return;
			}
			
			State = FireworkState.Fired;
			
			StopCoroutine("TurnMeshOnAsync");
			StartCoroutine("TurnMeshOffAsync", true);
			
			// Emits the system's maximum count at once, then reads the particles back to recolor
			// and flatten them.
			ParticleSystem.Emit(ParticleSystem.maxParticles);
			
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ParticleSystem.maxParticles];
			int count = ParticleSystem.GetParticles(particles);
			
			float min = 0.7f;
			float max = 1.3f;
			
			// Flatten Z
			for (int i = 0; i < particles.Length; i++) {
				ParticleSystem.Particle particle = particles[i];
				
				// Each channel is scaled by a random 0.7 to 1.3, so green 1.0 becomes 0.7 to 1.3;
				// alpha is set to the random factor itself, not scaled.
				Color color = MeshColor;
				color.r *= UnityEngine.Random.Range(min, max);
				color.g *= UnityEngine.Random.Range(min, max);
				color.b *= UnityEngine.Random.Range(min, max);
				color.a = UnityEngine.Random.Range(min, max);
				particle.color = color;
				
				Vector3 position = particle.position;
				// Zeroing z in both position and velocity keeps the burst on the z = 0 plane.
				position.z = 0f;
				particle.position = position;
				
				Vector3 velocity = particle.velocity;
				velocity.z = 0f;
				particle.velocity = velocity;
				
				particles[i] = particle;
			}
			
			// Update particles
			ParticleSystem.SetParticles(particles, count);
			
			// Play firework sound
			if (AudioClip && GameController) {
				GameController.AudioController.Play(AudioClip, Transform);
			}
			
			StartCoroutine("UpdateFiredAsync");
		}
		
		public void Complete()
		{
			if (State != FireworkState.Fired) {
				return;
			}
			
			State = FireworkState.Complete;
			StartCoroutine("UpdateCompleteAsync");
		}
		
		private void ApplyColor()
		{
			// Clearing first removes earlier values such as _Shininess; both renderers then
			// receive the same block.
			MeshPropertyBlock.Clear();
			MeshPropertyBlock.AddColor("_Color", MeshColor);
			MeshRenderer.SetPropertyBlock(MeshPropertyBlock);
			GlowRenderer.SetPropertyBlock(MeshPropertyBlock);
		}
		
		private void ApplyColorPreset()
		{
			// Presets replace the whole color, so the current alpha is saved and restored to keep
			// any fade in progress.
			float alpha = MeshAlpha;
			
			switch (ColorPreset) {
			case FireworkColorPreset.Pink:
				MeshColor = new Color32(0xF9, 0xB4, 0xEF, 0xFF);
				break;
			case FireworkColorPreset.Green:
				MeshColor = new Color32(0x00, 0xFF, 0x67, 0xFF);
				break;
			case FireworkColorPreset.Blue:
				MeshColor = new Color32(0x35, 0xcb, 0xed, 0xff);
				break;
			}
			
			MeshAlpha = alpha;
			ApplyColor();
		}
		
		private void ApplyScale()
		{
			// E.g. initial 2, ReadyScale 1 and TwinkleScale 1.1 give a uniform 2.2; converting
			// from Vector2 sets z to 0.
			GlowTransform.localScale = Vector2.one * InitialGlowScale * ReadyScale * TwinkleScale;
			MeshTransform.localScale = Vector2.one * InitialMeshScale * ReadyScale * TwinkleScale;
		}
		
		private IEnumerator TurnMeshOffAsync(bool animated)
		{
			float initialMeshAlpha = MeshAlpha;
			float targetMeshAlpha = 0f;
			
			float initialReadyScale = ReadyScale;
			float targetReadyScale  = 0f;
			
			float duration = 0.2f;
			float elapsed = 0f;
			float t = 0f;
			
			// Without animation the loop is skipped and the end values are applied at once.
			if (animated) {
				while (elapsed < duration) {
					elapsed += Time.deltaTime;
					t = Mathf.Clamp(elapsed / duration, 0f, 1f);
				    
					MeshAlpha  = Cubic.EaseOut(initialMeshAlpha, targetMeshAlpha, t);
					ReadyScale = Cubic.EaseOut(initialReadyScale, targetReadyScale, t);
				    
					ApplyColor();
					ApplyScale();
				
					yield return null;
				}
			}
			
			MeshAlpha = targetMeshAlpha;
			ReadyScale = targetReadyScale;
			
			ApplyColor();
			ApplyScale();
			
			GlowRenderer.enabled = false;
			MeshRenderer.enabled = false;
		}
		
		private IEnumerator TurnMeshOnAsync(bool animated)
		{
			GlowRenderer.enabled = true;
			MeshRenderer.enabled = true;
			
			float initialMeshAlpha = MeshAlpha;
			float targetMeshAlpha = 1f;
			
			float initialReadyScale = ReadyScale;
			float targetReadyScale  = 1f;
			
			float duration = 0.7f;
			float elapsed = 0f;
			float t = 0f;
			
			if (animated) {
				while (elapsed < duration) {
					elapsed += Time.deltaTime;
					t = Mathf.Clamp(elapsed / duration, 0f, 1f);
					
					MeshAlpha  = Cubic.EaseOut(initialMeshAlpha, targetMeshAlpha, t);
					// Elastic easing lets the scale overshoot and settle, while alpha uses plain
					// cubic easing.
					ReadyScale = Elastic.EaseOut(initialReadyScale, targetReadyScale, t, 3f, 0.85f);
					
					ApplyColor();
					ApplyScale();
				
					yield return null;
				}
			}
			
			MeshAlpha = targetMeshAlpha;
			ReadyScale = targetReadyScale;
			
			ApplyColor();
			ApplyScale();
		}
		
		private IEnumerator UpdateCompleteAsync()
		{
			// The one-second timer advances only while the player is farther than Radius, and
			// coming near resets it. So the firework re-arms only after the player has stayed away
			// a full second.
			float timeout = 1f;
			float elapsed = 0f;
			
			if (Player != null) {
				while (elapsed < timeout) {
					// Player is far
					if ((Transform.position - Player.Transform.position).magnitude > Radius) {
						elapsed += Time.deltaTime;
					}
					// Player is near
					else {
						elapsed = 0f;
					}
				
					yield return null;
				}
			}
			
			Ready();
		}
		
		private IEnumerator UpdateFiredAsync()
		{
			while (ParticleSystem.isPlaying) {
				yield return null;
			}
			
			Complete();
		}
		
		private IEnumerator UpdateReadyAsync()
		{
			// The sign of a random value between -0.5 and 0.5 picks a spin direction of -1 or +1.
			float direction = Mathf.Sign(UnityEngine.Random.Range(0f, 1f) - 0.5f);
			float maxScale = 1.2f;
			float minScale = 0.8f;
			float spinSpeed = UnityEngine.Random.Range(5f, 15f);
			float scaleSpeed = UnityEngine.Random.Range(4f, 6f);
			
			while (State == FireworkState.Ready) {
				if (Player != null) {
					// Firing breaks the loop at once; Fire itself starts the hide and the burst.
					if ((Transform.position - Player.Transform.position).magnitude < Radius) {
						Fire();
						break;
					}
				}
				
				// The sine is mapped from -1..1 to 0..1 to set the twinkle between 0.8 and 1.2;
				// e.g. sin 0 gives 1.0.
				TwinkleScale = Mathf.Lerp(minScale, maxScale, (Mathf.Sin(Time.realtimeSinceStartup * scaleSpeed) + 1f) * 0.5f);
				ApplyScale();
				
				// Uses the same phase inverted: shininess is 1 at the smallest twinkle and 0 at
				// the largest.
				float shininess = Mathf.Lerp(1f, 0f, (Mathf.Sin(Time.realtimeSinceStartup * scaleSpeed) + 1f) * 0.5f);
				
				MeshPropertyBlock.AddFloat("_Shininess", shininess);
				GlowRenderer.SetPropertyBlock(MeshPropertyBlock);
				
				// Both transforms take the mesh's angle plus this frame's step, which keeps them
				// in sync; e.g. speed 10 at 60 fps turns about 0.17 degrees a frame.
				Vector3 eulerAngles = MeshTransform.localEulerAngles;
				eulerAngles.z += spinSpeed * Time.deltaTime * direction;
				GlowTransform.localEulerAngles = eulerAngles;
				MeshTransform.localEulerAngles = eulerAngles;
				
				yield return null;
			}
		}
	}
}
