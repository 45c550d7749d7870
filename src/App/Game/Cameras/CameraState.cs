/*
 * Camera states; Idle is the default zero value, then Player and Other.
 */
namespace App.Game.Cameras
{
	public enum CameraState
	{
		Idle,
		Player,
		Other
	}
	
}
