/*
 * On Start, enlarges the object slightly, by a factor that falls linearly from 1.003 at z 0 to
 * 1.001 at z 30.
 */
using UnityEngine;

namespace App.Game
{
	public class SeamHelper : MonoBehaviour
	{
		void Start()
		{
			Transform transform = this.GetComponent<Transform>();
			
			float min = 0f;
			float max = 30f;
			// Example: z 15 gives 0.5 and a scale of 1.002; z below 0 clamps to 1.003 and z beyond
			// 30 clamps to 1.001.
			float lerpToMax = Mathf.Clamp((transform.position.z - min) / (max - min), 0, 1);
			transform.localScale = Vector3.one * Mathf.Lerp(1.003f, 1.001f, lerpToMax);
		}
	}
}
