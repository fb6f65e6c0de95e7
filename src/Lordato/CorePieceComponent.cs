/*
 * Links a game piece's scene object to the win and loss of a level. Each tick it kills the piece
 * when the level timer drops below zero or the piece leaves the world limits, widens the shared
 * piece bounds, and times how long the piece has stayed still in unscaled seconds. After more than
 * four still seconds the piece is killed if the requirement component cannot keep it in stasis.
 * Once a WinZone collision has flagged it through Win, more than one still second spawns the win
 * explosion, starts the win sequence and adds 1000 to the score. Kill plays the loss explosion and
 * reports the loss when its animation ends.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Sim;

using GarageGames.Torque.T2D;

using Microsoft.Xna.Framework.Graphics;
using Lordato.particles;
using Lordato.Globals;

using FarseerGames.FarseerPhysics.Collisions;



namespace Lordato
{
    /// <summary>
    /// A component for SaveTheCore that lets all it's sprites know that they're dead
    /// </summary>
    [TorqueXmlSchemaType]
    public class CorePieceComponent : SimulationDataShape, ITickObject
    {
        /// <summary>
        /// Consecutive ticks in which the piece did not move measurably; reset together with
        /// settledElapsed.
        /// </summary>
        private int settledCount = 0;
        /// <summary>
        /// Position at the end of the previous tick, compared against to detect movement.
        /// </summary>
        private Vector2 _lastPosition = Vector2.Zero;
        /// <summary>
        /// Unscaled seconds the piece has been still; drives both the stasis check and the win
        /// delay.
        /// </summary>
        float settledElapsed = 0;
        /// <summary>
        /// Set by Win; until then the piece cannot win.
        /// </summary>
        bool _touchedGround = false;
                /// <summary>
                /// sceneobject containing the explosion animation
                /// </summary>
        private T2DSceneObject _bigExplosionTemplate=null;
        /// <summary>
        /// If left null, _OnRegister looks the template up by the name of BigExplosionEnum.
        /// </summary>
        [TorqueXmlSchemaType]
        public T2DSceneObject BigExplosionTemplate {
            get { return _bigExplosionTemplate; }
            set { _bigExplosionTemplate = value; }
        }
        private T2DSceneObject _sceneObject = null;
        public T2DSceneObject SceneObject
        {
            get { return _sceneObject; }
        }

        private T2DSceneObject _winExplosionTemplate=null;
        [TorqueXmlSchemaType]
        public T2DSceneObject WinExplosionTemplate {
            get { return _winExplosionTemplate; }
            set { _winExplosionTemplate = value; }
        }

        private Lordato.Globals.LordatoGlobals.AnimationTemplates _bigExplosionEnum;
        /// <summary>
        /// The enum only matters when no template object was given; its name is used as the
        /// database lookup key.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "BigExplosionTemplate")]
        public Lordato.Globals.LordatoGlobals.AnimationTemplates BigExplosionEnum {
            get { return _bigExplosionEnum; }
            set { _bigExplosionEnum = value; }
        }
        private Lordato.Globals.LordatoGlobals.AnimationTemplates _winExplosionEnum;
        [TorqueXmlSchemaType(DefaultValue = "WinExplosion")]
        public Lordato.Globals.LordatoGlobals.AnimationTemplates WinExplosionEnum {
            get { return _winExplosionEnum; }
            set { _winExplosionEnum = value; }
        }
        
        /// <summary>
        /// Static, so one handler is shared by every piece; by default it is WinZone.
        /// </summary>
        [TorqueXmlSchemaType]
        public static CollisionEventHandler OnCollisionDelegateWinZone {
            get { return _onCollisionDelegate; }
            set { _onCollisionDelegate = value; }
        }
        private static CollisionEventHandler _onCollisionDelegate = new CollisionEventHandler(WinZone);
        
        /// <summary>
        /// Handles winning the game
        /// </summary>
        public static bool WinZone(Geom geometry1, Geom geometry2, ContactList contactList) {
                // Either geometry may belong to the core piece, so both owners are checked and
                // each one found is flagged; the handler returns true in every case.
                CorePieceComponent cpc = geometry1.Owner.Components.FindComponent<CorePieceComponent>();
                if (cpc != null) cpc.Win();
                cpc = geometry2.Owner.Components.FindComponent<CorePieceComponent>();
                if (cpc != null) cpc.Win();
			 
        return true;
		}
        /// <summary>
        /// Initiates the first step of winning
        /// </summary>
        public void Win() {
            // Only the first contact resets the stillness timers, so repeated win-zone contacts do
            // not restart the one-second count.
            if (!_touchedGround) {
                _touchedGround = true;
                settledElapsed = 0;
                settledCount = 0;
            }
        }
        
        public void Kill() {
            Kill(false);
        }
        /// <summary>
        /// Initiates the first step of losing
        /// </summary>
        public void Kill(bool selected)
        {
            // The piece is marked for delete first; with no explosion template there is no pause,
            // no sound and no loss report.
            SceneObject.MarkForDelete = true;
            if (_bigExplosionTemplate != null) {
                // Processing stays paused until the explosion animation ends and onAnimFinished
                // reports the loss.
                ProcessList.Instance.IsPaused = true;
                T2DSceneObject explosion = _bigExplosionTemplate.Clone() as T2DSceneObject;
                explosion.Position = SceneObject.Position;
                TorqueObjectDatabase.Instance.Register(explosion);
                T2DAnimatedSprite ao = explosion as T2DAnimatedSprite;
                ao.OnAnimationEnd = new OnAnimationEndDelegate(onAnimFinished);
                GarageGames.Torque.GameUtil.SoundManager.Instance.PlaySound("effects", "DestructLose");
                // In a network session the fireball manager is also asked to create fireballs
                // named after the template at the explosion position.
                if (TalbeRix.NetworkingGlobals.networkSession != null) {
                    TalbeRix.Managers.FireballManager.FireballNetworking.Instance.createFireballs(
                        _bigExplosionTemplate.Name,
                        explosion.Position,
                        Vector2.Zero);
                }
                if (Lordato.GhostBackground.GhostBackground.Instance != null && SceneObject != null) Lordato.GhostBackground.GhostBackground.Instance.addToList(SceneObject);
            }
            
        }
        /// <summary>
        /// When the animation of exploding stuff is finished!
        /// </summary>
        private void onAnimFinished() {
            // A network session shows the multiplayer loss dialog; otherwise the requirement
            // component handles the loss.
            if (TalbeRix.NetworkingGlobals.networkSession != null) Lordato.Utils.MultiUtils.DoLostMultiLevelDialog();
            else RequirementComponent.Instance.doWinLose(false);
        }

        /// <summary>
        /// Only the templates and their enums are copied; position and stillness state start fresh
        /// in each copy.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            CorePieceComponent cpc = obj as CorePieceComponent;
            cpc.BigExplosionTemplate = this.BigExplosionTemplate;
            cpc.WinExplosionTemplate = this.WinExplosionTemplate;
            cpc.BigExplosionEnum = this.BigExplosionEnum;
            cpc.WinExplosionEnum = this.WinExplosionEnum;
        }
        public virtual void ProcessTick(GarageGames.Torque.Sim.Move move, float dt)
        {
            // A negative remaining time on the timer component kills the piece before anything
            // else runs.
            if (TimerMultiplierComponent.Instance != null && TimerMultiplierComponent.Instance.getTime() < 0) {
                Kill();
                return;
            }
            T2DAnimatedSprite ao = SceneObject as T2DAnimatedSprite;
            // The owner is assumed to be an animated sprite; it is held on frame 5 every tick.
            ao.SetAnimationFrame(5);
            ao.PauseAnimation();

            Vector2 tempv = SceneObject.Position;
            tempv = Vector2.Clamp(SceneObject.Position, Lordato.Globals.LordatoGlobals.PieceWorldLimitMin, Lordato.Globals.LordatoGlobals.PieceWorldLimitMax);
            // Clamping changes the position only when it lies outside the world limits, so any
            // difference means the piece left them.
            if (SceneObject.Position != tempv) {
                Kill();
                return;
            }

            //SaveTheCore's Global Min and Max
            if (SceneObject.Position.X + 20 > SaveTheCore.ControllablePiece.MinMaxX.X) SaveTheCore.ControllablePiece.MinMaxX.X = SceneObject.Position.X + 20;
            // With the line above, these keep MinMaxX.X as the largest X + 20, MinMaxX.Y as the
            // smallest X − 20 and MinMaxY.Y as the smallest Y − 20 of any piece seen so far.
            if (SceneObject.Position.X - 20 < SaveTheCore.ControllablePiece.MinMaxX.Y) SaveTheCore.ControllablePiece.MinMaxX.Y = SceneObject.Position.X - 20;
            if (SceneObject.Position.Y - 20 < SaveTheCore.ControllablePiece.MinMaxY.Y) SaveTheCore.ControllablePiece.MinMaxY.Y = SceneObject.Position.Y - 20;
            // The kill checks and bounds above still run while paused; the stillness timing below
            // does not.
            if(ProcessList.Instance.IsPaused) return;
            if (StarterGame2D.Game.Instance.Engine.GameTimeScale < .15f) return;
            // Dividing by the time scale keeps the timers in real seconds: scale 0.5 turns dt
            // 0.016 into 0.032. Scales below 0.15 skip timing altogether.
            dt = dt / StarterGame2D.Game.Instance.Engine.GameTimeScale;
            //This is the defintion of irrelevance
            //It's not timeOfFlight because this system is non-constant
            if ((int)(Math.Abs(_lastPosition.X - SceneObject.Position.X) * 35) == 0 && (int)(Math.Abs(_lastPosition.Y - SceneObject.Position.Y) * 35) == 0)
            {
                // Movement counts as none when each axis moved less than 1/35 unit: a step of 0.02
                // gives 0.7, truncated to 0.
                settledCount++;
                settledElapsed += dt;
            }
            else
            {
                // Any measurable movement restarts the stillness timer.
                settledCount = 0;
                settledElapsed = 0;
            }
            if (settledElapsed > 4)
            {
                // Resetting here repeats the stasis check every four still seconds; while
                // controllable pieces remain the weaker stasis test is used.
                settledElapsed = 0;
                if (SaveTheCore.ControllablePiece.Pieces.Count > 0)
                {
                    if (RequirementComponent.Instance.CanWeakEffectStasis() == false) {
                        Kill();
                    }
                }
                else if (RequirementComponent.Instance.CanEffectStasis() == false) {
                    Kill();
                }
            }
            _lastPosition = SceneObject.Position;
            // Pieces not yet flagged by Win stop here.
            if (!_touchedGround) return;
            // Because Win reset the timer, this fires after one still second following the first
            // win-zone contact.
            if (settledElapsed > 1)
            {
                CampaignWinSequence winSequence = new CampaignWinSequence();
                winSequence.init();
                T2DSceneObject win = _winExplosionTemplate.Clone() as T2DSceneObject;
                win.Position = SceneObject.Position;
                TorqueObjectDatabase.Instance.Register(win);
                settledCount = 0;
                // The piece is taken off the process list so this tick stops running before it is
                // deleted.
                ProcessList.Instance.RemoveObject(SceneObject);
                SceneObject.MarkForDelete = true;
                ScoreComponent.Instance.Score += 1000;
            }
        }

        public virtual void InterpolateTick(float k)
        {

        }
        protected void PlayerWon() 
        {

        }

        /// <summary>
        /// Registration fails for owners that are not T2D scene objects, so SceneObject is set
        /// whenever the component is active.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            _sceneObject = owner as T2DSceneObject;
            if (_bigExplosionTemplate == null) {
                // Templates not set directly are found by the enum name; a failed lookup leaves
                // them null.
                _bigExplosionTemplate = TorqueObjectDatabase.Instance.FindObject(_bigExplosionEnum.ToString()) as T2DSceneObject;

            }
            if (_winExplosionTemplate == null) {
                _winExplosionTemplate = TorqueObjectDatabase.Instance.FindObject(_winExplosionEnum.ToString()) as T2DSceneObject;
            }
            // Ticks start only after the owner and templates are set up.
            ProcessList.Instance.AddTickCallback(owner, this);
            LordatoGlobals.PlayingGame = true;
            


            return true;
        }
        protected override void _OnUnregister()
        {
            int lastWon = LordatoGlobals.WonLevel;
            String name = LordatoGlobals.CurrentLevel.ToString();
           
            
            base._OnUnregister();

        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
