/*
 * Shows a level preview image by setting the owner's animation frame from currentLevel on every
 * tick. Levels from 1 to LordatoGlobals.NumLevels select the frame with the same number. Zero,
 * negative and too-large values all fall back to frame 44. The owner's sprite is captured at
 * registration.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.PlatformerDemo;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using Lordato.Menu;
using Lordato.Globals;

namespace Lordato.Menu
{
     [TorqueXmlSchemaType]
    public class levSelPrevImageComponent : TorqueComponent,ITickObject
    {   
        #region Data members

        T2DScroller _filmStrip;
        [TorqueXmlSchemaType]
        public T2DScroller FilmStrip
        {
            get { return _filmStrip; }
            set { _filmStrip = value; }
        }

        T2DAnimatedSprite _anim;

        /// <summary>
        /// Set from outside and read each tick; the setter replaces values above NumLevels or below
        /// zero with 44, but keeps 0.
        /// </summary>
        int _currentLevel;
        [TorqueXmlSchemaType]
        public int currentLevel
        {
            get { return _currentLevel; }
            set { 
            
                _currentLevel = value;
                
                if (_currentLevel > LordatoGlobals.NumLevels)
                {
                    _currentLevel = 44;
                    return;
                }

                if (_currentLevel < 0)
                {
                    _currentLevel = 44;
                    return;
                }
            }
        }

        #endregion

        #region Properties

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #endregion


        #region Public methods
        /// <summary>
        /// For example, with NumLevels at 40, level 7 gives frame 7, while levels 0, -3 and 41 all
        /// give frame 44.
        /// </summary>
        public void setToFrame(int level)
        {
            if(level <= 0)
                level = 44;

            uint levelFrame = 0;

            if (level > LordatoGlobals.NumLevels)
            {
                levelFrame = 44;
            }
            else
            {
                levelFrame = (uint)level;
            }
                
            _anim.SetAnimationFrame(levelFrame);
        }
        #endregion

        #region TorqueComponent
        virtual public void ProcessTick(Move move, float dt)
        {
            // The frame is reapplied every tick, so a change to currentLevel shows on the next
            // tick without any other call.
            setToFrame(_currentLevel);
        }

        virtual public void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion

        #region TorqueObject
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            // Assigned before AddTickCallback, so the sprite is already cached when the first tick
            // calls setToFrame.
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
        #endregion
     }
}
