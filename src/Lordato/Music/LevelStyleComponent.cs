/*
 * Sets the level's music and plays character taunts when a challenge is won or lost. On
 * registration it maps MusicStyle to a MusicManager track name and starts playback only for
 * Challenge. It also joins the tick list and subscribes onWin and onLose to the "OnWin" and
 * "OnLose" events. Ticks feed a complaint timer shared by all instances, which limits how often
 * onLose speaks. Both handlers do nothing unless GameType is Challenge.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using StarterGame2D;
using Lordato.Globals;
using Lordato.Managers.TauntNetworking;
using Lordato.Utils;
using Lordato.Dialog;

namespace Lordato.Music
{
   [TorqueXmlSchemaType]
   public class LevelStyleComponent : TorqueComponent, ITickObject
   {
      public T2DSceneObject SceneObject
      {
         get
         {
            return Owner as T2DSceneObject;
         }
      }

      public enum MusicStyles
      {
         Ambient,
         MainMusic,
         OtherMusic
      }

      private MusicStyles _musicStyle = MusicStyles.Ambient;

      [TorqueXmlSchemaType]
      public MusicStyles MusicStyle
      {
         get
         {
            return _musicStyle;
         }
         set
         {
            _musicStyle = value;
         }
      }

      [TorqueXmlSchemaType]
      public enum GameTypes
      {
         Challenge,
         Campaign,
         Network
      }

      private GameTypes _gameType = GameTypes.Challenge;

      public GameTypes GameType
      {
         get
         {
            return _gameType;
         }
         set
         {
            _gameType = value;
         }
      }

      [TorqueXmlSchemaType]
      public class TauntKeySound
      {
         /// <summary>
         /// Together with Taunt, picks one taunt sound from TauntNetworking.
         /// </summary>
         public Characters.CharacterNames CharName;

         public TauntNetworking.Taunts Taunt;
      }

      /// <summary>
      /// Static, so both are shared by every instance and carry over between levels. Each ticking
      /// instance adds dt, so two instances advance the timer twice as fast. The first complaint
      /// needs more than 10 seconds.
      /// </summary>
      private static float _complaintElapsed = 0.0f;
      private static float _nextComplaint = 10.0f;

      private TauntKeySound _onWinSound;

      [TorqueXmlSchemaType]
      public TauntKeySound OnWinSound
      {
         get
         {
            return _onWinSound;
         }
         set
         {
            _onWinSound = value;
         }
      }

      private TauntKeySound _onLoseSound;

      [TorqueXmlSchemaType]
      public TauntKeySound OnLoseSound
      {
         get
         {
            return _onLoseSound;
         }
         set
         {
            _onLoseSound = value;
         }
      }


      #region ITickObject Members

      public virtual void ProcessTick(Move move, float dt)
      {

         // Only the shared timer advances here; nothing is played from ticks.
         _complaintElapsed += dt;

      }

      public virtual void InterpolateTick(float k)
      {
      }

      #endregion

      #region TorqueComponent Overrides
      public override void CopyTo(TorqueComponent obj)
      {
         base.CopyTo(obj);

      }

      #endregion
      
      /// <summary>
      /// on win
      /// </summary>
      public void onWin()
      {
         //Challenge
         if (_gameType == GameTypes.Challenge)
         {
            // The taunt is looked up by character and taunt kind, and the cue returned by
            // PlaySound is handed to DialogSnippetPlayer.
            TauntNetworking.Taunt taunt = TauntNetworking.Instance.getTaunt(_onWinSound.CharName, _onWinSound.Taunt);
            DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound(taunt.Group, taunt.Cue));

            // If a "VictoryBase" template exists, a fresh clone is registered on every win.
            T2DSceneObject template = TorqueObjectDatabase.Instance.FindObject("VictoryBase") as T2DSceneObject;

            if (template != null)
            {
               T2DSceneObject audioObject = template.Clone() as T2DSceneObject;
               TorqueObjectDatabase.Instance.Register(audioObject);               
            }            

         }

      }

      /// <summary>
      /// on losE
      /// </summary>
      public void onLose()
      {

         
         

         //Challenge
         if (_gameType == GameTypes.Challenge)
         {
            // Strictly greater: with the gap at 10, an elapsed time of 10.5 plays a complaint. The
            // gap is then redrawn between 60 and 150 seconds and elapsed restarts from 0, so
            // losses in between stay silent.
            if (_complaintElapsed > _nextComplaint)
            {
               _nextComplaint = TorqueUtil.GetFastRandomFloat(60.0f, 150.0f);
               _complaintElapsed = 0.0f;

               TauntNetworking.Taunt taunt = TauntNetworking.Instance.getTaunt(_onLoseSound.CharName, _onLoseSound.Taunt);
               DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound(taunt.Group, taunt.Cue));
            }

         }

      }

      protected override bool _OnRegister(TorqueObject owner)
      {
         if (!base._OnRegister(owner))
            return false;

         if (!(owner is T2DSceneObject))
            return false;

         // Each style maps to a fixed track name; only the choice is stored here.
         switch (this._musicStyle)
         {
            case MusicStyles.Ambient:
               MusicManager.Instance.MusicChoice = "ambient1";
               break;
            case MusicStyles.MainMusic:
               MusicManager.Instance.MusicChoice = ("MainMusic");
               break;
            case MusicStyles.OtherMusic:
               MusicManager.Instance.MusicChoice = ("SecondMusic");
               break;
         }

         // Campaign and Network levels set the choice but do not start playback here.
         if (_gameType == GameTypes.Challenge)
         {
            MusicManager.Instance.PlayMusic(true);
         }

         // Needed so ProcessTick advances the complaint timer.
         ProcessList.Instance.AddTickCallback(owner, this);

         EventRouter.Instance.add("OnWin", onWin);

         EventRouter.Instance.add("OnLose", onLose);


         return true;

      }


      protected override void _OnUnregister()
      {         

         // Unsubscribes the same handlers added in _OnRegister.
         EventRouter.Instance.remove("OnWin", onWin);
         EventRouter.Instance.remove("OnLose", onLose);

         base._OnUnregister();
      }


      protected override void _RegisterInterfaces(TorqueObject owner)
      {
         base._RegisterInterfaces(owner);

      }


   }
}
