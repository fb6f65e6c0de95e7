/*
 * Tracks a level's win condition, its remaining powers and which player controls are shown, and
 * reports outcomes. On registration it publishes itself as the static Instance, subscribes
 * checkUseAbility to four ability events, fills the stasis and weak-stasis character lists,
 * applies the avatar selection mode, registers for ticks and raises RoundStarted. _PostRegister
 * then finds the on-screen button indicators for the current aspect ratio and sets their
 * visibility. Each tick raises PlayStarted once and refreshes the A indicator through
 * canDestroyPiece. determineWinLose maps the level requirement to a win or loss, and doWinLose
 * turns that into the dialog for the game type, raising OnWin or OnLose first for campaign and
 * challenge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using System.Xml.Serialization;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using Lordato.Globals;
using Lordato.Campaign;
using Lordato.Utils;
using Microsoft.Xna.Framework.Content;


namespace Lordato
{
    [TorqueXmlSchemaType()]
    public class RequirementComponent : TorqueComponent, ITickObject
    {

        public const string On_Win = "OnWin";
        public const string On_Lose = "OnLose";

        /// <summary>
        /// Set in _OnRegister to the most recently registered component and cleared only by kill();
        /// unregistering leaves it set.
        /// </summary>
        public static RequirementComponent Instance = null;

        /// <summary>
        /// Starts at 1000 and is compared against ValueToSatisfy on MaxPoints levels.
        /// </summary>
        private int _score = 1000;

        T2DSceneObject _xButtonIndicator = null;
        T2DSceneObject _aButtonIndicator = null;

        public enum Requirements
        {
            CharacterLimit,
            PieceDestroyLimit,
            MaxPoints,
            PowerLimit
        }
        
        public enum GameType
        {
            Campaign,
            MultiPlayerNet,
            Challenge,
            Tutorial
        }

        public enum AvatarSelectionType
        {
            CanSelectAvatar,
            AvatarAlreadySelected,
            AvatarsAutoSet
        }

        List<Characters.CharacterNames> _dissallowedList = new List<Characters.CharacterNames>();

        //var to determine if swaps are allowed
        bool _swapBEnabled = false;
        bool _swapYEnabled = false;

        //objects that can stasis character
        List<Characters.CharacterNames> _stasisImpactors = new List<Characters.CharacterNames>();
        
        //objects that can weakstasis character
        List<Characters.CharacterNames> _weakStasisImpactors = new List<Characters.CharacterNames>();

        Requirements _levelRequirements;
        GameType _gameType;
        /// <summary>
        /// Threshold whose meaning depends on _levelRequirements: the score to exceed for
        /// MaxPoints, the most pieces that may be destroyed for PieceDestroyLimit.
        /// </summary>
        int _valueToSatisfy = 0;
        /// <summary>
        /// Powers remaining; the ability and stasis checks treat zero or below as none left.
        /// </summary>
        int _powersYouCanUse = 0;
        int _piecesDestroyed = 0;

        AvatarSelectionType _avatarSelectionType;
        Characters.CharacterNames _requiredAvatar;
        Characters.CharacterNames _requiredYAlly;
        Characters.CharacterNames _requiredBAlly;

        /// <summary>
        /// Caches for determineStasisPowers and determineWeakStasisPowers. Once set they are never
        /// reset, so the answer reflects the characters selected at the first query.
        /// </summary>
        bool stasisVariableDetermined = false;
        bool canEffectStasisWithPower = false;

        bool weakStasisVariableDetermined = false;
        bool canEffectWeakStasisWithPower = false;

        bool playStarted;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        [TorqueXmlSchemaType()]
        public List<Characters.CharacterNames> DisallowedList
        {
            get { return _dissallowedList; }
            set { _dissallowedList =  value; }
        }

        [TorqueXmlSchemaType()]
        public Characters.CharacterNames RequiredAvatar
        {
            get { return _requiredAvatar; }
            set { _requiredAvatar = value; }
        }

        [TorqueXmlSchemaType()]
        public Characters.CharacterNames RequiredYAlly
        {
            get { return _requiredYAlly; }
            set { _requiredYAlly = value; }
        }

        [TorqueXmlSchemaType()]
        public Characters.CharacterNames RequiredBAlly
        {
            get { return _requiredBAlly; }
            set { _requiredBAlly = value; }
        }

        [TorqueXmlSchemaType()]
        public Requirements LevelRequirements
        {
            get { return _levelRequirements; }
            set { _levelRequirements = value; }
        }

        [TorqueXmlSchemaType()]
        public GameType GameTypeEnum
        {
            get { return _gameType; }
            set { _gameType = value; }
        }

        [TorqueXmlSchemaType()]
        public int ValueToSatisfy
        {
            get { return _valueToSatisfy; }
            set { _valueToSatisfy = value; }
        }

        [TorqueXmlSchemaType()]
        public int NumPowersYouCanUse
        {
            get { return _powersYouCanUse; }
            set { _powersYouCanUse = value; }
        }

        [TorqueXmlSchemaType()]
        public AvatarSelectionType AvatarSelectionEnum
        {
            get { return _avatarSelectionType; }
            set { _avatarSelectionType = value; }
        }

        [XmlIgnore()]
        public int Score
        {
            get { return _score; }
            set { _score = value; }
        }

        [XmlIgnore()]
        public int PiecesDestroyed
        {
            get { return _piecesDestroyed; }
            set { _piecesDestroyed = value; }
        }

        [TorqueXmlSchemaType()]
        public bool SwapBEnabled
        {
            get { return _swapBEnabled; }
            set { _swapBEnabled = value; }
        }

        [TorqueXmlSchemaType()]
        public bool SwapYEnabled
        {
            get { return _swapYEnabled; }
            set { _swapYEnabled = value; }
        }


        /// <summary>
        /// CharacterLimit and PowerLimit always count as a win here. MaxPoints needs the score
        /// strictly above the threshold: with ValueToSatisfy 1000, a score of 1000 loses and 1001
        /// wins. PieceDestroyLimit wins while destroyed pieces stay at or under the limit: a limit
        /// of 5 wins at 5 and loses at 6.
        /// </summary>
        public virtual void determineWinLose()
        {
            switch (_levelRequirements)
            {
                case Requirements.CharacterLimit:
                    doWinLose(true);
                    break;
                case Requirements.MaxPoints:
                    if (_valueToSatisfy < _score)
                        doWinLose(true);
                    else
                        doWinLose(false);
                    break;
                case Requirements.PieceDestroyLimit:
                    if (_valueToSatisfy >= _piecesDestroyed)
                        doWinLose(true);
                    else
                        doWinLose(false);
                    break;
                case Requirements.PowerLimit:
                    doWinLose(true);
                    break;
            }
        }

        /// <summary>
        /// Only Campaign and Challenge raise the OnWin/OnLose events, and they raise them before
        /// opening the dialog, so listeners run first; MultiPlayerNet and Tutorial only show their
        /// dialogs.
        /// </summary>
        public void doWinLose(bool won)
        {
            switch (_gameType)
            {
                case GameType.Campaign:
                    if (won)
                    {
                        EventRouter.Instance.update(On_Win);
                        CampaignUtils.DoWonCampaignLevelDialog();                     
                    }
                    else
                    {
                        EventRouter.Instance.update(On_Lose);
                        CampaignUtils.DoLostCampaignLevelDialog();
                    }
                    break;
                case GameType.Challenge:
                    if (won)
                    {
                        EventRouter.Instance.update(On_Win);
                        ChallengeUtils.DoWonChallengeLevelDialog();                     
                    }
                    else
                    {
                        EventRouter.Instance.update(On_Lose);
                        ChallengeUtils.DoLostChallengeLevelDialog();                     
                    }
                    break;
                case GameType.MultiPlayerNet:
                    if (won)
                    {
                        MultiUtils.DoWonMultiLevelDialog();                     
                    }
                    else
                    {
                        MultiUtils.DoLostMultiLevelDialog();
                    }
                    break;
                case GameType.Tutorial:
                    if (won)
                    {
                        TutorialUtils.DoWonTutorialLevelDialog();                     
                    }
                    else
                    {
                        TutorialUtils.DoLostTutorialLevelDialog();                     
                    }
                    break;
            }
        }

        /// <summary>
        /// True when the player can still act. That means either pieces remain and the level allows
        /// another destroy, or the current team includes a stasis character and at least one power
        /// is left.
        /// </summary>
        public bool CanEffectStasis()
        {
            //if player has pieces, return true
            if (SaveTheCore.ControllablePiece.Pieces.Count > 0)
            {
                // On PieceDestroyLimit levels, remaining pieces only count while fewer than
                // ValueToSatisfy have been destroyed; with a limit of 3 and 3 destroyed, the check
                // falls through to the power test.
                if ( _levelRequirements != Requirements.PieceDestroyLimit)
                    return true;
                else if (_piecesDestroyed < _valueToSatisfy)
                    return true;
            }

            // Computed once and cached; later character swaps do not change the cached answer.
            if (!stasisVariableDetermined)
                determineStasisPowers();

            if (!canEffectStasisWithPower)
                return false;
         
            //if no more powers remain, return false
            if (_powersYouCanUse <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Same rule as CanEffectStasis, but checked against the weak-stasis list, which also
        /// includes Cassandra.
        /// </summary>
        public bool CanWeakEffectStasis()
        {
            //if player has pieces, return true
            if (SaveTheCore.ControllablePiece.Pieces.Count > 0)
            {
                if (_levelRequirements != Requirements.PieceDestroyLimit)
                    return true;
                else if (_piecesDestroyed < _valueToSatisfy)
                    return true;
            }

            if (!weakStasisVariableDetermined)
                determineWeakStasisPowers();

            if (!canEffectWeakStasisWithPower)
                return false;

            //if no more powers remain, return false
            if (_powersYouCanUse <= 0)
                return false;

            return true;
        }

        private void determineStasisPowers()
        {
            // True when the main avatar or the next character of either swapper is in
            // _stasisImpactors. The list is filled in _OnRegister, so before registration the
            // result is false.
            if (_stasisImpactors.Contains(MainAvatar.Instance.MainAvatarName))
                canEffectStasisWithPower = true;
            else if (_stasisImpactors.Contains(CharacterSwapper.CharSwapperB.NextCharacter))
                canEffectStasisWithPower = true;
            else if (_stasisImpactors.Contains(CharacterSwapper.CharSwapperY.NextCharacter))
                canEffectStasisWithPower = true;
            else
                canEffectStasisWithPower = false;
            
            stasisVariableDetermined = true;
        }

        private void determineWeakStasisPowers()
        {
            if (_weakStasisImpactors.Contains(MainAvatar.Instance.MainAvatarName))
                canEffectWeakStasisWithPower = true;
            else if (_weakStasisImpactors.Contains(CharacterSwapper.CharSwapperB.NextCharacter))
                canEffectWeakStasisWithPower = true;
            else if (_weakStasisImpactors.Contains(CharacterSwapper.CharSwapperY.NextCharacter))
                canEffectWeakStasisWithPower = true;
            else
                canEffectWeakStasisWithPower = false;

            weakStasisVariableDetermined = true;
        }


        /// <summary>
        /// Spawns the main avatar's active-power object by cloning the template named for it in
        /// Characters.nameToActiveTemplate and registering the clone. Returns false without
        /// spawning when no power remains, and leaves _powersYouCanUse unchanged either way.
        /// </summary>
        public bool useAbility()
        {
            if (_powersYouCanUse < 1)
                return false;

            T2DSceneObject activeTemplate = TorqueObjectDatabase.Instance.FindObject(Characters.nameToActiveTemplate[MainAvatar.Instance.MainAvatarName]) as T2DSceneObject;
            // Cloned so that the registered object is separate from the template in the database.
            T2DSceneObject newActive = (activeTemplate.Clone() as T2DSceneObject);

            TorqueObjectDatabase.Instance.Register(newActive);

            return true;
        }
        /// <summary>
        /// Listener for the four ability events: hides the X indicator once no powers remain;
        /// nothing here shows it again.
        /// </summary>
        public void checkUseAbility()
        {
            if (_powersYouCanUse < 1)
                _xButtonIndicator.Visible = false;
        }

        /// <summary>
        /// Clears the static Instance only; the component itself stays registered.
        /// </summary>
        public void kill()
        {
            if (Instance != null)
                Instance = null;
        }

        /// <summary>
        /// Applies the same piece rule as CanEffectStasis and mirrors the answer onto the A
        /// indicator. It writes the indicator on every path, so _aButtonIndicator must already have
        /// been found by _PostRegister.
        /// </summary>
        public bool canDestroyPiece()
        {
            if (SaveTheCore.ControllablePiece.Pieces.Count <= 0)
            {
                _aButtonIndicator.Visible = false;
                return false;
            }
            else if (_levelRequirements != Requirements.PieceDestroyLimit)
            {
                _aButtonIndicator.Visible = true;
                return true;
            }
            else if (_piecesDestroyed < _valueToSatisfy)
            {
                _aButtonIndicator.Visible = true;
                return true;
            }
            _aButtonIndicator.Visible = false;
            return false;
        }

        #region ITickObject Members

        /// <summary>
        /// called before each move is processed.
        /// </summary>
        /// <param name="move"></param>
        /// <param name="dt"></param>
        public virtual void ProcessTick(Move move, float dt)
        {
            // Raises PlayStarted on the first tick only; playStarted is never reset.
            if (!playStarted)
            {
                playStarted = true;
                EventRouter.Instance.update("PlayStarted");
            }


            // Called for its side effect of keeping the A indicator in step with remaining pieces
            // and the destroy limit.
            canDestroyPiece();
        }

        /// <summary>
        /// called after all simulation processing is completed. Call done once per render frame.
        /// </summary>
        /// <param name="k"></param>
        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        #region TorqueComponent overloads

        /// <summary>
        /// Adds nothing to the base copy, so this override sets none of the fields declared in this
        /// class on the target.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            // Each subscription here is matched by a remove with the same event name and method in
            // _OnUnregister, so the listeners come off cleanly.
            EventRouter.Instance.add(SpecialRequirmentComponent.Requirement.CaptvZeroAbility.ToString(), checkUseAbility);
            EventRouter.Instance.add(SpecialRequirmentComponent.Requirement.CassOrSteveAbility.ToString(), checkUseAbility);
            EventRouter.Instance.add(SpecialRequirmentComponent.Requirement.JohnOrSciAbility.ToString(), checkUseAbility);
            EventRouter.Instance.add(SpecialRequirmentComponent.Requirement.PelverenAbility.ToString(), checkUseAbility);


            Instance = this;

            // Copies the configured power count into the global at registration; later changes to
            // either value are not mirrored by this class.
            LordatoGlobals.PowersRemaining = _powersYouCanUse;

            #region Add stasis impactors
            // The lists are appended on every registration; repeated entries do not change the
            // Contains results that read them.
            _stasisImpactors.Add(Characters.CharacterNames.CaptiveZero);
            _stasisImpactors.Add(Characters.CharacterNames.John);
            _stasisImpactors.Add(Characters.CharacterNames.Steve);
            _stasisImpactors.Add(Characters.CharacterNames.Scientist);
            _stasisImpactors.Add(Characters.CharacterNames.Gertrude);
            #endregion

            #region Add weakstasis impactors
            _weakStasisImpactors.Add(Characters.CharacterNames.CaptiveZero);
            _weakStasisImpactors.Add(Characters.CharacterNames.John);
            _weakStasisImpactors.Add(Characters.CharacterNames.Steve);
            _weakStasisImpactors.Add(Characters.CharacterNames.Scientist);
            _weakStasisImpactors.Add(Characters.CharacterNames.Cassandra);
            _weakStasisImpactors.Add(Characters.CharacterNames.Gertrude);
            #endregion

            if (TimerMultiplierComponent.Instance != null)
                TimerMultiplierComponent.Instance.resetClock();
            
            // Decides whether the avatar selector runs. AvatarsAutoSet applies RequiredAvatar and
            // the two required allies directly and switches the selector off;
            // AvatarAlreadySelected only switches it off; CanSelectAvatar switches it on and shows
            // it.
            switch (_avatarSelectionType)
            {
                case AvatarSelectionType.AvatarAlreadySelected:
                    //avatar has already been selected for us via queinfo, the in-level quick menu, or the pause squadron menu (switching levels via level list)
                    //so lets get rid of the avatar select via custom query event
                    SaveTheCore.AvatarSelector.Instance.setupRequired = false;
                    break;
                case AvatarSelectionType.AvatarsAutoSet:
                    MainAvatar.Instance.setTo(_requiredAvatar);
                    CharacterSwapper.CharSwapperB.setNextCharacter(_requiredBAlly);
                    CharacterSwapper.CharSwapperY.setNextCharacter(_requiredYAlly);

                    if (SaveTheCore.AvatarSelector.Instance != null)
                        SaveTheCore.AvatarSelector.Instance.setupRequired = false;

                    break;
                case AvatarSelectionType.CanSelectAvatar:
                    SaveTheCore.AvatarSelector.Instance.setupRequired = true;
                    
                    //ensure avatar selection shows
                    SaveTheCore.AvatarSelector.Instance.onPosses();
                    break;
            }

            // Ticks start only after the avatar setup above has run.
            ProcessList.Instance.AddTickCallback(owner, this);

            EventRouter.Instance.update("RoundStarted");

            return true;
        }

        /// <summary>
        /// Runs after registration. Finds the B, Y, X and A indicators by name, choosing the 16:9
        /// set or the 4:3 set from ResolutionUtils.is16x9().
        /// </summary>
        protected override void _PostRegister()
        {
            T2DSceneObject b = null;
            T2DSceneObject y = null;

            if (ResolutionUtils.is16x9())
            {
                b = TorqueObjectDatabase.Instance.FindObject("B169GUI") as T2DSceneObject;
                y = TorqueObjectDatabase.Instance.FindObject("Y169GUI") as T2DSceneObject;
                _xButtonIndicator = TorqueObjectDatabase.Instance.FindObject("X169GUI") as T2DSceneObject;
                _aButtonIndicator = TorqueObjectDatabase.Instance.FindObject("A169GUI") as T2DSceneObject;
            }
            else
            {
                b = TorqueObjectDatabase.Instance.FindObject("B43GUI") as T2DSceneObject;
                y = TorqueObjectDatabase.Instance.FindObject("Y43GUI") as T2DSceneObject;
                _xButtonIndicator = TorqueObjectDatabase.Instance.FindObject("X43GUI") as T2DSceneObject;
                _aButtonIndicator = TorqueObjectDatabase.Instance.FindObject("A43GUI") as T2DSceneObject;

            }

            #region set visibility of abilities
            // The X indicator starts visible only when at least one power is configured.
            if (_powersYouCanUse > 0)
                _xButtonIndicator.Visible = true;
            else
                _xButtonIndicator.Visible = false;
            #endregion

            // canDestroyPiece already sets the A indicator; this branch sets the same value again.
            if(canDestroyPiece())
                _aButtonIndicator.Visible = true;
            else
                _aButtonIndicator.Visible = false;

            #region decide which swaps are visible
            //SwapYEnabled
            if (_swapYEnabled == true)
            {
                // Each swap is shown or hidden both as its button icon and as the swapper's own
                // scene object.
                y.Visible = true;
                CharacterSwapper.CharSwapperY.SceneObject.Visible = true;
            }
            else
            {
                y.Visible = false;
                CharacterSwapper.CharSwapperY.SceneObject.Visible = false;
            }
            
            //SwapBEnabled
            if (_swapBEnabled == true)
            {
                b.Visible = true;
                CharacterSwapper.CharSwapperB.SceneObject.Visible = true;
            }
            else
            {
                b.Visible = false;
                CharacterSwapper.CharSwapperB.SceneObject.Visible = false;
            }
            #endregion


            base._PostRegister();
        }

        /// <summary>
        /// Only the event listeners are removed; Instance is left as it is.
        /// </summary>
        protected override void _OnUnregister()
        {
            #region removeListeners
            EventRouter.Instance.remove(SpecialRequirmentComponent.Requirement.CaptvZeroAbility.ToString(), checkUseAbility);
            EventRouter.Instance.remove(SpecialRequirmentComponent.Requirement.CassOrSteveAbility.ToString(), checkUseAbility);
            EventRouter.Instance.remove(SpecialRequirmentComponent.Requirement.JohnOrSciAbility.ToString(), checkUseAbility);
            EventRouter.Instance.remove(SpecialRequirmentComponent.Requirement.PelverenAbility.ToString(), checkUseAbility);
            #endregion

            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion

    }
}
