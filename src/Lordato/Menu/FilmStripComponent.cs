/*
 * Drives a strip of seven level preview images for choosing a level, either in single-player or in
 * a networked mode where two levels are picked and then confirmed. Controller input sets a
 * direction flag, and each tick advances a 0 to 1 step counter that slides the previews and
 * offsets the scrolling background. When a step completes, the previews are renumbered one level
 * over and snapped back to their rest positions. Preview index 3 holds the selected level, which
 * start reads to launch a level or record a multiplayer pick. A shared cooldown, decremented in
 * ProcessTick, gates moves and confirms, and onPosses hands the component to a controller: at once
 * for the single-player kind, on an event for the multiplayer kind.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using TalbeRix;
using TalbeRix.Menu;
using SaveTheCore;

namespace Lordato.Menu
{
   [TorqueXmlSchemaType]
   public class FilmStripComponent : TorqueComponent, ITickObject, IMenuControllable, IPieceControllable
   {
      /// <summary>
      /// Filled in _OnRegister from LevelImage1 to LevelImage7 in order, so index 3 is the middle,
      /// selected slot and indices 2 and 4 hold the levels one below and one above it.
      /// </summary>
      List<levSelPrevImageComponent> _prevImages = new List<levSelPrevImageComponent>();

      public enum FilmStripType
      {
         LevelSelector,
         MultiLevelSelector
      };

      float width, spacing;
      float _textureWidth;
      float _currentOffset;

      /// <summary>
      /// Steps scrolled per unit of time, from 1 to 5. Repeated presses in the travel direction
      /// raise it, opposite presses lower it, and each finished step takes one off while it is
      /// above 1.
      /// </summary>
      int moveSpeed = 1;

      bool _movingLeft = false;
      bool _movingRight = false;

      /// <summary>
      /// Runs from 0 to just over 1 during a step; times spacing it is the preview offset, and it
      /// is used directly as the background texture offset.
      /// </summary>
      float _amountMoved = 0f;     //how much of this level we've moved

      bool pressedB;
      float coolDown = 0.25f;
      /// <summary>
      /// Seconds until the next move or confirm is accepted. ProcessTick subtracts dt every tick
      /// and each accepted action resets it to 0.25, so about four actions per second get through
      /// at most.
      /// </summary>
      float cooldown = 0.25f;

      T2DScroller _scrollerObject;

      int currentPosition;

      //our level image slots
      T2DSceneObject _levelImage1;
      T2DSceneObject _levelImage2;
      T2DSceneObject _levelImage3;
      T2DSceneObject _levelImage4;
      T2DSceneObject _levelImage5;
      T2DSceneObject _levelImage6;
      T2DSceneObject _levelImage7;

      T2DSceneObject _levelSelectConfirmSign;

      T2DSceneObject _selectionIndicator;
      
      bool possessed = false;

      FilmStripType _filmStrip;
      bool inverted = false;

      #region Properties
      /// <summary>
      /// Shared by every instance; the push and frame methods set it to the current middle level,
      /// and register sets it to 1.
      /// </summary>
      static int _middleIndex;
      public static int MiddleIndex { get { return _middleIndex; } }
      public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

      [TorqueXmlSchemaType]
      public T2DSceneObject LevelImage1 { get { return _levelImage1; } set { _levelImage1 = value; } }
      [TorqueXmlSchemaType]
      public T2DSceneObject LevelImage2 { get { return _levelImage2; } set { _levelImage2 = value; } }
      [TorqueXmlSchemaType]
      public T2DSceneObject LevelImage3 { get { return _levelImage3; } set { _levelImage3 = value; } }
      [TorqueXmlSchemaType]
      public T2DSceneObject LevelImage4 { get { return _levelImage4; } set { _levelImage4 = value; } }
      [TorqueXmlSchemaType]
      public T2DSceneObject LevelImage5 { get { return _levelImage5; } set { _levelImage5 = value; } }
      [TorqueXmlSchemaType]
      public T2DSceneObject LevelImage6 { get { return _levelImage6; } set { _levelImage6 = value; } }
      [TorqueXmlSchemaType]
      public T2DSceneObject LevelImage7 { get { return _levelImage7; } set { _levelImage7 = value; } }

      [TorqueXmlSchemaType]
      public T2DSceneObject LevelSelectConfirmSign { get { return _levelSelectConfirmSign; } set { _levelSelectConfirmSign = value; } }

      bool _level1Picked = false;
      /// <summary>
      /// In multiplayer, confirms advance from level 1 to level 2 to confirmation; once
      /// _level2Picked is set, moves and scrolling are frozen until back clears it.
      /// </summary>
      bool _level2Picked = false;

      /// <summary>
      /// Static, so other code can read and reset the confirmed state through Confirmed without a
      /// reference to this component.
      /// </summary>
      static bool _confirmed = false;

      #region challengeMode
      bool _isChallengeMode;
      [TorqueXmlSchemaType]
      public bool isChallengeMode { get { return _isChallengeMode; } set { _isChallengeMode = value; } }
      #endregion challengeMode
      
      [TorqueXmlSchemaType]
      public T2DSceneObject SelectionIndicator { get { return _selectionIndicator; } set { _selectionIndicator = value; } }

      public FilmStripType FilmStripEnum { get { return _filmStrip; } set { _filmStrip = value; } }
      
      #region multiplayer properties
      static float _confirmLock;
      [XmlIgnore]
      public static float ConfirmLock { get { return _confirmLock; } set { _confirmLock = value; } }
      [XmlIgnore]
      public static bool Confirmed { get { return _confirmed; } set { _confirmed = value; } }
      #endregion
      #endregion

      #region IController stuff
      public void selectA()
      {
         press();
         release();
      }

      /// <summary>
      /// Runs the press and release pair so that back fires through releaseB.
      /// </summary>
      public void selectB()
      {
         pressB();
         releaseB();
      }

      /// <summary>
      /// Start is presently mapped to the start button on the 360 controller, and is also the SPACE/X button on the keyboard
      /// </summary>
      public void selectStart()
      {
         press();
         release();
      }

      /// <summary>
      /// Select is presently mapping to the b button on the 360 controller, and is also the ESC button on the keyboard
      /// </summary>
      public void selectSelect()
      {
         pressB();
         releaseB();
      }

      public void rightTrigger()
      {
      }
      public void leftTrigger()
      {
      }

      public void rightBumper()
      {
         rBumperPress();
         rBumperRelease();
      }
      public void leftBumper()
      {
         lBumperPress();
         lBumperRelease();
      }

      public void rBumperPress()
      {
      }
      public void rBumperRelease()
      {
      }
      public void lBumperPress()
      {
      }
      public void lBumperRelease()
      {
      }

      public void pressBack()
      {
      }
      public void releaseBack()
      {
      }

      /// <summary>
      /// Pushing left scrolls the strip right, toward lower levels, which is why this calls
      /// startPushRight; moveRight is the mirror. Both are ignored once the second multiplayer
      /// level is picked and while the cooldown runs.
      /// </summary>
      public void moveLeft()
      {
         if (_filmStrip == FilmStripType.MultiLevelSelector && _level2Picked)
            return;

         if (cooldown > 0f) return;

         cooldown = 0.25f;

         startPushRight();

      }
      public void moveRight()
      {
         if (_filmStrip == FilmStripType.MultiLevelSelector && _level2Picked)
            return;

         if (cooldown > 0f) return;
         cooldown = 0.25f;
         startPushLeft();
      }
      public void moveDown()
      {
      }
      public void moveUp()
      {
      }
      public void stop()
      {
      }


      /// <summary>
      /// wrapper for the xbox 360 A button and the enter key on the keyboard
      /// </summary>
      public void press()
      {
         // The cooldown is checked here and again in start, which also resets it.
         if (cooldown > 0f) return;

         start();
      }

      public void release()
      {
      }
      /// <summary>
      /// wrapper for the xbox 360 B button and the ESC key on the keyboard
      /// </summary>
      public void back()
      {
         // A live network session means the multiplayer picker; otherwise back leaves for the
         // title screen.
         if (NetworkingGlobals.networkSession != null)
         {
            #region multiplayer back
            // After confirming, back can only withdraw the confirmation once WeCofirmLevelLock has
            // dropped below zero; confirm sets it to 1. Before confirming, each back undoes the
            // most recent pick, level 2 before level 1.
            if (Globals.MultiGlobals.WeConfirmedLevelPicked)
            {
               if (Globals.MultiGlobals.WeCofirmLevelLock < 0f)
               {
                  _confirmed = false;
                  _level2Picked = false;
                  _levelSelectConfirmSign.Position = Globals.LordatoGlobals.offScreen;
               }
            }
            else
            {
               if (_level2Picked)
               {
                  _level2Picked = false;
                  return;
               }
               if (_level1Picked)
               {
                  _level1Picked = false;
                  return;
               }
            }
            #endregion multiplayer back
         }
         else
         {
            //single player back
            TalbeRix.Utils.StartUtils.startTitleScreen();
         }

      }
      /// <summary>
      /// wrapper for the xbox 360 X button and the SPACE key on the keyboard
      /// </summary>
      public void start()
      {
         if (cooldown > 0f) return;

         cooldown = 0.25f;
         //if we're at zero, it's the level select screen
         //start the actual level
         if (_filmStrip == FilmStripType.LevelSelector)
         {
            // Possession and the menu controller's reference to this component are dropped before
            // the level loads; the level launched is the one in the middle slot, index 3.
            onUnPosses();

            if (TalbeRix.Menu.MenuController.Instance.Controllable == this)
               TalbeRix.Menu.MenuController.Instance.Controllable = null;

            if (!isChallengeMode)
               TalbeRix.Utils.StartUtils.startCampiagnAtLevel(_prevImages[3].currentLevel);
            else
               TalbeRix.Utils.StartUtils.startChallengeAtLevel(_prevImages[3].currentLevel);
         }
         else if (_filmStrip == FilmStripType.MultiLevelSelector)
         {
            #region MultiplayerLevelPick
            // Successive confirms walk this chain. The first stores OurLevel1, the second stores
            // OurLevel2 and moves the confirm sign onto the strip, and the third sets the shared
            // confirmed flags and a lock of 1 for back.
            if (!_level1Picked)
            {
               MultiStuff.MultiLevelIdentifierComponent.OurLevel1 = _prevImages[3].currentLevel;

               GarageGames.Torque.GameUtil.SoundManager.Instance.PlaySound("effects", "Select");

               _level1Picked = true;

            }
            else if (!_level2Picked)
            {
               MultiStuff.MultiLevelIdentifierComponent.OurLevel2 = _prevImages[3].currentLevel;

               GarageGames.Torque.GameUtil.SoundManager.Instance.PlaySound("effects", "Select");

               _levelSelectConfirmSign.Position = SceneObject.Position;

               _level2Picked = true;
            }
            else
            {
               #region multiplayerconfirmation
               Globals.MultiGlobals.WeConfirmedLevelPicked = true;
               Globals.MultiGlobals.WeCofirmLevelLock = 1f;

               SoundManager.Instance.PlaySound("effects", "Select");

               _confirmed = true;
               #endregion multiplayerconfirmation
            }
            #endregion MultiplayerLevelPIck
         }
      }

      /// <summary>
      /// Also reached from the WereLoadingLevel event in multiplayer; resetting the cooldown stops
      /// an input that arrives right afterwards from acting at once.
      /// </summary>
      public void onUnPosses()
      {
         cooldown = 0.25f;

         possessed = false;

         if (_filmStrip == FilmStripType.MultiLevelSelector)
         {
            _levelSelectConfirmSign.Position = Globals.LordatoGlobals.offScreen;
         }
      }

      /// <summary>
      /// wrapper for clearing the B and start flags in the greater input
      /// </summary>
      public void releaseB()
      {
         // back runs only if pressB has set the flag first.
         if (pressedB) back();
      }

      /// <summary>
      /// wrapper for the B button or the X key
      /// </summary>
      public void pressB()
      {
         pressedB = true;
      }



      public void releaseX()
      {
         // Acts only on the single-player picker and only when the middle slot shows level 21. In
         // that case it leaves the menu the way start does and launches startChallengeMinion
         // instead.
         if (cooldown > 0f) return;

         cooldown = 0.25f;

         //if we're at zero, it's the level select screen
         if (_filmStrip == FilmStripType.LevelSelector)
         {
            if (_prevImages[3].currentLevel == 21)
            {
               onUnPosses();

               if (TalbeRix.Menu.MenuController.Instance.Controllable == this)
                  TalbeRix.Menu.MenuController.Instance.Controllable = null;

               TalbeRix.Utils.StartUtils.startChallengeMinion();
            }

         }

      }

      public void pressX()
      {
      }
      #endregion
      #region IPossessable stuff

      public void onPosses()
      {
         // The single-player picker registers with the menu controller and the multiplayer one
         // with the basic controller, so the two kinds take input through different controllers.
         if (_filmStrip == FilmStripType.LevelSelector)
         {
            TalbeRix.Menu.MenuController.Instance.Controllable = this;
         }
         else if (_filmStrip == FilmStripType.MultiLevelSelector)
         {
            SaveTheCore.BasicController.Instance.ControlledItem = this;
         }

      }
      #endregion

      #region ITickObject stuff


      /// <summary>
      /// Update all the level select image positions, if necessary, and also move the
      /// background
      /// </summary>
      public virtual void ProcessTick(Move move, float dt)
      {
         // The cooldown keeps counting down even while the multiplayer strip is frozen after the
         // second pick.
         cooldown -= dt;

         if (_filmStrip == FilmStripType.MultiLevelSelector && _level2Picked)
            return;
         #region Pushing logic
         if (_movingLeft || _movingRight)
         {
            _selectionIndicator.Visible = false;

            // Example: at moveSpeed 2 and dt 0.016 the counter gains 0.032 per tick and passes 1
            // after 32 ticks.
            _amountMoved += dt * moveSpeed;

            // The step is complete: the middle level moves one over, the previews snap back, and
            // the background offset returns to 0 so that the next step starts from rest.
            if (_amountMoved > 1f)
            {
               _scrollerObject.TextureOffsetX = 0;

               //do our frame setting
               if (_movingRight)
                  setToFrames(_prevImages[2].currentLevel);
               else
                  setToFrames(_prevImages[4].currentLevel);

               // While sped up, the next step starts at once one speed lower. The flags are
               // cleared first because the push methods only adjust speed when a move is already
               // running, and the push re-checks the end level so that the chain halts at 1 or
               // NumLevels.
               if (moveSpeed > 1)
               {
                  moveSpeed--;
                  bool wasMovingRight = _movingRight;
                  _movingRight = _movingLeft = false;

                  if (wasMovingRight)
                     startPushRight();
                  else
                     startPushLeft();
               }
               else
               {
                  _movingRight = false;
                  _movingLeft = false;
               }

               _amountMoved = 0f;
               setImages();
               StarterGame2D.debugGUI.Instance.log("FilmStripComponent", "Finished Move");

               return;
            }
         }
         else
         {
            _selectionIndicator.Visible = true;
         }
         #endregion


         // Mid-step, the previews are placed by the fraction moved. The background texture offset
         // follows the same fraction, negative when moving right.
         setImages();

         if (_movingRight) _scrollerObject.TextureOffsetX = -_amountMoved;
         else if (_movingLeft) _scrollerObject.TextureOffsetX = _amountMoved;
      }

      public virtual void InterpolateTick(float k)
      {

      }
      #endregion


      public override void CopyTo(TorqueComponent obj)
      {
         base.CopyTo(obj);


      }

      protected override bool _OnRegister(TorqueObject owner)
      {
         // Requires a T2DSceneObject owner, and the tick code writes TextureOffsetX through the
         // T2DScroller reference. All seven LevelImage slots must be assigned, each with a
         // levSelPrevImageComponent, because they are dereferenced here.
         if (!base._OnRegister(owner)) return false;
         if (!(owner is T2DSceneObject)) return false;

         _middleIndex = 1;
         _scrollerObject = owner as T2DScroller;
         width = SceneObject.Size.X;
         // Previews sit one fifth of the owner's width apart; with a width of 100 the spacing is
         // 20, and the seven slots span -60 to +60 from the centre.
         spacing = SceneObject.Size.X / 5f;


         _prevImages.Add(_levelImage1.Components.FindComponent<levSelPrevImageComponent>());
         _prevImages.Add(_levelImage2.Components.FindComponent<levSelPrevImageComponent>());
         _prevImages.Add(_levelImage3.Components.FindComponent<levSelPrevImageComponent>());
         _prevImages.Add(_levelImage4.Components.FindComponent<levSelPrevImageComponent>());
         _prevImages.Add(_levelImage5.Components.FindComponent<levSelPrevImageComponent>());
         _prevImages.Add(_levelImage6.Components.FindComponent<levSelPrevImageComponent>());
         _prevImages.Add(_levelImage7.Components.FindComponent<levSelPrevImageComponent>());


         // Tick callbacks drive both scrolling and the cooldown.
         ProcessList.Instance.AddTickCallback(owner, this);

         if (FilmStripEnum == FilmStripType.LevelSelector)
         {

            onPosses();
         }
         else if (FilmStripEnum == FilmStripType.MultiLevelSelector)
         {
            // The multiplayer picker takes control only when StartPickLevel fires and gives it up
            // on WereLoadingLevel; _OnUnregister removes these handlers.
            EventRouter.Instance.add("StartPickLevel", this.onPosses);
            EventRouter.Instance.add("WereLoadingLevel", this.onUnPosses);
         }

         return true;
      }

      /// <summary>
      /// Starts a step toward higher levels unless the middle level is already NumLevels. A press
      /// while moving the same way raises moveSpeed up to 5, and a press while moving the other way
      /// lowers it down to 1 without reversing. Returns true only when a new step begins.
      /// </summary>
      private bool startPushLeft()
      {
         _middleIndex = _prevImages[3].currentLevel;

         if (_middleIndex == Globals.LordatoGlobals.NumLevels)
         {
            _movingLeft = false;
            return false;
         }

         if (_movingLeft)
         {
            if (moveSpeed < 5)
               moveSpeed++;

            return false;
         }
         else if (_movingRight)
         {
            if (moveSpeed > 1)
               moveSpeed--;

            return false;
         }

         _movingLeft = true;

         return true;


      }
      /// <summary>
      /// Mirror of startPushLeft toward lower levels, stopping at level 1.
      /// </summary>
      private bool startPushRight()
      {
         _middleIndex = _prevImages[3].currentLevel;

         if (_middleIndex == 1)
         {
            _movingRight = false;
            return false;
         }

         if (_movingLeft)
         {
            if (moveSpeed > 1)
               moveSpeed--;

            return false;
         }
         else if (_movingRight)
         {
            if (moveSpeed < 5)
               moveSpeed++;

            return false;
         }

         _movingRight = true;

         return true;
      }

      /// <summary>
      /// Renumbers the seven previews from middle-3 to middle+3 and shows the matching frame. At
      /// the ends these numbers run below 1 or above NumLevels; for example, middle 1 gives -2 to
      /// 4.
      /// </summary>
      private void setToFrames(int middle)
      {
         _middleIndex = middle;

         for (int i = -3; i < 4; i++)
         {
            _prevImages[i + 3].currentLevel = middle + i;
            _prevImages[i + 3].setToFrame(_prevImages[i + 3].currentLevel);
         }
      }

      private void setImages()
      {
         // Offsets are measured along the owner's rotation plus 90 degrees, so the strip follows
         // the owner's rotation. Example: with spacing 20, moving right with _amountMoved 0.5
         // shifts every slot by +10, putting slot 3 at 10 instead of 0; moving left shifts every
         // slot by -10.
         float moveOffset = _amountMoved * spacing;

         if (_movingLeft)
            moveOffset *= -1f;

         for (int i = 0; i < 7; i++)
         {
            float position = -3 * spacing + (i * spacing) + moveOffset;
            _prevImages[i].SceneObject.WarpToPosition(
               SceneObject.Position + (T2DVectorUtil.VectorFromAngle(SceneObject.Rotation + 90) * position),
               SceneObject.Rotation);
         }
      }

      protected override void _OnUnregister()
      {
         // Removes the handlers added for the multiplayer kind; the single-player kind never added
         // them.
         EventRouter.Instance.remove("StartPickLevel", this.onPosses);
         EventRouter.Instance.remove("WereLoadingLevel", this.onUnPosses);

         base._OnUnregister();
      }
      protected override void _RegisterInterfaces(TorqueObject owner)
      {
         base._RegisterInterfaces(owner);


      }

   }
}
