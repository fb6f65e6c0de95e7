/*
 * A component attached to an animated sprite that shows one chosen character as a still frame. On
 * registration it keeps the owner as an animated sprite and publishes itself through the static
 * Instance, so the most recently registered avatar is the one reached there. setTo looks up the
 * character's frame index by the enum value's name, jumps the sprite to that frame and pauses the
 * animation.
 */
#region

using System;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;
using GarageGames.Torque.MathUtil;

#endregion

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class MainAvatar : TorqueComponent, ITickObject
    {
        #region Accessors

        [XmlIgnore]
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        [XmlIgnore]
        public static MainAvatar Instance;
        private Lordato.Globals.Characters.CharacterNames _mainAvatar; 

        [XmlIgnore]
        public Lordato.Globals.Characters.CharacterNames MainAvatarName
        {
            get
            {
                return _mainAvatar;
            }
            set
            {
                _mainAvatar = value;
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Null when the owner is a scene object but not an animated sprite, so setTo needs an
        /// animated sprite owner.
        /// </summary>
        private T2DAnimatedSprite _animSprite;

        #endregion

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
            MainAvatar mA = obj as MainAvatar;
            // Copies the selected character name so the clone keeps the same selection.
            mA.MainAvatarName = this.MainAvatarName;
        }

        public void setTo(Lordato.Globals.Characters.CharacterNames nextChar)
        {
            _mainAvatar = nextChar;
            // CharacterFrameIndexes is keyed by the enum name as a string, so every CharacterNames
            // value needs a matching entry.
            _animSprite.SetAnimationFrame(Lordato.Globals.Characters.CharacterFrameIndexes[_mainAvatar.ToString()]);
            // Pausing holds the sprite on the chosen frame instead of letting it play on.
            _animSprite.PauseAnimation();
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;
            if (!(owner is T2DSceneObject)) return false;
            _animSprite = owner as T2DAnimatedSprite;
            Instance = this;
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
