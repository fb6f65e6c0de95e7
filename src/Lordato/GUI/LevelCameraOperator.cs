/*
 * Grows or shrinks a scene camera each tick so a controllable piece stays in view, then resets the
 * piece's tracked bounds for the next frame. A lazily created singleton registers itself with the
 * object database and the tick list. The camera has to be handed in through Camera before any tick
 * has an effect. Bounds come from SaveTheCore.ControllablePiece.MinMaxX and MinMaxY, whose X holds
 * the largest coordinate seen and whose Y holds the smallest. The extent is kept between a base
 * size and a maximum size, and the view stays anchored at its bottom edge.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Lordato.Globals;
using Microsoft.Xna.Framework.Graphics;

namespace Lordato.GUI
{
    public class LevelCameraOperator : TorqueObject, ITickObject, IPauseable
    {
        #region CONSTRUCTORS
        public LevelCameraOperator()
        {
            // Scales the per-tick growth step to (0.17, 0.1); shrinking uses 0.4 of this, which is
            // (0.068, 0.04).
            ratio *= speed;
        }
        #endregion

        #region GENERAL METHODS
        public void InterpolateTick(float k) { }

        public void ProcessTick(Move move, float dt)
        {
            // Ticks do nothing until a camera has been set and is still registered.
            if (_camera == null || !_camera.IsRegistered) return;

            // make sure if min is 0, thats ok but not a negitive max
                Vector2 halfExtent = _camera.Extent / 2;
                float maxX = SaveTheCore.ControllablePiece.MinMaxX.X;
                float absMinX = Math.Abs(SaveTheCore.ControllablePiece.MinMaxX.Y);
                if (absMinX > maxX) maxX = absMinX;

                float maxY = SaveTheCore.ControllablePiece.MinMaxY.X;
                float absMinY = Math.Abs(SaveTheCore.ControllablePiece.MinMaxY.Y);
                if (absMinY > maxY) maxY = absMinY;

                // Clamping changes the vector only when the farthest point lies outside the
                // current half extent. For example, at extent 512×288 a point at x 300 clamps to
                // 256, so the camera grows.
                Vector2 centerToMax = Vector2.Clamp(new Vector2(maxX, maxY), Vector2.Zero, halfExtent); //centers of min/max x and y combined
                
                if (centerToMax != new Vector2(maxX, maxY)) _camera.Extent += ratio;
                else _camera.Extent -= ratio * 0.4f ;
                
                _camera.Extent = Vector2.Clamp(_camera.Extent, _baseExtent, _maxExtent);
                // Keeps the bottom edge fixed as the height grows: at height 288, Y is 0, and at
                // the 388 maximum, Y is -50.
                _camera.Position = new Vector2(0, -(_camera.Extent.Y - 288 ) / 2 );
           
            // reinitialize the players max/min values for our next frame
            SaveTheCore.ControllablePiece.MinMaxX = new Vector2(256, -256);
            // The reset values equal half the base extent, so if nothing widens them the view
            // shrinks back toward 512×288.
            SaveTheCore.ControllablePiece.MinMaxY = new Vector2(144, -144);

        }
        #endregion

        #region PRIVATE MEMBER VARIABLES
        private void ClampExtent()
        {
            if (_camera.Extent.X > _maxExtent.X)
            {
                _camera.Extent = _maxExtent;
            }

            if (_camera.Extent.X < _baseExtent.X)
            {
                _camera.Extent = _baseExtent;
            }
        }

        #endregion
        private static LevelCameraOperator _instance;

        private T2DSceneCamera _camera;

        private Vector2 _baseExtent = new Vector2(512, 288); //16:9 ratio 32:18

        private Vector2 _maxExtent = new Vector2(689, 388);

        private float speed = 0.1f;

        private Vector2 ratio = new Vector2(1.7f, 1);

        #region PUBLIC ACCESSORS

        public static LevelCameraOperator Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LevelCameraOperator();

                // Re-registers whenever the instance has been unregistered, so reading Instance
                // after a teardown puts it back in the tick list.
                if (!_instance.IsRegistered)
                {
                    TorqueObjectDatabase.Instance.Register(_instance);
                    ProcessList.Instance.AddTickCallback(_instance);
                }


                return _instance;
            }
        }

        public T2DSceneCamera Camera
        {
            set { _camera = value; }
        }

        #endregion
    }
}
