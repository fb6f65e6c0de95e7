/*
 * Keeps its owner sprite hidden until a RoundStarted event arrives, then shows it frozen on the
 * frame that belongs to the main avatar. The handler is added to EventRouter on registration and
 * removed on unregistration; the tick methods do nothing.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;




using Microsoft.Xna.Framework;
using GarageGames.Torque.GUI;
using GarageGames.Torque.GameUtil;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class SepiaFrameImage : TorqueComponent, ITickObject
    {

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #region ITickObject Members

        public virtual void ProcessTick(Move move, float dt)
        {
        }

        public virtual void InterpolateTick(float k)
        {
        }
        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        /// <summary>
        /// Picks the frame by looking up MainAvatar.Instance.MainAvatarName in
        /// Characters.CharacterFrameIndexes2, then pauses so the sprite stays on that frame. The
        /// owner must be a T2DAnimatedSprite here, although registration only checks for
        /// T2DSceneObject.
        /// </summary>
        public void roundStarted()
        {
            (SceneObject as T2DAnimatedSprite).SetAnimationFrame(Lordato.Globals.Characters.CharacterFrameIndexes2[MainAvatar.Instance.MainAvatarName]);
            (SceneObject as T2DAnimatedSprite).PauseAnimation();


           SceneObject.Visible=true;
        }
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            if (!(owner is T2DSceneObject)) return false;


            EventRouter.Instance.add("RoundStarted", new EventRouter.eventDelegate(roundStarted));

           
           SceneObject.Visible=false;
           return true;		
        }

        protected override void _OnUnregister()
        {

            // Removes the handler with a new delegate for the same method and instance, which
            // compares equal to the one added in _OnRegister.
            EventRouter.Instance.remove("RoundStarted", new EventRouter.eventDelegate(roundStarted));
            
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
