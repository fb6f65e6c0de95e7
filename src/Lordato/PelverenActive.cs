/*
 * Runs a timed slow-motion power that locks a beam onto the nearest game piece and pushes it
 * around. On registration it gathers the physics bodies of controllable, obstacle and core pieces
 * and refuses to start while another slowdown is still running. Otherwise it sets the engine time
 * scale to 0.35, picks a voice line and a duration, and asks the process list for ticks. Each tick
 * counts the duration down in real time, drifts the owner in a circle when the stick is idle,
 * works on the closest body within reach and lays out the beam and its end caps between them. When
 * time runs out or no target is found, the owner is deleted and normal time restored;
 * unregistering also cleans up the caps and the wisp light.
 */
using System;
using System.Collections.Generic;

using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.Util;
using GarageGames.Torque.FarseerEngine;

using Lordato.Dialog;
using Lordato.Campaign;
using Lordato.Globals;
using Lordato.particles;
using Lordato.Lighting;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework;
using SaveTheCore;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class PelverenActive : ActiveAbility
    {
        #region Constructor/Render

        /// <summary>
        /// Remaining seconds of the slowdown, counted in unscaled time; _OnRegister may raise it to
        /// 6, 7, 9 or 12.
        /// </summary>
        private float _slowDownTime = 5.0f;
        /// <summary>
        /// Shared by all instances. It mirrors the remaining time of the running slowdown so that a
        /// new registration can see one is still going.
        /// </summary>
        static float staticSlowElapsed = 0;

        /// <summary>
        /// Set only when this instance started the slowdown, so only that instance restores the
        /// time scale on unregister.
        /// </summary>
        private bool inSlowdown = false;

        /// <summary>
        /// Filled once in _OnRegister; entries whose objects have since been unregistered are
        /// skipped when looking for the closest.
        /// </summary>
        private List<FSBodyComponent> fsbcList = new List<FSBodyComponent>();

        private float _attitudeAdjustment = 2;
        private float _attitudeElapsed;

        /// <summary>
        /// Drift heading in degrees, advanced every tick.
        /// </summary>
        private float rotation = 0;

        /// <summary>
        /// Templates cloned by CreateParticle. _frontCap and _backCap are this instance's own
        /// clones of _endCapBase, made in _OnRegister.
        /// </summary>
        T2DSceneObject _rightWave, _leftWave, _centerWave, _centerParticle;
        T2DSceneObject _beamObject, _endCapBase;
        T2DSceneObject _frontCap, _backCap;
        /// <summary>
        /// Each vector is a (min, max) range in seconds for the random delay before the next spawn.
        /// </summary>
        Vector2 _particleFrequency, _waveFrequency;

        public PelverenActive()
            : base()
        {
        }

        public T2DSceneObject BeamObject
        {
            get { return _beamObject; }
            set { _beamObject = value; }
        }

        public T2DSceneObject LeftWave
        {
            get { return _leftWave; }
            set { _leftWave = value; }
        }

        public T2DSceneObject RightWave
        {
            get { return _rightWave; }
            set { _rightWave = value; }
        }

        public T2DSceneObject CenterWave
        {
            get { return _centerWave; }
            set { _centerWave = value; }
        }

        public T2DSceneObject MiddleParticle
        {
            get { return _centerParticle; }
            set { _centerParticle = value; }
        }

        public Vector2 WaveFrequency
        {
            get { return _waveFrequency; }
            set { _waveFrequency = value; }
        }

        public Vector2 ParticleFrequency
        {
            get { return _particleFrequency; }
            set { _particleFrequency = value; }
        }

        public T2DSceneObject EndCapBase
        {
            get { return _endCapBase; }
            set { _endCapBase = value; }
        }

        #endregion

        #region Tick Processing

        /// <summary>
        /// The target picked in the last ProcessTick; InterpolateTick reuses it to keep the beam on
        /// it.
        /// </summary>
        FSBodyComponent closest;

        /// <summary>
        /// Seconds of game time left before each kind of effect is spawned again.
        /// </summary>
        float _nextRightWave, _nextLeftWave, _nextMiddleWave, _nextMiddleParticle;

        public override void ProcessTick(Move move, float dt)
        {

            // Don't do anything if we're paused.
            if (StarterGame2D.Game.Instance.Engine.GameTimeScale == 0.0f)
            {
                return;
            }

            // Dividing by the time scale turns scaled dt back into real time, which is why a zero
            // scale has to return first. At scale 0.35, a dt of 0.035 gives 0.1 s, so the slowdown
            // lasts its full seconds of wall time however slowly the game runs.
            float overTime = dt * (1.0f / StarterGame2D.Game.Instance.Engine.GameTimeScale);

            _slowDownTime -= overTime;
            // Published to the static so other instances see how long this slowdown has left.
            staticSlowElapsed = _slowDownTime;

            
            //find closest
            closest = new FSBodyComponent();
            // The fresh component with no scene object stands for no target; any registered body
            // nearer than this large start distance replaces it.
            float closestlen = 1000000;

            _attitudeElapsed += overTime;
            if (_attitudeElapsed > _attitudeAdjustment)
            {
                _attitudeElapsed = 0;

            }

            //dampen car movement
            this.SceneObject.Physics.Velocity *= 0.97f;

            int direction = -1;
            // direction is -1 on the left half (X <= 0) and +1 on the right, so the drift turns
            // the opposite way on each side.
            if (this.SceneObject.Position.X > 0)
                direction *= -1;

            // At 90 degrees per real second, the heading makes a full turn every 4 seconds.
            rotation += overTime * 90 * direction;

            // While the stick is idle (both axes under 0.5), the owner is pushed along the heading
            // and wanders in a circle. The 0.97 damping above keeps this from building up: ten
            // ticks leave about 74 percent of the speed.
            if (Math.Abs(move.Sticks[0].X) < .5f &&
                Math.Abs(move.Sticks[0].Y) < .5f)
            {
                this.SceneObject.Physics.ApplyImpulse(T2DVectorUtil.VectorFromAngle(rotation) * 2);
            }

            foreach (FSBodyComponent pc in fsbcList)
            {
                // Picks the nearest registered body, measured from the body's position to the
                // owner's.
                if (pc.SceneObject != null && pc.SceneObject.IsRegistered && Vector2.Distance(pc.Position, this.SceneObject.Position) < closestlen)
                {
                    closest = pc;
                    closestlen = Vector2.Distance(pc.Position, this.SceneObject.Position);
                }

            }

            //get what body we're slowing
            if (closest.SceneObject != null)
            {
                // The target's shape supplies the centre that the beam and the forces aim at.
                SimulationDataShape sds = closest.SceneObject.Components.FindComponentAs<SimulationDataShape>();
                //nothing within reach
                if (closestlen > 60)
                {
                    // Beyond 60 units nothing is grabbed. With the stick idle, the owner is pulled
                    // toward the target by an impulse that grows with the unnormalised distance,
                    // and the beam is hidden.
                    if (Math.Abs(move.Sticks[0].X) < .5f &&
                        Math.Abs(move.Sticks[0].Y) < .5f)
                    {
                        float radForce = 15f;
                        Vector2 radiationDirection = sds.getCenter() - this.SceneObject.Position;
                        this.SceneObject.Physics.ApplyImpulse(radiationDirection * radForce * overTime);
                        
                    }

                    this.BeamObject.Visible = false;
                    this._frontCap.Visible = false;
                    this._backCap.Visible = false;
                }
                else
                {
                    //slow that object down, particle animation
                    _nextLeftWave -= dt;
                    // These timers use scaled dt, so effects spawn at game speed, unlike the
                    // slowdown countdown.
                    _nextRightWave -= dt;
                    _nextMiddleParticle -= dt;
                    _nextMiddleWave -= dt;

                    // Each timer below zero spawns its effect, and CreateParticle sets a fresh
                    // random delay.
                    if (_nextRightWave < 0)
                        CreateParticle('r');

                    if (_nextLeftWave < 0)
                        CreateParticle('l');

                    if (_nextMiddleWave < 0)
                        CreateParticle('w');

                    if (_nextMiddleParticle < 0)
                        CreateParticle('p');

                    // A target moving faster than 15 gets an impulse along the owner-to-target
                    // line scaled by three times its own speed, and the owner gets an opposite
                    // impulse scaled by that speed.
                    if (closest.LinearVelocity.Length() > 15)
                    {
                        float ownForce = closest.LinearVelocity.Length();
                        Vector2 lv = (sds.getCenter() - this.SceneObject.Position);
                        lv.Normalize();
                        
                        closest.ApplyImpulse(lv * 3f * ownForce * overTime);
                        // Clamp works per axis: a velocity of (60, -10) becomes (45, -10).
                        closest.LinearVelocity = Vector2.Clamp(closest.LinearVelocity,new Vector2(-45,-45),new Vector2(45,45));

                        //bounce back
                        this.SceneObject.Physics.ApplyImpulse((Vector2.Negate(lv * ownForce) * overTime));
                    }
                    else
                    {
                        float radForce = 15f;
                        // A slower target gets a fixed-strength push of 3 × 15 = 45 per real
                        // second along the unit direction, with 15 going back to the owner the
                        // other way.
                        Vector2 radiationDirection = sds.getCenter() - this.SceneObject.Position;

                        //until 0, move towards (no direction while the cursor sits on the centre)
                        if (radiationDirection != Vector2.Zero)
                            radiationDirection.Normalize();

                        closest.ApplyImpulse(radiationDirection * 3f * radForce * overTime);
                        closest.LinearVelocity = Vector2.Clamp(closest.LinearVelocity, new Vector2(-45, -45), new Vector2(45, 45));

                        //bounce back
                        this.SceneObject.Physics.ApplyImpulse(Vector2.Negate(radiationDirection * radForce) * overTime);
                    }

                    this.BeamObject.Visible = true;
                    this._frontCap.Visible = true;
                    this._backCap.Visible = true;
                    // The beam is turned along the line between owner and target centre, placed at
                    // its midpoint and stretched so its height equals their distance.
                    BeamObject.Rotation = T2DVectorUtil.AngleFromVector(this.SceneObject.Position - sds.getCenter());
                    BeamObject.WarpToPosition((this.SceneObject.Position + sds.getCenter()) / 2, BeamObject.Rotation);
                    BeamObject.Size = new Vector2(BeamObject.Size.X, Vector2.Distance(this.SceneObject.Position, sds.getCenter()));

                    
                    
                    //End Cap Control
                    _frontCap.WarpToPosition(BeamObject.Position + T2DVectorUtil.VectorFromAngle(BeamObject.Rotation) * (BeamObject.Size.Y/2), BeamObject.Rotation);
                    // The back cap sits half a beam length from the midpoint, opposite the front
                    // cap and turned 180 degrees, so the two cover both ends.
                    _backCap.WarpToPosition(BeamObject.Position + T2DVectorUtil.VectorFromAngle(BeamObject.Rotation + 180) * (BeamObject.Size.Y / 2), BeamObject.Rotation + 180);
                    
                }
            }
            else
                _slowDownTime = -1;

            //time's up, go 'bout your business
            if (_slowDownTime < 0)
            {
                // With no target, the countdown was forced below zero above, so the power ends at
                // once. Ending deletes the owner, restores normal time and drops the tick callback
                // before releasing control.
                this.SceneObject.MarkForDelete = true;
                StarterGame2D.Game.Instance.Engine.GameTimeScale = 1;
                ProcessList.Instance.RemoveObject(this.SceneObject);
                onUnPosses();
            }

            
            base.ProcessTick(move, dt);
        }

        public override void InterpolateTick(float k)
        {
            // Nothing is laid out until a tick has found a target.
            if (closest == null || closest.SceneObject == null)
                return;

            // Repeats the beam and cap layout from ProcessTick on each interpolated frame, so the
            // beam stays on its target between ticks.
            SimulationDataShape sds = closest.Components.FindComponentAs<SimulationDataShape>();
            BeamObject.Rotation = T2DVectorUtil.AngleFromVector(this.SceneObject.Position - sds.getCenter());
            BeamObject.WarpToPosition((this.SceneObject.Position + sds.getCenter()) / 2, BeamObject.Rotation);
            BeamObject.Size = new Vector2(BeamObject.Size.X, Vector2.Distance(this.SceneObject.Position, sds.getCenter()));

            //End Cap Control
            _frontCap.WarpToPosition(BeamObject.Position + T2DVectorUtil.VectorFromAngle(BeamObject.Rotation) * (BeamObject.Size.Y / 2), BeamObject.Rotation);
            _backCap.WarpToPosition(BeamObject.Position + T2DVectorUtil.VectorFromAngle(BeamObject.Rotation + 180) * (BeamObject.Size.Y / 2), BeamObject.Rotation + 180);
        }

        /// <summary>
        /// Only templates and ranges are copied; each instance clones its own caps when it
        /// registers.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            PelverenActive cloneObject = obj as PelverenActive;
            cloneObject.LeftWave = LeftWave;
            cloneObject.RightWave = RightWave;
            cloneObject.MiddleParticle = MiddleParticle;
            cloneObject.CenterWave = CenterWave;
            cloneObject.WaveFrequency = WaveFrequency;
            cloneObject.ParticleFrequency = ParticleFrequency;
            cloneObject.BeamObject = BeamObject;
            cloneObject.EndCapBase = EndCapBase;
        }
        #endregion

        /// <summary>
        /// Clones the chosen effect template at the owner's position and re-arms that effect's
        /// timer. 'l', 'r' and 'w' draw their delay from WaveFrequency and 'p' from
        /// ParticleFrequency; any other character does nothing.
        /// </summary>
        protected void CreateParticle(char particle)
        {
            switch (particle)
            {
                case 'l':
                    T2DSceneObject leftWave = _leftWave.Clone() as T2DSceneObject;
                    leftWave.Position = this.SceneObject.Position;
                    TorqueObjectDatabase.Instance.Register(leftWave);

                    // For example, a WaveFrequency of (0.2, 0.6) schedules the next left wave
                    // between 0.2 and 0.6 seconds later.
                    _nextLeftWave = TorqueUtil.GetFastRandomFloat(_waveFrequency.X, _waveFrequency.Y);
                    break;
                case 'r':
                    T2DSceneObject rightWave = _rightWave.Clone() as T2DSceneObject;
                    rightWave.Position = this.SceneObject.Position;
                    TorqueObjectDatabase.Instance.Register(rightWave);

                    _nextRightWave = TorqueUtil.GetFastRandomFloat(_waveFrequency.X, _waveFrequency.Y);
                    break;
                case 'w':
                    T2DSceneObject centerWave = _centerWave.Clone() as T2DSceneObject;
                    centerWave.Position = this.SceneObject.Position;
                    TorqueObjectDatabase.Instance.Register(centerWave);

                    _nextMiddleWave = TorqueUtil.GetFastRandomFloat(_waveFrequency.X, _waveFrequency.Y);
                    break;
                case 'p':
                    T2DSceneObject middleParticle = _centerParticle.Clone() as T2DSceneObject;
                    middleParticle.Position = this.SceneObject.Position;
                    TorqueObjectDatabase.Instance.Register(middleParticle);

                    _nextMiddleParticle  = TorqueUtil.GetFastRandomFloat(_particleFrequency.X, _particleFrequency.Y);
                    break;
            }
        }



        protected override bool _OnRegister(TorqueObject owner)
        {

            // Outside an active game, control is released and base registration is skipped.
            if (!LordatoGlobals.PlayingGame)
            {
                onUnPosses();

                return true;
            }

            // The caps are created before the proximity check, so a refused slowdown still owns
            // them and _OnUnregister deletes them.
            _frontCap = this._endCapBase.Clone() as T2DSceneObject;
            _backCap = this._endCapBase.Clone() as T2DSceneObject;
            TorqueObjectDatabase.Instance.Register(_frontCap);
            TorqueObjectDatabase.Instance.Register(_backCap);


            BeamObject.Visible = true;

            //just give the ability, they have to see the effect
            List<T2DSceneObject> objectList = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>();
            bool isCloseProximity = true;

            // Only non-template objects with a physics body and a controllable, obstacle or core
            // component become candidate targets.
            foreach (T2DSceneObject so in objectList)
            {
                if (!so.IsTemplate)
                {
                    FSBodyComponent fsbc = so.Components.FindComponent<FSBodyComponent>();
                    if (fsbc != null)
                    {
                        if (fsbc.LinearVelocity.Length() > 5)
                        {
                            isCloseProximity = true;
                        }
                        ControllablePiece cp = so.Components.FindComponent<ControllablePiece>();
                        ObsticlePieceComponent obsticlePiece = so.Components.FindComponent<ObsticlePieceComponent>();
                        CorePieceComponent coreComponent = so.Components.FindComponent<CorePieceComponent>();

                        if (cp != null || obsticlePiece != null || coreComponent != null)
                            fsbcList.Add(fsbc);
                    }
                }
            }
            
            //still slowed down, don't spawn another slowdown
            if (staticSlowElapsed > 0)
                isCloseProximity = false;

            // If a slowdown is still running elsewhere, this one deletes itself with a negative
            // sound and spends no power.
            if (!isCloseProximity)
            {
                this.SceneObject.MarkForDelete = true;

                SoundManager.Instance.PlaySound("effects", "negativeBloop");
            }
            else
            {
                RequirementComponent.Instance.NumPowersYouCanUse -= 1;
                LordatoGlobals.Stats.TimeSlowDowns++;

                // Values 0 to 4 each pick a wisp line and a duration: 0 keeps the default 5
                // seconds, while 1 to 4 set 6, 7, 9 and 12.
                int rand = TorqueUtil.GetFastRandomInt(0, 5);

                if (rand == 0)
                {
                    DialogSnippetPlayer.Instance.playingWispCue(SoundManager.Instance.PlaySound("wisp", "wisp5_1"));
                }
                else if (rand == 1)
                {
                    _slowDownTime = 6;
                    DialogSnippetPlayer.Instance.playingWispCue(SoundManager.Instance.PlaySound("wisp", "wisp6_1"));
                }
                else if (rand == 2)
                {
                    DialogSnippetPlayer.Instance.playingWispCue(SoundManager.Instance.PlaySound("wisp", "wisp7_1"));
                    _slowDownTime = 7;
                }
                else if (rand == 3)
                {
                    DialogSnippetPlayer.Instance.playingWispCue(SoundManager.Instance.PlaySound("wisp", "wisp9_1"));
                    _slowDownTime = 9;
                }
                else if (rand == 4)
                {
                    DialogSnippetPlayer.Instance.playingWispCue(SoundManager.Instance.PlaySound("wisp", "wisp12_1"));
                    _slowDownTime = 12;
                }

                // Initial delays are short, so the first effects appear almost at once.
                _nextLeftWave = TorqueUtil.GetFastRandomFloat(0.0f, 0.5f);
                _nextRightWave = TorqueUtil.GetFastRandomFloat(0.0f, 0.5f);
                _nextMiddleWave = TorqueUtil.GetFastRandomFloat(0.0f, 0.5f);
                _nextMiddleParticle = TorqueUtil.GetFastRandomFloat(0.0f, 0.1f);

                EventRouter.Instance.update(SpecialRequirmentComponent.Requirement.PelverenAbility.ToString());

                // Ticks come from this callback; the countdown in ProcessTick runs only after it
                // is added.
                ProcessList.Instance.AddTickCallback(owner, this);

                // Game time runs at 0.35 of normal until the power ends or unregisters.
                StarterGame2D.Game.Instance.Engine.GameTimeScale = .35f;
                inSlowdown = true;
                staticSlowElapsed = _slowDownTime;

                // Makes this object the blue wisp light source; _OnUnregister clears it only if it
                // still points here.
                WispLighting.BlueWisp = this.SceneObject;

                base._OnRegister(owner);
            }
            return true;
        }

        protected override void _OnUnregister()
        {
            // Only the instance that slowed time resets the scale and the shared remaining time.
            if (inSlowdown)
            {
                StarterGame2D.Game.Instance.Engine.GameTimeScale = 1;
                staticSlowElapsed = 0;
            }


            BeamObject.Visible = false;
            // The caps are null when registration stopped early outside a game.
            if (_frontCap != null)
            {
                _frontCap.MarkForDelete = true;
                _backCap.MarkForDelete = true;
            }

            if (WispLighting.BlueWisp == this.SceneObject)
                WispLighting.BlueWisp = null;

            base._OnUnregister();
        }

        /// <summary>
        /// Empty, because the power acts from registration onward and the A button has no role.
        /// </summary>
        public override void selectA()
        {
        }
    }
}
