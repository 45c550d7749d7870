/*
 * Every frame, copies this object's live particles into a reused buffer, sets each one's
 * axisOfRotation to the unit vector of the chosen axis, and writes them back.
 */
using UnityEngine;

public class ConstrainParticleRotationAxis : MonoBehaviour
{

	public enum Axis
	{
		X			=	0,
		Y			=   1,
		Z			=	2
	}

	[SerializeField]
	protected Axis				m_Axis = Axis.Z;	
	[System.NonSerialized]
	protected ParticleSystem	m_ParticleSystem;		
	[System.NonSerialized]
	protected ParticleSystem.Particle[]	m_Particles;
	[System.NonSerialized]
	protected Vector3?			m_ConstraintAxis;

	protected	ParticleSystem					ParticleSystem { get { m_ParticleSystem = m_ParticleSystem ?? GetComponent<ParticleSystem>(); return m_ParticleSystem; } }
	/// <summary>
	/// The buffer is sized once from maxParticles, and GetParticles fills at most its length.
	/// </summary>
	protected	ParticleSystem.Particle[]		Particles { get { m_Particles = m_Particles ?? new ParticleSystem.Particle[ParticleSystem.maxParticles]; return m_Particles; } }
	
	protected Vector3 ConstraintAxis {
		get {
			// The vector is worked out on first use and then cached, so changing m_Axis later has
			// no effect.
			if(!m_ConstraintAxis.HasValue)
			{
				switch(m_Axis)
				{
					
				case Axis.X:
					m_ConstraintAxis = new Vector3(1,0,0);
					break;
					
				case Axis.Y:
					m_ConstraintAxis = new Vector3(0,1,0);
					break;
					
				case Axis.Z:
					m_ConstraintAxis = new Vector3(0,0,1);
					break;
					
				}
			}
				
			return m_ConstraintAxis.Value;
		}
	}

	void Update() {
		
		ConstrainToAxis();
		
	}

	protected void ConstrainToAxis()
	{
		
		int actualCount = ParticleSystem.GetParticles(Particles);
		
		for (int j=0; j<actualCount; j++)
		{
			Particles[j].axisOfRotation = ConstraintAxis;
		}
		
		// Passing actualCount writes back only the live particles read above.
		ParticleSystem.SetParticles(Particles, actualCount);
		
	}
	
}
