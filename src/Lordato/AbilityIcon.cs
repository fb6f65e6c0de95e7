/*
 * Shows a paused animated-sprite icon whose frame matches the current main avatar. Registration
 * hides the owner, pauses its animation and adds the component to the tick list. Each tick
 * compares MainAvatar.Instance's name with the cached one. Only when the name changes does it look
 * up the frame in CharacterFrameIndexes2, set that frame, keep the sprite paused and show the
 * icon.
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
    public class AbilityIcon : TorqueComponent, ITickObject
    {

        private GarageGames.Torque.T2D.T2DAnimatedSprite _anim;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        /// <summary>
        /// Cached name of the avatar last shown. Until the first change it holds the enum's default
        /// (zero) value.
        /// </summary>
        private Lordato.Globals.Characters.CharacterNames _currentChar;


        public virtual void ProcessTick(Move move, float dt)
        {
            // There is nothing to match until a main avatar exists, so the icon stays hidden
            // meanwhile.
            if (MainAvatar.Instance == null)
                return;

            if (MainAvatar.Instance.MainAvatarName != _currentChar)
            {
                _currentChar = MainAvatar.Instance.MainAvatarName;
                _anim.SetAnimationFrame(Lordato.Globals.Characters.CharacterFrameIndexes2[_currentChar]);
                // Paused after each frame change so the sprite holds the avatar's frame as a still
                // icon.
                _anim.PauseAnimation();
                SceneObject.Visible = true;
            }

            

        }

        public virtual void InterpolateTick(float k)
        { }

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

            // Hidden until the first avatar change seen in ProcessTick makes it visible.
            SceneObject.Visible = false; ;
            
            _anim = owner as T2DAnimatedSprite;

            ProcessList.Instance.AddTickCallback(owner, this);
            _anim.PauseAnimation();

            return true;

        }


        protected override void _OnUnregister()
        {
            if (SceneObject != null)
            {
                // Removes the owner from the tick list that _OnRegister added it to.
                ProcessList.Instance.RemoveObject(SceneObject);
                
            }
            base._OnUnregister();

        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

    }
}
