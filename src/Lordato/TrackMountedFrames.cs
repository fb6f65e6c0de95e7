/*
 * Makes an animated sprite mirror the frame of the animated sprite it is mounted on, while staying
 * paused. The first tick after registration reads the mount, copies its size and returns without
 * copying a frame. Later ticks copy the mount's current frame whenever the two differ, and pause
 * this sprite if it is playing. The mount is read only once, so a later change of mount is not
 * followed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lordato;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using GarageGames.Torque;
using GarageGames.Torque.Core;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace Lordato
{
   [TorqueXmlSchemaType()]
    public class TrackMountedFrames : TorqueComponent, ITickObject
    {

        private GarageGames.Torque.T2D.T2DAnimatedSprite _anim;
        private GarageGames.Torque.T2D.T2DAnimatedSprite _mountedAnimation;
       
        /// <summary>
        /// Set on the first tick so that the mount lookup and the size copy happen only once.
        /// </summary>
        private bool foundMount = false;
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }


        public virtual void ProcessTick(Move move, float dt)
        {

            if (!foundMount)
            {

                _mountedAnimation = SceneObject.MountedTo as GarageGames.Torque.T2D.T2DAnimatedSprite;

                foundMount = true;

                if (_anim.Size != _mountedAnimation.Size)
                {

                    _anim.Size = _mountedAnimation.Size;
                }
                return;
            }


            if (_anim.CurrentFrame != _mountedAnimation.CurrentFrame)
            {
                // Mount frames 1 to 42 are copied as they are, and any frame above 42 or below 1
                // is shown as frame 44 instead. For example, a mount on frame 17 gives 17, while a
                // mount on frame 0 or 43 gives 44.
                if (_mountedAnimation.CurrentFrame > 42 || _mountedAnimation.CurrentFrame < 1)
                {
                    _anim.SetAnimationFrame(44);

                }
                else
                {
                    _anim.SetAnimationFrame(_mountedAnimation.CurrentFrame);
                }
            }
            

            
            // Pausing on every tick stops this sprite from advancing by itself, so its frame
            // changes only when the mount's frame does.
            if(_anim.IsAnimationPlaying)
                _anim.PauseAnimation();

        }

        public virtual void InterpolateTick(float k){}

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
          
        }


        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(Owner is T2DSceneObject))
                return false;

            _anim = owner as T2DAnimatedSprite;

            ProcessList.Instance.AddTickCallback(owner, this);

            return true;

        }

        
        protected override void _OnUnregister()
        {
           
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
