using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class Volume_Slider : TorqueComponent, ITickObject
    {
        #region SceneObject Relavent Properties
        /// <summary>
        /// For easy access to the owner as a T2DSceneObject
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        private T2DSceneObject _leftIndicator;
        public T2DSceneObject LeftIndicator
        {
            get { return _leftIndicator; }
            set { _leftIndicator = value; }
        }
        private T2DSceneObject _rightIndicator;
        public T2DSceneObject RightIndicator
        {
            get { return _rightIndicator; }
            set { _rightIndicator = value; }
        }
        #endregion

        public float Volume
        {
            set
            {
                //Clamp the volume between 0 and 1 (with some room for trigger errors)
                float v = MathHelper.Clamp(value, 0, 1);

                //Take the distance between the left and right positions
                Vector2 dist = RightIndicator.Position - OriginalSpot;
                //Multiply for how close we want the indicator from the right, and set the new position for the indicator
                _leftIndicator.Position = OriginalSpot + dist * v;
            }
        }

        #region Object Implementation
        public virtual void ProcessTick(Move move, float dt) { }
        public virtual void InterpolateTick(float k) { }
        public void onPosses()
        {
            SceneObject.Visible = true;
        }

        public void onUnPosses()
        {
            SceneObject.Visible = false;
        }

        private Vector2 OriginalSpot = Vector2.Zero;
        #endregion

        #region TorqueComponent Implementation

        //Copies this component to another component
        //Hint: useful for copy and paste type features.
        //Not Required
        public override void CopyTo(TorqueComponent obj)
        {
            //This needs to happen to handle the inheritance properly
            base.CopyTo(obj);
        }



        protected override bool _OnRegister(TorqueObject owner)
        {
            //Make sure we are not already registered to an owner and that our owner is
            //derived from T2DSceneObject
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            onUnPosses();
            OriginalSpot = _leftIndicator.Position;
            return true;
        }

        protected override void _OnUnregister()
        {
            //Now do the basic unregister
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion
    }
}
