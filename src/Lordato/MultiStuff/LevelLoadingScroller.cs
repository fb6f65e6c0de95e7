/*
 * Shows a scrolling overlay that fades in while a level loads, either for the local side (Us) or
 * for the other side (Them). On registration the component hides its owner, starts ticking, and
 * hooks BeginLoadingLevelState and EndLoadingLevelState to the pair of event-router names that
 * match ScrollerOwnerEnum. Begin makes the owner visible and sets the fade target to visible; End
 * sets the target to invisible. Each tick, once a random interval expires, it picks a new random
 * scroll direction from a shared table, then steps visibility toward the target and hides the
 * owner once the level reaches zero.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using StarterGame2D;
using GarageGames.Torque.GameUtil;

namespace Lordato.MultiStuff
{
    [TorqueXmlSchemaType]
    public class LevelLoadingScroller : TorqueComponent, ITickObject
    {
        public enum ScrollerOwner { Us, Them }
        /// <summary>
        /// Shared by all instances and filled once by the first registration with four directions
        /// of speed 10: right, left, and the two vertical ones.
        /// </summary>
        static Dictionary<int, Vector2> scrollSpeedDictionary = new Dictionary<int, Vector2>();

        private ScrollerOwner _scrollerOwner;
        private Vector2 ScrollSpeed = new Vector2(10, 0);
        private float _scrollElapsed;
        /// <summary>
        /// Minimum (X) and maximum (Y) seconds between direction changes.
        /// </summary>
        private Vector2 _scrollTimeRange = new Vector2(2, 5);
        private T2DScroller _scroller;
        private bool _scrolling;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public ScrollerOwner ScrollerOwnerEnum
        {
            get { return _scrollerOwner; }
            set { _scrollerOwner = value; }
        }

        private bool shouldBeVisible;
        
        #region ITickObject Members

        public virtual void ProcessTick(Move move, float dt)
        {
            _scrollElapsed -= dt;
            if (_scrollElapsed < 0)
            {
                // The next interval falls between 2 and 5 seconds, and the new direction comes
                // from a random key looked up in the shared table.
                _scrollElapsed = TorqueUtil.GetFastRandomFloat(_scrollTimeRange.X, _scrollTimeRange.Y);
                ScrollSpeed = scrollSpeedDictionary[TorqueUtil.GetFastRandomInt(0, 3)];
                _scroller.ScrollRateX = ScrollSpeed.X;
                _scroller.ScrollRateY = ScrollSpeed.Y;
                if(SceneObject.Layer < 20)
                    SceneObject.Layer = 22;
            }
            float newVisibilityLevel = SceneObject.VisibilityLevel;
            // Visibility moves a third per second, so a full fade takes 3 seconds. Example:
            // starting from 0, it reaches 0.5 after 1.5 seconds.
            if(shouldBeVisible)
                newVisibilityLevel += dt/3;
            else
                newVisibilityLevel -= dt/3;
            SceneObject.VisibilityLevel = MathHelper.Clamp(newVisibilityLevel, 0, 1);
            // Visible switches off only when the clamped level is exactly zero, so a fade-out
            // keeps drawing until it finishes.
            if (SceneObject.VisibilityLevel == 0)
            {
                SceneObject.Visible = false;
            }
            else
            {
                SceneObject.Visible = true;
            }
            
        }
        public virtual void InterpolateTick(float k) { }

        #endregion

		public override void CopyTo(TorqueComponent obj)
		{
			
            base.CopyTo(obj);
		}

        #region Private stuff

        public void BeginLoadingLevelState()
        {
            // Visible is set right away so the fade-in can be seen, and zeroing _scrollElapsed
            // makes the next tick pick a direction at once.
            SceneObject.Visible = true;
            shouldBeVisible = true;
            _scrollElapsed = 0;
            _scrolling = true;
        }

        public void EndLoadingLevelState()
        {
            // The owner is not hidden here; ProcessTick fades it out and hides it once the level
            // reaches zero.
            shouldBeVisible = false;
            _scrolling = false;
        }

        #region Component Setup

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;
            // ProcessTick writes scroll rates through this reference, so the owner is expected to
            // be a T2DScroller.
            _scroller = owner as T2DScroller;

            SceneObject.Visible = false;
            
            ProcessList.Instance.AddTickCallback(base.Owner, this);

            //EventRouters
			if (_scrollerOwner == ScrollerOwner.Them)
			{
				// The event pair is chosen from ScrollerOwnerEnum at registration time, so the
				// enum has to be set before the component registers.
				EventRouter.Instance.add("TheirLoadingLevel", new EventRouter.eventDelegate(BeginLoadingLevelState));
				EventRouter.Instance.add("TheyLoadedLevel", new EventRouter.eventDelegate(EndLoadingLevelState));
			}
			else
			{
				EventRouter.Instance.add("WereLoadingLevel", new EventRouter.eventDelegate(BeginLoadingLevelState));
				EventRouter.Instance.add("WeLoadedLevel", new EventRouter.eventDelegate(EndLoadingLevelState));
			}

            // Only the first registration fills the static table; later ones find it already
            // populated.
            if 
            (scrollSpeedDictionary.Count == 0)
            {
                scrollSpeedDictionary.Add(0, new Vector2(10, 0));
                scrollSpeedDictionary.Add(1, new Vector2(-10, 0));
                scrollSpeedDictionary.Add(2, new Vector2(0, 10));
                scrollSpeedDictionary.Add(3, new Vector2(0, -10));
            }

            return true;
        }

        protected override void _OnUnregister()
        {
            //EventRouters
			if (_scrollerOwner == ScrollerOwner.Them)
			{
				// Unhooks the same event pair picked at registration, again chosen by
				// ScrollerOwnerEnum.
				EventRouter.Instance.remove("TheirLoadingLevel", new EventRouter.eventDelegate(BeginLoadingLevelState));
				EventRouter.Instance.remove("TheyLoadedLevel", new EventRouter.eventDelegate(EndLoadingLevelState));
			}
			else
			{
				EventRouter.Instance.remove("WereLoadingLevel", new EventRouter.eventDelegate(BeginLoadingLevelState));
				EventRouter.Instance.remove("WeLoadedLevel", new EventRouter.eventDelegate(EndLoadingLevelState));
			}

            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion 
        #endregion
    }
}
