/*
 * Keeps exactly one SubwayStop active, the current one, and turns off one raccoon sensor tied to
 * it. Awake picks the first stop, and Subway.WaitingForStop calls UpdateCurrentStop on each
 * arrival to step to the next stop, wrapping after the last one.
 */
using App.Game.Actions.Sensors;
using UnityEngine;

public class SubwayStationController : MonoBehaviour 
{
#region Editor Variables

	[SerializeField] protected SubwayStop[] Stops;
	[SerializeField] protected SensorController[] Raccoons;

#endregion
	
#region Member Variables
	
	[System.NonSerialized] protected SubwayStop[] m_Stops;

#endregion

#region Monobehaviours
	
	protected void Awake()
	{
		UpdateCurrentStop();
	}
	
#endregion

#region Public Methods
	
	public void UpdateCurrentStop()
	{
		// The first call starts at index 1, not 0; with 3 stops the sequence is 1, 2, 0, 1 and so
		// on.
		if (CurrentStop == null)
		{
			CurrentStop = 1;
		}
		else if (CurrentStop == Stops.Length - 1)
		{
			CurrentStop = 0;
		}
		else
		{
			CurrentStop = CurrentStop + 1;
		}
		
		for (int i = 0; i < Stops.Length; i++)
		{
			if (i == CurrentStop)
			{
				Stops[i].gameObject.SetActive(true);
			}
			else
			{
				Stops[i].gameObject.SetActive(false);
			}
		}

		// Turns off the raccoon for the stop before the current one, wrapping around. With 3 stops
		// and 3 raccoons, stop 1 turns off raccoon 0, stop 2 raccoon 1 and stop 0 raccoon 2, and
		// all others are first turned back on. Raccoons needs at least Stops.Length - 1 entries,
		// and at least one, for the index to be valid.
		int raccoonIndex = CurrentStop == 0 ? Raccoons.Length-1 : CurrentStop.Value-1;
		foreach(SensorController raccoon in Raccoons)
		{
			raccoon.enabled = true;
		}
		Raccoons[raccoonIndex].enabled = false;
	}
	
#endregion
	
#region Properties

	protected int? CurrentStop { get; set; }
	
#endregion
	
}
