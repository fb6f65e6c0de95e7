/*
 * Shows or hides one of eight level markers in a two-player match and sets the marker's sprite
 * frame to the chosen level. When the "StartGameWait" event fires, gameStart reads the four level
 * numbers from MultiLevelIdentifierComponent, swaps our values with theirs on the non-host side,
 * and picks a frame by Identifier. The "LevelFinished" event hides the Our marker whose slot
 * equals MultiGlobals.MultiIndex. Each tick hides Their markers once the opponent's index passes
 * them, and hides OurFourth once we finish. Code here only ever sets Visible to false, so a marker
 * stays hidden once hidden.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.GameUtil;
using Lordato.Globals;

namespace Lordato.MultiStuff
{
    [TorqueXmlSchemaType]
    public class InGameLevelIdentifier : TorqueComponent, ITickObject
    {
        #region PUBLIC TYPES

        /// <summary>
        /// Names the slot a marker stands for: four slots for the local side and four for the
        /// opponent, numbered like MultiIndex 0 to 3.
        /// </summary>
        public enum LevelIdentifier
        {
            OurFirst,
            OurSecond,
            OurThird,
            OurFourth,
            TheirFirst,
            TheirSecond,
            TheirThird,
            TheirFourth
        }

        #endregion

        #region GENERAL METHODS

        public void ProcessTick(Move move, float dt)
        {
            // Skips the switch while the opponent's index and both finished flags equal the values
            // stored in theirLastIndex, _weFinished and _theyFinished.
            if (Lordato.Globals.MultiGlobals.TheirMultiIndex == theirLastIndex &&
                Lordato.Globals.MultiGlobals.WeFinishedPlaying == _weFinished &&
                Lordato.Globals.MultiGlobals.TheyFinishedPlaying == _theyFinished) return;
            switch (Identifier)
            {
                case LevelIdentifier.OurFirst:
                    break;
                case LevelIdentifier.OurSecond:
                    break;
                case LevelIdentifier.OurThird:
                    break;
                case LevelIdentifier.OurFourth:
                    // OurFourth is hidden here by the finished flag, as well as by levelFinished
                    // when MultiIndex is 3.
                    if (Lordato.Globals.MultiGlobals.WeFinishedPlaying) SceneObject.Visible = false;
                    break;
                case LevelIdentifier.TheirFirst:
                    // Each Their marker hides once the opponent's index exceeds its slot. For
                    // example, index 2 hides TheirFirst and TheirSecond but leaves TheirThird and
                    // TheirFourth.
                    if (Lordato.Globals.MultiGlobals.TheirMultiIndex > 0) SceneObject.Visible = false;
                    break;
                case LevelIdentifier.TheirSecond:
                    if (Lordato.Globals.MultiGlobals.TheirMultiIndex > 1) SceneObject.Visible = false;
                    break;
                case LevelIdentifier.TheirThird:
                    if (Lordato.Globals.MultiGlobals.TheirMultiIndex > 2) SceneObject.Visible = false;
                    break;
                case LevelIdentifier.TheirFourth:
                    if (Lordato.Globals.MultiGlobals.TheirMultiIndex > 3) SceneObject.Visible = false;
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Interpolate the ObjectState from last tick to current tick.  This is done so the
        /// scenegraph gets a nice smoothly changing signal for where this object is rendered.
        /// </summary>
        /// <param name="k">How much to interpolate (a value between 0 and 1).</param>
        public void InterpolateTick(float k)
        {
        }

        #endregion

        #region HELPER METHODS

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        public void gameStart()
        {
            int ourLevel1 = MultiLevelIdentifierComponent.OurLevel1, ourLevel2 = MultiLevelIdentifierComponent.OurLevel2;
            int theirLevel1 = MultiLevelIdentifierComponent.TheirLevel1, theirLevel2 = MultiLevelIdentifierComponent.TheirLevel2;
            // On the non-host side the pairs are swapped, so the ourLevel values describe the
            // local player on both machines.
            if (!TalbeRix.NetworkingGlobals.isHost)
            {
                int temp = ourLevel1;
                ourLevel1 = theirLevel1;
                theirLevel1 = temp;

                temp = ourLevel2;
                ourLevel2 = theirLevel2;
                theirLevel2 = temp;
            }
            switch (_identifier)
            {
                case LevelIdentifier.OurFirst:
                    // Pausing keeps this sprite on the chosen frame.
                    _anim.SetAnimationFrame((uint)ourLevel1);
                    _anim.PauseAnimation();
                    break;
                case LevelIdentifier.OurSecond:
                    _anim.SetAnimationFrame((uint)ourLevel2);
                    break;
                case LevelIdentifier.TheirFirst:
                    _anim.SetAnimationFrame((uint)ourLevel1);
                    _anim.PauseAnimation();
                    break;
                case LevelIdentifier.TheirSecond:
                    _anim.SetAnimationFrame((uint)ourLevel2);
                    break;
                case LevelIdentifier.OurThird:
                    _anim.SetAnimationFrame((uint)theirLevel1);
                    break;
                case LevelIdentifier.OurFourth:
                    _anim.SetAnimationFrame((uint)theirLevel2);
                    break;
                case LevelIdentifier.TheirThird:
                    _anim.SetAnimationFrame((uint)theirLevel1);
                    break;
                case LevelIdentifier.TheirFourth:
                    _anim.SetAnimationFrame((uint)theirLevel2);
                    break;
                default:
                    break;
            }
        }

        public void levelFinished()
        {
            // Hides the local marker whose slot equals the current MultiGlobals.MultiIndex; for
            // example, index 2 hides OurThird. Their markers are handled in ProcessTick.
            switch (_identifier)
            {
                case LevelIdentifier.OurFirst:
                    if (MultiGlobals.MultiIndex == 0) SceneObject.Visible = false;
                    break;
                case LevelIdentifier.OurSecond:
                    if (MultiGlobals.MultiIndex == 1) SceneObject.Visible = false;
                    break;
                case LevelIdentifier.TheirFirst:
                    break;
                case LevelIdentifier.TheirSecond:
                    break;
                case LevelIdentifier.OurThird:
                    if (MultiGlobals.MultiIndex == 2) SceneObject.Visible = false;
                    break;
                case LevelIdentifier.OurFourth:
                    if (MultiGlobals.MultiIndex == 3) SceneObject.Visible = false;
                    break;
                case LevelIdentifier.TheirThird:
                    break;
                case LevelIdentifier.TheirFourth:
                    break;
                default:
                    break;
            }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;
            // gameStart needs the owner to be a T2DAnimatedSprite; for any other T2DSceneObject,
            // _anim is null here.
            _anim = owner as T2DAnimatedSprite;
            // _OnUnregister removes these handlers with fresh delegates. Those compare equal to
            // the ones added here because they wrap the same method on the same instance.
            EventRouter.Instance.add("StartGameWait", new EventRouter.eventDelegate(gameStart));
            EventRouter.Instance.add("LevelFinished", new EventRouter.eventDelegate(levelFinished));
            ProcessList.Instance.AddTickCallback(owner, this);

            return true;
        }

        protected override void _OnUnregister()
        {
            EventRouter.Instance.remove("StartGameWait", new EventRouter.eventDelegate(gameStart));
            EventRouter.Instance.remove("LevelFinished", new EventRouter.eventDelegate(levelFinished));
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion

        #region PUBLIC ACCESSORS

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public LevelIdentifier Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }

        #endregion

        #region PRIVATE MEMBER VARIABLES

        LevelIdentifier _identifier = LevelIdentifier.OurFirst;

        T2DAnimatedSprite _anim;

        /// <summary>
        /// theirLastIndex, _theyFinished and _weFinished start at 0 and false, so ProcessTick skips
        /// its switch until the shared multiplayer state differs from those values.
        /// </summary>
        int theirLastIndex = 0;

        int ourLastIndex = 0;

        bool _theyFinished = false;

        bool _weFinished = false;
        #endregion
    }
}
