/*
 * Audio manager states: Unknown, which is the default, and Quit.
 */
using UnityEngine;

namespace JalteTra
{
	public enum AudioManagerState
	{
		
		Unknown,
		Quit
		
	}
	
}
