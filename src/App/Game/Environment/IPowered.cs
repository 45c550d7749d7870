/*
 * Contract for objects that are switched by PowerOn and PowerOff.
 */
namespace App.Game.Environment
{

	public interface IPowered
	{

		void PowerOn();
		void PowerOff();

	}

}
