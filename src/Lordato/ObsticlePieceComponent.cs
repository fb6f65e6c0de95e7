/*
 * Gives an obstacle piece a fixed sprite frame and a way to blow up. On registration it first lets
 * the base shape class set up its link point. It then resolves its explosion templates, either
 * from directly assigned objects or by looking up the object named after the matching
 * AnimationTemplates value, and for the two multiplier types it registers for ticks with a target
 * frame. Each tick pins the animated sprite to that frame and destroys the piece through Kill once
 * its position leaves the world limits in LordatoGlobals. Kill marks the owner for deletion and
 * spawns a cloned big explosion, with sound, network replication and ghost-background tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Util;
using System.Xml.Serialization;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Materials;
using GarageGames.Torque.GameUtil;
using Lordato.Globals;

namespace Lordato
{
    [TorqueXmlSchemaType()]
    public class ObsticlePieceComponent : particles.SimulationDataShape, ITickObject
    {
        /// <summary>
        /// Selects the sprite frame the piece is held on; only Multiply2X and Multiply3X register
        /// for ticks, so a None piece is never frame-locked or bounds-checked by this component.
        /// </summary>
        public enum ObsticleType
        {
            Multiply2X,
            Multiply3X,
            None
        }
        
        T2DSceneObject _bigExplosionTemplate = null;
        T2DSceneObject _winExplosionTemplate = null;

        //Pointer to our scene object owner
        T2DSceneObject _sceneObject = null;
        ObsticleType _obsticleEnumType;
        bool _frameSet;
        T2DAnimatedSprite _anim;
        /// <summary>
        /// Frame index ProcessTick forces the sprite onto: 3 for Multiply2X, 4 for Multiply3X, and
        /// left at 0 otherwise.
        /// </summary>
        uint targetFrame;
        /// <summary>
        /// Fallback names for _OnRegister: when the matching template property was not set, the
        /// value's ToString() is looked up in the object database.
        /// </summary>
        LordatoGlobals.AnimationTemplates _bigExplosionEnum, _winExplosionEnum;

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
        public ObsticleType ObsticleEnumType
        {
            get { return _obsticleEnumType; }
            set { _obsticleEnumType = value; }
        }

        /// <summary>
        /// Deletion is only requested here and the owner is removed later, so Position is still
        /// readable for placing the explosion. Without a big explosion template the piece simply
        /// disappears, with no effect, sound or replication.
        /// </summary>
        public void Kill()
        {
            SceneObject.MarkForDelete = true;


            if (_bigExplosionTemplate != null)
            {
                //Create the explosion from the template
                //I must be cloned else it will delete the template too
                T2DSceneObject explosionStationaryTemplate = this._bigExplosionTemplate.Clone() as T2DSceneObject;

                //Set the location of the new object
                explosionStationaryTemplate.Position = this.SceneObject.Position;

                //Dont forget to register the new object with the system
                TorqueObjectDatabase.Instance.Register(explosionStationaryTemplate);

                SoundManager.Instance.PlaySound("effects", "DestructLose");

                //Im performing a networking specific function here, where if there is a multiplayer session this will replicate the effect on the other player
                if (TalbeRix.NetworkingGlobals.networkSession != null)
                {
                    // Sends the template's name, the spawn position and a zero vector rather than
                    // the explosion object itself.
                    TalbeRix.Managers.FireballManager.FireballNetworking.Instance.createFireballs(this._bigExplosionTemplate.Name, explosionStationaryTemplate.Position, Vector2.Zero);
                }

                if (Lordato.GhostBackground.GhostBackground.Instance != null && SceneObject != null)
                    Lordato.GhostBackground.GhostBackground.Instance.addToList(this.SceneObject);
            }
        }

        #region ITickObject Members

        /// <summary>
        /// called before each move is processed.
        /// </summary>
        /// <param name="move"></param>
        /// <param name="dt"></param>
        public virtual void ProcessTick(Move move, float dt)
        {
            // Holds the sprite on targetFrame: a tick that finds another frame jumps back to it,
            // and a tick that finds it already there pauses playback, so the animation settles
            // within two ticks.
            if (_anim.CurrentFrame != targetFrame)
                _anim.SetAnimationFrame(targetFrame);
            else if (_anim.IsAnimationPlaying)
                _anim.PauseAnimation();

            Vector2 v2 = SceneObject.Position;
            // Clamping and comparing detects leaving the box: a coordinate below
            // PieceWorldLimitMin or above PieceWorldLimitMax changes the clamped copy. For
            // example, x = max + 0.1 clamps to max, the vectors differ and the piece is killed.
            v2 = Vector2.Clamp(SceneObject.Position, LordatoGlobals.PieceWorldLimitMin, LordatoGlobals.PieceWorldLimitMax);
            if (SceneObject.Position != v2)
                this.Kill();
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
        /// Copies configuration to a clone. The template properties are plain reference
        /// assignments, so clones share the same template objects; templates already resolved by
        /// _OnRegister travel too, so a clone made after registration skips the lookups.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            ObsticlePieceComponent converted_obj = obj as ObsticlePieceComponent;

            converted_obj.BigExplosionTemplate = this.BigExplosionTemplate;
            converted_obj.WinExplosionTemplate = this.WinExplosionTemplate;
            converted_obj.ObsticleEnumType = this.ObsticleEnumType;
            converted_obj.BigExplosionEnum = this.BigExplosionEnum;
            converted_obj.WinExplosionEnum = this.WinExplosionEnum;

        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // base._OnRegister is SimulationDataShape's, which adds the shape's link point before
            // templates and frames are set here.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            //Set the scene object and pieceobject to be this
            _sceneObject = owner as T2DSceneObject;
            // Null when the owner is not an animated sprite; ProcessTick reads it.
            _anim = SceneObject as T2DAnimatedSprite;

            #region set explosions
            if (_bigExplosionTemplate == null)
            {
                _bigExplosionTemplate = TorqueObjectDatabase.Instance.FindObject(_bigExplosionEnum.ToString()) as T2DSceneObject;
            }

            if (_winExplosionTemplate == null)
            {
                _winExplosionTemplate = TorqueObjectDatabase.Instance.FindObject(_winExplosionEnum.ToString()) as T2DSceneObject;
            }
            #endregion

            #region set frames
            if (ObsticleEnumType == ObsticleType.Multiply2X)
            {
                _frameSet = false;
                ProcessList.Instance.AddTickCallback(owner, this);
                targetFrame = 3;
            }
            else if (ObsticleEnumType == ObsticleType.Multiply3X)
            {
                _frameSet = false;
                ProcessList.Instance.AddTickCallback(owner, this);
                targetFrame = 4;
            }
            #endregion

            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion

    }
}
