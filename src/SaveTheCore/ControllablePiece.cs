/*
 * Makes a game piece on an animated sprite that a shared controller can possess and the player can
 * destroy. Every registered piece is tracked in a static list. Control moves between pieces by
 * distance to the static RedWisp object, through onPosses, onUnPosses and
 * BasicController.Instance.ControlledItem. Each tick updates the selection frame, retries the
 * hand-off for a while after moveToVector, and kills a piece that leaves the world limits. selectA
 * destroys the controlled piece with the small explosion and passes control on; a plain Kill uses
 * the big explosion. RedWisp and RedWispComponent must be set before any movement input arrives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Core;
using Lordato;
using Lordato.Globals;
using Lordato.particles;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Lordato.GhostBackground;
using TalbeRix.Managers;
using TalbeRix;
using RectD = GarageGames.Torque.MathUtil.RectD;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using TalbeRix.Menu;
using Ape.Physics;

namespace SaveTheCore
{
    [TorqueXmlSchemaType()]
    public class ControllablePiece : SimulationDataShape, ITickObject, IPieceControllable, IPauseable
    {
        #region Variables
        /// <summary>
        /// Static default for the kill-zone collision callback; it is shared by all pieces and
        /// replaceable through the property.
        /// </summary>
        private static FarseerGames.FarseerPhysics.Collisions.CollisionEventHandler _onCollisionDelegate = KillZone;

        [TorqueXmlSchemaType()]
        public static FarseerGames.FarseerPhysics.Collisions.CollisionEventHandler OnCollisionDelegateKillZone
        {
            get { return _onCollisionDelegate; }
            set { _onCollisionDelegate = value; }
        }

        /// <summary>
        /// Kills whichever piece components the second geometry's owner carries. It can kill up to
        /// three, one of each type, and it returns false on every call.
        /// </summary>
        public static bool KillZone(FarseerGames.FarseerPhysics.Collisions.Geom geometry1, FarseerGames.FarseerPhysics.Collisions.Geom geometry2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            ControllablePiece controllableComponent = geometry2.Owner.Components.FindComponent<ControllablePiece>();
            CorePieceComponent corePieceComponent = geometry2.Owner.Components.FindComponent<CorePieceComponent>();
            ObsticlePieceComponent obsticlePieceComponent = geometry2.Owner.Components.FindComponent<ObsticlePieceComponent>();
            if (controllableComponent != null)
            {
                controllableComponent.Kill();
            }
            if (corePieceComponent != null)
            {
                corePieceComponent.Kill();
            }
            if (obsticlePieceComponent != null)
            {
                obsticlePieceComponent.Kill();
            }
            return false;
        }
        /// <summary>
        /// Static piece tracked as a reference point. ProcessTick reassigns it when it is null or
        /// its scene object has gone, and only while RequirementComponent allows pieces to be
        /// destroyed.
        /// </summary>
        [XmlIgnoreAttribute]
        public static ControllablePiece firstLocatoin = null;

        /// <summary>
        /// Static and shared by every piece; all distance checks measure from this object.
        /// </summary>
        public static T2DSceneObject RedWisp;
        public static RedWisp RedWispComponent;
        public static Vector2 MinMaxX = new Vector2(256, -256);
        public static Vector2 MinMaxY = new Vector2(144, -144);

        private bool controlled = false;
        T2DAnimatedSprite _animatedSprite;
        /// <summary>
        /// Sprite frames: 0 when not controlled, 1 just after possession, 2 once the selection
        /// delay has passed.
        /// </summary>
        uint _selectedFrame = 2;
        uint _middleFrame = 1;
        uint _nonSelectedFrame = 0;
        T2DSceneObject _smallExplosionTemplate;
        T2DSceneObject _bigExplosionTemplate;
        T2DSceneObject _winExplosionTemplate;
        bool _firstPiece;
        T2DSceneObject _sceneObject;
        LordatoGlobals.AnimationTemplates _smallExplosionEnum;
        LordatoGlobals.AnimationTemplates _bigExplosionEnum;
        LordatoGlobals.AnimationTemplates _winExplosionEnum;
        /// <summary>
        /// Countdown of ticks for repeated hand-off checks. moveToVector sets it to 24; values of 0
        /// or below stop the checks.
        /// </summary>
        int checkElapsed = 0;
        Vector2 _left = new Vector2(-1, 0);
        Vector2 _right = new Vector2(1, 0);
        Vector2 _up = new Vector2(0, -1);
        Vector2 _down = new Vector2(0, 1);

        public T2DSceneObject SceneObject
        {
            get { return _sceneObject; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject BigExplosionTemplate
        {
            get { return _bigExplosionTemplate; }
            set { _bigExplosionTemplate = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "BigExplosionTemplate")]
        public LordatoGlobals.AnimationTemplates BigExplosionEnum
        {
            get { return _bigExplosionEnum; }
            set { _bigExplosionEnum = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject SmallExplosionTemplate
        {
            get { return _smallExplosionTemplate; }
            set { _smallExplosionTemplate = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "SmallExplosionTemplate")]
        public LordatoGlobals.AnimationTemplates SmallExplosionEnum
        {
            get { return _smallExplosionEnum; }
            set { _smallExplosionEnum = value; }
        }

        [TorqueXmlSchemaType()]
        public T2DSceneObject WinExplosionTemplate
        {
            get { return _winExplosionTemplate; }
            set { _winExplosionTemplate = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "WinExplosion")]
        public LordatoGlobals.AnimationTemplates WinExplosionEnum
        {
            get { return _winExplosionEnum; }
            set { _winExplosionEnum = value; }
        }

        [TorqueXmlSchemaType()]
        public bool FirstPiece
        {
            get { return _firstPiece; }
            set { _firstPiece = value; }
        }

        /// <summary>
        /// Static registry of every registered piece. _OnRegister adds to it; selectA and
        /// _OnUnregister remove from it; onPosses may clear it.
        /// </summary>
        static List<ControllablePiece> _pieces = new List<ControllablePiece>();
        public static List<ControllablePiece> Pieces
        {
            get { return _pieces; }
            set { _pieces = value; }
        }

        /// <summary>
        /// The selected frame appears once this much accumulated dt has passed after possession.
        /// </summary>
        const float _selectFrameJump = 0.25f;
        float _selectedElapsed = _selectFrameJump;
        #endregion
        #region ITickObject Members

        /// <summary>
        /// Animation and hand-off checks run before the pause test, so the sprite frames and
        /// hand-off checks still update while the game is paused. The reference-point update and
        /// the world-limit kill do not.
        /// </summary>
        public virtual void ProcessTick(GarageGames.Torque.Sim.Move move, float dt)
        {
            if (this.controlled == true)
            {
                // Once the countdown goes below zero, the selected frame is set again on every
                // tick while the piece stays controlled.
                _selectedElapsed -= dt;

                if (_selectedElapsed < 0)
                {
                    _animatedSprite.SetAnimationFrame(_selectedFrame);
                }
                // Example: starting at 24, attemptMove runs at 24, 16 and 8, and the checks stop
                // after 24 ticks.
                if (checkElapsed > 0)
                {
                    if (checkElapsed % 8 == 0)
                    {
                        attemptMove();
                    }
                    checkElapsed--;
                }
            }
            else if (_animatedSprite.CurrentFrame != _nonSelectedFrame)
            {
                _animatedSprite.SetAnimationFrame(_nonSelectedFrame);
                _animatedSprite.PauseAnimation();
            }

            if (ProcessList.Instance.IsPaused == true) { return; }

            if (RequirementComponent.Instance != null &&
                RequirementComponent.Instance.canDestroyPiece() == true)
            {
                if (ControllablePiece.firstLocatoin == null)
                {
                    if (this.SceneObject != null)
                    {
                        ControllablePiece.firstLocatoin = this;
                    }
                }
                else if (ControllablePiece.firstLocatoin.SceneObject == null &&
                    this.SceneObject != null)
                {
                    ControllablePiece.firstLocatoin = this;
                }
            }

            Vector2 clamp = SceneObject.Position;

            // Clamping to the world limits and comparing with the original position detects a
            // piece that has left the limits on either axis.
            clamp = Vector2.Clamp(SceneObject.Position, LordatoGlobals.PieceWorldLimitMin, LordatoGlobals.PieceWorldLimitMax);

            if (SceneObject.Position != clamp)
            {
                // Leaving the world uses the unselected kill, which brings the big explosion and
                // the lose sound.
                this.Kill();
            }
        }
        #endregion
        #region ITickObject Members
        public virtual void InterpolateTick(float k) { }
        #endregion
        /// <summary>
        /// Pauses the sprite on the unselected frame and drops the controlled flag; it does not
        /// touch the controller.
        /// </summary>
        public void onUnPosses()
        {
            _animatedSprite.SetAnimationFrame(_nonSelectedFrame);
            _animatedSprite.PauseAnimation();
            controlled = false;

        }
        /// <summary>
        /// Takes control unless RequirementComponent forbids destroying pieces. In that case it
        /// empties the whole static piece list, clears the reference point and releases the
        /// controller instead.
        /// </summary>
        public void onPosses()
        {
            if (RequirementComponent.Instance != null &&
                RequirementComponent.Instance.canDestroyPiece() == false)
            {
                _pieces.Clear();
                firstLocatoin = null;
                BasicController.Instance.ControlledItem = null;
                return;
            }

            // Shows the middle frame and restarts the selection delay, so the selected frame
            // follows after _selectFrameJump.
            _animatedSprite.SetAnimationFrame(_middleFrame);
            _animatedSprite.PauseAnimation();
            controlled = true;
            firstLocatoin = this;
            _selectedElapsed = _selectFrameJump;
            BasicController.Instance.ControlledItem = this;
        }

        /// <summary>
        /// These interface members have empty bodies; movement for pieces arrives only through
        /// moveToVector.
        /// </summary>
        public void moveLeft()
        {
        }
        public void moveRight()
        {
        }
        public void moveUp()
        {
        }

        /// <summary>
        /// Passes the direction to the wisp, then checks at once whether control should move. It
        /// restarts the 24-tick check window only when fewer than 8 ticks remain.
        /// </summary>
        public void moveToVector(Vector2 vec)
        {
            if (ProcessList.Instance.IsPaused == true) { return; }

            RedWispComponent.setVelocity(vec);
            if (checkElapsed < 8) { checkElapsed = 24; }

            attemptMove();
        }

        /// <summary>
        /// If this piece's object is gone, control goes to the nearest other piece, or is released
        /// when there is none. If the piece is more than 20 units from the wisp, control goes to
        /// the nearest piece, this one included, so nothing changes when this piece is still the
        /// closest.
        /// </summary>
        void attemptMove()
        {
            bool tooFar = false;

            if (this.SceneObject == null ||
                this.SceneObject.IsRegistered == false)
            {
                ControllablePiece cp = getClosestPieceExclusive();

                if (cp != null)
                {
                    cp.onPosses();
                }
                else
                {
                    if (BasicController.Instance.ControlledItem == this)
                    {
                        BasicController.Instance.ControlledItem = null;
                    }
                }
            }
            else if (Vector2.Distance(this.SceneObject.Position, RedWisp.Position) > 20)
            {
                tooFar = true;
            }

            if (tooFar == true)
            {
                ControllablePiece cp = getClosestPieceInclusive();

                if (cp != null)
                {
                    if (cp != this)
                    {
                        this.onUnPosses();
                        cp.onPosses();
                    }
                }
            }
        }

        public void moveDown()
        {
        }
        /// <summary>
        /// Destroys this piece when it is selected. If its object is already gone or unregistered,
        /// it only moves control to another piece and returns.
        /// </summary>
        public void selectA()
        {
            if (ProcessList.Instance.IsPaused == true) { return; }

            if (this.SceneObject == null ||
                this.SceneObject.IsRegistered == false)
            {
                switchControllable();
                return;
            }

            if (this.SceneObject.IsRegistered == false) { return; }

            // Counts the destruction both in the requirement, when one exists, and in the global
            // stats.
            this.SceneObject.MarkForDelete = true;
            if(RequirementComponent.Instance != null)
            {
                RequirementComponent.Instance.PiecesDestroyed++;
            }

            LordatoGlobals.Stats.BlocksDestroyed++;

            // The piece leaves the list before the search below, so the nearest remaining piece is
            // found without it.
            this.onUnPosses();
            this.Kill(true);
            _pieces.Remove(this);

            #region Switch Control Code
            if (_pieces.Count > 0)
            {
                ControllablePiece cp = getClosestPieceExclusive();

                if (cp != null)
                {
                    cp.onPosses();
                }
                else
                {
                    if (BasicController.Instance.ControlledItem == this)
                    {
                        BasicController.Instance.ControlledItem = null;
                    }
                }

            }
            else
            {
                if (BasicController.Instance.ControlledItem == this)
                {
                    BasicController.Instance.ControlledItem = null;
                }
            }

            #endregion
        }
        public void selectB()
        {
        }
        public void selectStart()
        {
        }
        public void selectSelect()
        {

        }

        public void rightTrigger()
        {
        }

        public void leftTrigger()
        {

        }

        public void rightBumper()
        {

        }

        public void leftBumper()
        {

        }

        /// <summary>
        /// Unselected kill: big explosion, lose sound and ghost background.
        /// </summary>
        public void Kill()
        {
            this.Kill(false);
        }

        /// <summary>
        /// Always marks the object for deletion. The explosion clone, sound and network message
        /// happen only when the matching template is set.
        /// </summary>
        public void Kill(bool selected)
        {
            this.SceneObject.MarkForDelete = true;

            if (selected == true)
            {
                if (_smallExplosionTemplate != null)
                {
                    T2DSceneObject clone = _smallExplosionTemplate.Clone() as T2DSceneObject;

                    clone.Position = this.SceneObject.Position;

                    TorqueObjectDatabase.Instance.Register(clone);
                    
                    GarageGames.Torque.GameUtil.SoundManager.Instance.PlaySound("effects", "DestructMove");

                    // In a network session the explosion is also sent by template name and
                    // position with zero velocity.
                    if (TalbeRix.NetworkingGlobals.networkSession != null)
                    {
                        TalbeRix.Managers.FireballManager.FireballNetworking.Instance.createFireballs(_smallExplosionTemplate.Name, clone.Position, Vector2.Zero);
                    }
                }
            }
            else
            {
                if (_bigExplosionTemplate != null)
                {
                    T2DSceneObject clone = _bigExplosionTemplate.Clone() as T2DSceneObject;

                    clone.Position = this.SceneObject.Position;

                    TorqueObjectDatabase.Instance.Register(clone);
                    
                    GarageGames.Torque.GameUtil.SoundManager.Instance.PlaySound("effects", "DestructLose");

                    if (TalbeRix.NetworkingGlobals.networkSession != null)
                    {
                        TalbeRix.Managers.FireballManager.FireballNetworking.Instance.createFireballs(_bigExplosionTemplate.Name, clone.Position, Vector2.Zero);
                    }

                    // Only the unselected kill hands the scene object to the ghost background, and
                    // only when both exist.
                    if(GhostBackground.Instance != null &&
                        this.SceneObject != null)
                    {
                        GhostBackground.Instance.addToList(this.SceneObject);
                    }
                }
            }
        }

        /// <summary>
        /// Copies only the configurable fields; runtime state such as controlled, the timers and
        /// list membership is not copied.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            ControllablePiece controllableComponent = obj as ControllablePiece;

            controllableComponent.FirstPiece = this.FirstPiece;
            controllableComponent.BigExplosionTemplate = this.BigExplosionTemplate;
            controllableComponent.BigExplosionEnum = this.BigExplosionEnum;
            controllableComponent.SmallExplosionTemplate = this.SmallExplosionTemplate;
            controllableComponent.WinExplosionTemplate = this.WinExplosionTemplate;
            controllableComponent.SmallExplosionEnum = this.SmallExplosionEnum;
            controllableComponent.WinExplosionEnum = this.WinExplosionEnum;
        }
        #region Control Code

        /// <summary>
        /// Starts from this piece's own distance, or infinity if it is unregistered, with this
        /// piece as the default. A strict less-than means ties keep the earlier choice, so this
        /// piece wins a tie with another.
        /// </summary>
        protected ControllablePiece getClosestPieceInclusive()
        {
            float smallestDistance;

            if (this.SceneObject != null &&
                this.SceneObject.IsRegistered == true)
            {
                smallestDistance = Vector2.Distance(this.SceneObject.Position, RedWisp.Position);
            }
            else
            {
                smallestDistance = float.PositiveInfinity;
            }

            ControllablePiece rtnPiece = this;
            float distance;

            foreach (ControllablePiece cp in _pieces)
            {
                distance = Vector2.Distance(cp.SceneObject.Position, RedWisp.Position);

                if (distance < smallestDistance)
                {
                    rtnPiece = cp;
                    smallestDistance = distance;
                }
            }
            return rtnPiece;
        }
        /// <summary>
        /// Returns null when the list holds no piece other than this one.
        /// </summary>
        protected ControllablePiece getClosestPieceExclusive()
        {
            float smallestDistance = float.PositiveInfinity;
            ControllablePiece rtnPiece = null;
            float distance;

            foreach (ControllablePiece cp in _pieces)
            {
                if (cp != this)
                {
                    distance = Vector2.Distance(cp.SceneObject.Position, RedWisp.Position);

                    if (distance < smallestDistance)
                    {
                        rtnPiece = cp;
                        smallestDistance = distance;
                    }
                }
            }
            return rtnPiece;
        }

        /// <summary>
        /// Setting -1 ends any running hand-off countdown; the next moveToVector restarts it
        /// because -1 is below 8.
        /// </summary>
        protected void onActivePossed()
        {
            checkElapsed = -1;
        }
        #endregion

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            if (!(owner is T2DSceneObject))
                return false;

            // The owner is assumed to be an animated sprite as well; autoplay is turned off so
            // frames are set only by this component.
            _sceneObject = owner as T2DSceneObject;
            (_sceneObject as T2DAnimatedSprite).PlayOnLoad = false;

            // Templates not set directly are looked up by the name of their enum value.
            if (_smallExplosionTemplate == null)
            {
                _smallExplosionTemplate = TorqueObjectDatabase.Instance.FindObject(_smallExplosionEnum.ToString()) as T2DSceneObject;
            }
            if (_bigExplosionTemplate == null)
            {
                _bigExplosionTemplate = TorqueObjectDatabase.Instance.FindObject(_bigExplosionEnum.ToString()) as T2DSceneObject;
            }
            if (_winExplosionTemplate == null)
            {
                _winExplosionTemplate = TorqueObjectDatabase.Instance.FindObject(_winExplosionEnum.ToString()) as T2DSceneObject;
            }

            _animatedSprite = owner as T2DAnimatedSprite;

            // Subscribes to the ActivePosses event; _OnUnregister removes the same handler.
            EventRouter.Instance.add("ActivePosses", new EventRouter.eventDelegate(onActivePossed));

            _pieces.Add(this);

            // This if has no braces, so it governs the if below. A first piece takes control only
            // when the controller is empty or not holding an ActiveAbility.
            if (BasicController.Instance.ControlledItem == null ||
                BasicController.Instance.ControlledItem is ActiveAbility == false)
            
            if (_firstPiece)
            {
                this.controlled = true;
                firstLocatoin = this;
                BasicController.Instance.ControlledItem = this;
            }

            // Registers for tick callbacks; ProcessTick is never called without this.
            ProcessList.Instance.AddTickCallback(owner, this);

            return true;
        }
        protected override void _PostRegister()
        {
            base._PostRegister();
        }

        /// <summary>
        /// Acts only when this piece holds the controller. It gives control to the first listed
        /// piece that still has a scene object, in list order, without calling onPosses; if there
        /// is none, the controller is released.
        /// </summary>
        protected void switchControllable()
        {
            if (BasicController.Instance.ControlledItem == this)
            {
                foreach (ControllablePiece cp in _pieces)
                {
                    if (cp.SceneObject != null)
                    {
                        BasicController.Instance.ControlledItem = cp;
                        return;
                    }
                }

                BasicController.Instance.ControlledItem = null;
            }
        }

        protected override void _OnUnregister()
        {
            EventRouter.Instance.remove("ActivePosses", new EventRouter.eventDelegate(onActivePossed));

            // Leaves the static registry, so distance searches no longer see this piece.
            _pieces.Remove(this);

            base._OnUnregister();
        }
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
