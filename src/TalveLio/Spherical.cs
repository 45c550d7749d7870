/*
 * Plain struct of three floats, Radius, Theta and Phi, all zero by default.
 */
using UnityEngine;

namespace TalveLio
{

	public struct Spherical
	{

		public float Radius;
		public float Theta;
		public float Phi;

	}

}
