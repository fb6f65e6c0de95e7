using Lordato.Globals;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using Lordato;
using FarseerGames.FarseerPhysics;
using GarageGames.Torque.Platform;
using FarseerGames.FarseerPhysics.Collisions;
using GarageGames.Torque.GameUtil;

namespace TalbeRix.Menu
{
    /// <summary>
    /// Declares the input callbacks for a menu item. It has the four directions, stop, press and
    /// release pairs for the main, B, X and Back buttons, and start. It also has press and release
    /// pairs for both bumpers, plus onPosses and onUnPosses for gaining and losing control.
    /// </summary>
    public interface IMenuControllable
    {
        void moveLeft();
        void moveRight();
        void moveDown();
        void moveUp();
        void stop();
        void press();
        void release();
        void pressB();
        void releaseB();
        void pressX();
        void releaseX();
		void pressBack();
		void releaseBack();
        void start();
        void rBumperPress();
        void rBumperRelease();
        void lBumperPress();
        void lBumperRelease();

        void onUnPosses();
        void onPosses();
    }
}
