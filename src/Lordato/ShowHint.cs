/*
 * Drives a hint-board sprite that shows one animation frame per level. Once play has run for a
 * second and the level number changes, it picks the frame from a fixed table in the campaign, from
 * a shorter table in the tutorial, or otherwise at random from the characters the swappers will
 * hand over next or the main avatar. Three routed events, hooked up at registration, hide the
 * board, move it on screen, or hide it for a restart prompt. Ticks act only while the requirement
 * singleton exists and the game is playing, and each level change sets the frame once.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.GameUtil;
using Lordato.Globals;
using static Lordato.Globals.Characters;
using GarageGames.Torque.Util;

namespace Lordato
{
    /// <summary>
    /// Game responsibility: organises hint animations on the hint board
    /// </summary>
    [TorqueXmlSchemaType]
    public class ShowHint : TorqueComponent, ITickObject
    {
        #region Public data

        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        #endregion

        #region Private Data
        /// <summary>
        /// Level the frame was last chosen for. It starts at 0, so a game that begins on level 0
        /// keeps whatever frame the sprite already had until the level changes.
        /// </summary>
        private int currentLevel;
        /// <summary>
        /// Owner viewed as an animated sprite, set in _OnRegister; the campaign, tutorial and
        /// character frame changes go through it.
        /// </summary>
        private T2DAnimatedSprite anim;
        #endregion

        /// <summary>
        /// Maps each of six characters to its hint frame and is filled in _OnRegister. Looking up
        /// any other character name throws KeyNotFoundException.
        /// </summary>
        Dictionary<CharacterNames, uint> FrameDictionary = new Dictionary<CharacterNames, uint>();

        /// <summary>
        /// Seconds of play to wait before the first frame choice. It counts down only while a game
        /// is playing and is never reset, so the delay happens once per component.
        /// </summary>
        float beginElapsed = 1;

        #region ITickObject Members

        /// <summary>
        /// Responsibility: pick the hint frame for the current level
        /// </summary>
        /// <param name="move"></param>
        /// <param name="dt"></param>
        public virtual void ProcessTick(Move move, float dt)
        {
            if (RequirementComponent.Instance == null)
                return;

            if (LordatoGlobals.PlayingGame == false)
                return;

            // Example: with a dt of 0.016, about 63 ticks pass before the countdown reaches zero
            // and frame choices begin.
            beginElapsed -= dt;
            if (beginElapsed > 0)
                return;

            // Only a level change picks a new frame, so the random choice below is made once per
            // level rather than on every tick.
            if (LordatoGlobals.CurrentLevel == currentLevel)
                return;
            currentLevel = LordatoGlobals.CurrentLevel;

            if (CampaignGlobals.inCampaign)
            {
                // Checks run from the highest level down and the first true test wins. Level 5
                // fails every test from >11 to >5, then passes >4 and gets frame 4. Every level
                // above 11 gets frame 6, and a negative level changes nothing.
                if (currentLevel > 11)
                    anim.SetAnimationFrame(6);
                else
                    if (currentLevel > 10)
                        anim.SetAnimationFrame(1);
                    else
                        if (currentLevel > 9)
                            anim.SetAnimationFrame(7);
                        else
                            if (currentLevel > 8)
                                anim.SetAnimationFrame(7);
                            else
                                if (currentLevel > 7)
                                    anim.SetAnimationFrame(2);
                                else
                                    if (currentLevel > 6)
                                        anim.SetAnimationFrame(6);
                                    else
                                        if (currentLevel > 5)
                                            anim.SetAnimationFrame(5);
                                        else
                                            if (currentLevel > 4)
                                                anim.SetAnimationFrame(4);
                                            else
                                                if (currentLevel > 3)
                                                    anim.SetAnimationFrame(3);
                                                else
                                                    if (currentLevel > 2)
                                                        anim.SetAnimationFrame(1);
                                                    else
                                                        if (currentLevel > 1)
                                                            anim.SetAnimationFrame(2);
                                                        else
                                                            if (currentLevel >= 0)
                                                                anim.SetAnimationFrame(0);
                // Return here so the tutorial and random choices below cannot override the
                // campaign table.
                return;
            }

            if (LordatoGlobals.InTutorial)
            {
                // Same top-down test for the tutorial. Level 3 passes >2 and shows frame 5, and
                // level 1 or below, negatives included, shows frame 0.
                if (currentLevel > 4)
                    anim.SetAnimationFrame(3);
                else
                    if (currentLevel > 3)
                        anim.SetAnimationFrame(6);
                    else
                        if (currentLevel > 2)
                            anim.SetAnimationFrame(5);
                        else
                            if (currentLevel > 1)
                                anim.SetAnimationFrame(2);
                            else
                                anim.SetAnimationFrame(0);
                return;
            }

            // Cases 0 to 5 show a character frame and cases 6 and 7 a fixed frame; any other value
            // leaves the frame as it is.
            int r = TorqueUtil.GetFastRandomInt(0, 8);
            switch (r)
            {
                case 0:
                case 1:
                    // When the B swapper is enabled, show the character it will swap in next;
                    // otherwise fall back to the main avatar. Cases 2 and 3 do the same for the Y
                    // swapper.
                    if (RequirementComponent.Instance.SwapBEnabled)
                        anim.SetAnimationFrame(FrameDictionary[CharacterSwapper.CharSwapperB.NextCharacter]);
                    else
                        anim.SetAnimationFrame(FrameDictionary[MainAvatar.Instance.MainAvatarName]);
                    break;
                case 2:
                case 3:
                    if (RequirementComponent.Instance.SwapYEnabled)
                        anim.SetAnimationFrame(FrameDictionary[CharacterSwapper.CharSwapperY.NextCharacter]);
                    else
                        anim.SetAnimationFrame(FrameDictionary[MainAvatar.Instance.MainAvatarName]); ;
                    break;
                case 4:
                case 5:
                    anim.SetAnimationFrame(FrameDictionary[MainAvatar.Instance.MainAvatarName]); ;
                    break;
                // Sets a fixed frame directly on the owner sprite, bypassing the character
                // dictionary.
                case 6:
                    (SceneObject as T2DAnimatedSprite).SetAnimationFrame(1);
                    break;
                case 7:
                    (SceneObject as T2DAnimatedSprite).SetAnimationFrame(0);
                    break;
            }
        }

        /// <summary>
        /// Game responsibility: interpolation
        /// Core responsibility: remain at the current position and maintain it
        /// </summary>
        /// <param name="k"></param>
        public virtual void InterpolateTick(float k)
        {
        }
        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        /// <summary>
        /// Handler for the EndShowingHint event: hides the board and parks it at the shared
        /// off-screen position.
        /// </summary>
        protected void endShowingHint()
        {
            SceneObject.Visible = false;
            SceneObject.Position = LordatoGlobals.offScreen;
        }

        protected void startShowingHint()
        {
            SceneObject.Visible = true;
            // Places the board at the shared on-screen GUI point with 400 subtracted from Y.
            SceneObject.Position = LordatoGlobals.onScreenGUI - new Vector2(0, 400);
        }

        protected void promptForRestart()
        {
            SceneObject.Visible = false;
        }

        #region Torque Managed Methods

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // Owners that are not scene objects are refused registration, so nothing below runs
            // for them.
            if (!(owner is T2DSceneObject))
                return false;

            // Tick registration is what makes ProcessTick run on every simulation tick.
            ProcessList.Instance.AddTickCallback(owner, this);

            anim = SceneObject as T2DAnimatedSprite;
            EventRouter.Instance.add("EndShowingHint", new EventRouter.eventDelegate(endShowingHint));
            EventRouter.Instance.add("StartShowingHint", new EventRouter.eventDelegate(startShowingHint));
            EventRouter.Instance.add("PromptForRestart", new EventRouter.eventDelegate(promptForRestart));
            // Add throws on a duplicate key, so this table must be built only once per instance.
            // Frames 0 and 1 belong to no character and are set only by the level tables and the
            // fixed cases.
            FrameDictionary.Add(CharacterNames.CaptiveZero, 7);
            FrameDictionary.Add(CharacterNames.Cassandra, 6);
            FrameDictionary.Add(CharacterNames.Steve, 5);
            FrameDictionary.Add(CharacterNames.Scientist, 4);
            FrameDictionary.Add(CharacterNames.John, 3);
            FrameDictionary.Add(CharacterNames.Gertrude, 2);

            return true;
        }

        protected override void _OnUnregister()
        {
            // Unhooks the three handlers registered in _OnRegister so the router stops calling
            // into this component.
            EventRouter.Instance.remove("EndShowingHint", new EventRouter.eventDelegate(endShowingHint));
            EventRouter.Instance.remove("StartShowingHint", new EventRouter.eventDelegate(startShowingHint));
            EventRouter.Instance.remove("PromptForRestart", new EventRouter.eventDelegate(promptForRestart));
       
            base._OnUnregister();
        }

        /// <summary>
        /// Core responsibility: registers the interfaces of the subcomponents
        /// </summary>
        /// <param name="owner"></param>
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion //Torque Managed Methods
    }
}
