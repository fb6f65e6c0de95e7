/*
 * Shows a level number as an animation frame on its owner. Each instance uses Identifier to pick
 * one of four static counters, and all instances share those counters. Every tick it compares the
 * selected counter with the last value shown and calls SetAnimationFrame only when the value has
 * changed. When the "StartGameWait" event fires, the owner is taken off the process list and the
 * frame stops updating.
 */
using System;
using System.Collections.Generic;
using Lordato.Globals;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GameUtil;

namespace Lordato.MultiStuff
{
    [TorqueXmlSchemaType]
    public class MultiLevelIdentifierComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Chooses which of the four static counters this instance displays.
        /// </summary>
        public enum LevelIdentifier { OurLevel1, OurLevel2, TheirLevel1, TheirLevel2 };
        private LevelIdentifier _identifier;

        T2DAnimatedSprite _anim;

        /// <summary>
        /// Shared counters that start at 1. Each value is cast to uint and used directly as the
        /// frame index, so level 2 shows frame 2.
        /// </summary>
        public static int OurLevel1 = 1;
        public static int OurLevel2 = 1;
        public static int TheirLevel1 = 1;
        public static int TheirLevel2 = 1;

        public LevelIdentifier Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }

        /// <summary>
        /// Last value sent to the sprite. It starts at 0, so the first tick with a counter of 1
        /// sets frame 1.
        /// </summary>
        int currentLevel;

        /// <summary>
        /// Gets the scene object associated to this component.
        /// </summary>
        /// <returns>T2DSceneObject</returns>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        #region overrides

        /// <summary>
        /// For example, if OurLevel2 goes from 1 to 3, the next tick sees currentLevel 1 differ
        /// from 3 and sets frame 3. After that no call is made until the counter changes again.
        /// </summary>
        public virtual void ProcessTick(Move move, float dt)
        {
            switch (_identifier)
            {
                case LevelIdentifier.OurLevel1:
                    {
                        if (OurLevel1 != currentLevel)
                        {
                            currentLevel = OurLevel1;
                            _anim.SetAnimationFrame((uint)currentLevel);
                        }
                    }
                    break;
                case LevelIdentifier.OurLevel2:
                    {
                        if (OurLevel2 != currentLevel)
                        {
                            currentLevel = OurLevel2;
                            _anim.SetAnimationFrame((uint)currentLevel);
                        }
                    }
                    break;
                case LevelIdentifier.TheirLevel1:
                    {
                        if (TheirLevel1 != currentLevel)
                        {
                            currentLevel = TheirLevel1;
                            _anim.SetAnimationFrame((uint)currentLevel);
                        }
                    }
                    break;
                case LevelIdentifier.TheirLevel2:
                    {
                        if (TheirLevel2 != currentLevel)
                        {
                            currentLevel = TheirLevel2;
                            _anim.SetAnimationFrame((uint)currentLevel);
                        }
                    }
                    break;
                // Reached only for Identifier values outside the four named ones. Nothing happens
                // in that case.
                default:
                    return;
            }
        }

        #endregion overrides

        #region ITickObject Members

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        #region TorqueComponent overrides

        /// <summary>
        /// Assists in copying the settings of one particular component to another.
        /// </summary>
        /// <param name="obj">TorqueComponent</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion TorqueComponent overrides

        public void gameStarted()
        {
            // Removes the owner from the process list, which stops these ticks. The last frame set
            // stays on screen.
            ProcessList.Instance.RemoveObject(SceneObject);
        }

        /// <summary>
        /// Register any interfaces (mostly Managers) that this component uses/interacts with.
        /// </summary>
        /// <param name="owner">TorqueObject</param>
        /// <returns>success</returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            // The owner must be a T2DAnimatedSprite for frame changes to work. For any other
            // T2DSceneObject, _anim is null.
            _anim = owner as T2DAnimatedSprite;
            // Subscribes to "StartGameWait". _OnUnregister removes the same handler.
            EventRouter.Instance.add("StartGameWait", new EventRouter.eventDelegate(this.gameStarted));
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }

        /// <summary>
        /// Unregister any interfaces (mostly Managers) registered as part of _OnRegister.
        /// </summary>
        protected override void _OnUnregister()
        {
            EventRouter.Instance.remove("StartGameWait", new EventRouter.eventDelegate(this.gameStarted));
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
