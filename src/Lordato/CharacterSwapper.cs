/*
 * Shows on an animated sprite the character the main avatar would switch to, and performs that
 * switch when swap is called. Each instance stores itself in one of two static slots based on its
 * SwapButton: B goes to CharSwapperB and any other button to CharSwapperY. It takes its starting
 * NextCharacter from the matching static default, so those defaults must be set before
 * registration. Because swap trades the avatar's current character with the one shown, repeated
 * swaps toggle between the same two characters.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Lordato.Globals;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework.Input;

namespace Lordato
{
    /// <summary>
    /// Shows the character the main avatar can be swapped to, and performs the swap.
    /// </summary>
    [TorqueXmlSchemaType]
    public class CharacterSwapper : TorqueComponent,
        ITickObject
    {
        Characters.CharacterNames _nextCharacter;
        XGamePadDevice.GamePadObjects _swapButton;
        T2DAnimatedSprite _animSprite;

        /// <summary>
        /// These hold the most recently registered swapper for each button; swap compares itself
        /// against them to choose which enable flag on RequirementComponent gates it.
        /// </summary>
        public static CharacterSwapper CharSwapperB;
        public static CharacterSwapper CharSwapperY;

        /// <summary>
        /// These are read only in _OnRegister, so changing them later does not affect swappers that
        /// are already registered.
        /// </summary>
        public static Characters.CharacterNames DefaultButtonB;
        public static Characters.CharacterNames DefaultButtonY;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public Characters.CharacterNames NextCharacter
        {
            get { return _nextCharacter; }
            set { _nextCharacter = value; }
        }

        public XGamePadDevice.GamePadObjects SwapButton
        {
            get { return _swapButton; }
            set { _swapButton = value; }
        }

        public void ProcessTick(Move move, float dt)
        {
        }

        public void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            CharacterSwapper cloneObject = obj as CharacterSwapper;
            cloneObject.SwapButton = SwapButton;
            cloneObject.NextCharacter = NextCharacter;
        }

        /// <summary>
        /// Pausing right after the frame is set keeps the sprite on the chosen character's frame
        /// instead of letting the animation run on. This relies on _animSprite, which is set only
        /// when the owner is a T2DAnimatedSprite.
        /// </summary>
        public void setNextCharacter(Characters.CharacterNames next)
        {
            _nextCharacter = next;
            setAnimationFrame();
            _animSprite.PauseAnimation();
        }

        public void swap()
        {
            
            // An instance that is in neither static slot skips both enable checks and always
            // performs the swap.
            if (CharSwapperY == this)
            {
                if (!RequirementComponent.Instance.SwapYEnabled)
                {
                    return;
                }
            }
            else if (CharSwapperB == this)
            {
                if (!RequirementComponent.Instance.SwapBEnabled)
                {
                    return;
                }
            }
            // For example, with the avatar as A and this swapper showing B, the avatar becomes B,
            // the swapper's next character becomes A, and the sprite is switched to A's frame.
            Characters.CharacterNames _lastChar = MainAvatar.Instance.MainAvatarName;
            MainAvatar.Instance.setTo(_nextCharacter);
            _nextCharacter = _lastChar;
            setAnimationFrame();
        }

        protected void setAnimationFrame()
        {
            // The frame is looked up by the enum value's name string, so every character name must
            // have an entry in CharacterFrameIndexes.
            _animSprite.SetAnimationFrame(Characters.CharacterFrameIndexes[_nextCharacter.ToString()]);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }
            // This overwrites any NextCharacter value set through the property or copied by CopyTo
            // before registration.
            if (_swapButton == XGamePadDevice.GamePadObjects.B)
            {
                _nextCharacter = DefaultButtonB;
                CharSwapperB = this;
            }
            else
            {
                _nextCharacter = DefaultButtonY;
                CharSwapperY = this;
            }
            // The owner is hidden when it registers; nothing in this component makes it visible
            // again.
            SceneObject.Visible = false;
            _animSprite = SceneObject as T2DAnimatedSprite;
            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(GarageGames.Torque.Core.TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
