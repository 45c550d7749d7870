/*
 * Holds fixed counts of turn angles and of frames per angle.
 */
namespace App.Game.Players
{
    public class PlayerTurn
    {
        public const int NumberOfAngles = 9;
        public const int NumberOfFramesPerAngle = 16;
    }
}
