/*
 * Declares the input callbacks a controllable game piece receives. onPosses and onUnPosses mark
 * when control is gained and lost. The other members map one each to a direction or pad button:
 * moveLeft, moveRight, moveUp, moveDown, the A, B, Start and Select buttons, the triggers and the
 * bumpers. ControllablePiece implements all of them, and BasicController.Instance.ControlledItem
 * is assigned such pieces.
 */
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Core;
using Lordato;
using Lordato.Globals;
using Lordato.particles;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Lordato.GhostBackground;
using TalbeRix.Managers;
using TalbeRix;
using RectD = GarageGames.Torque.MathUtil.RectD;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace SaveTheCore
{
    public interface IPieceControllable
    {
        void onPosses();
        void onUnPosses();
        void moveLeft();
        void moveRight();
        void moveUp();
        void moveDown();
        void selectA();
        void selectB();
        void selectStart();
        void selectSelect();
        void rightTrigger();
        void leftTrigger();
        void rightBumper();
        void leftBumper();

    }
}
