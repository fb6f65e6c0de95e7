/*
 * Moves a particle along a beam object from one end to the other and marks it for deletion when it
 * arrives. Registration copies the beam's rotation and picks a random speed from SpeedMinMax. Each
 * tick advances a progress value from 0 to 1 and places the particle on the beam's left edge,
 * right edge or centre line according to BeamPositionEnum. BeamObject must be set before
 * registration, since both _OnRegister and ProcessTick read it.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;




using Microsoft.Xna.Framework;


namespace Lordato.particles
{
    [TorqueXmlSchemaType]
    public class BeamParticleComponent : TorqueComponent, ITickObject
    {

        /// <summary>
        /// Excluded from XML because _OnRegister rolls it from SpeedMinMax. It is the fraction of
        /// the beam's length covered per second.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public float Speed;
        private float progress = 0;


        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }


        private BeamPosition _beamPosition;
        public BeamPosition BeamPositionEnum
        {
            get { return _beamPosition; }
            set { _beamPosition = value; }
        }
        public enum BeamPosition { Left, Right, Center }

        private Vector2 _speedMinMax;
        public Vector2 SpeedMinMax
        {
            get { return _speedMinMax; }
            set { _speedMinMax = value; }
        }

        private T2DSceneObject _beamObject;
        public T2DSceneObject BeamObject
        {
            get { return _beamObject; }
            set { _beamObject = value; }
        }


        #region ITickObject Members

        public virtual void ProcessTick(Move move, float dt)
        {
            // With Speed 0.5, progress passes 1 once the ticks add up to two seconds. The tick
            // that marks the object for deletion still positions it, slightly past the beam's end.
            progress += dt * Speed;
            if (progress > 1)
            {
                SceneObject.MarkForDelete = true;
            }


            SceneObject.Rotation = BeamObject.Rotation + 180;
            // Shifts progress to run from -0.5 to 0.5, so the particle moves along the beam's
            // Size.Y from half a length on one side of its centre to half a length on the other,
            // in the direction of its flipped rotation.
            float prg = progress - .5f;
            
           
           
            SceneObject.Visible=true;
            // Half of the width left beside the particle: a beam 20 wide and a particle 4 wide
            // give 8, which puts the particle flush with the chosen edge.
            float offset = (BeamObject.Size.X - SceneObject.Size.X) / 2;
            
            
            switch (_beamPosition)
            {
                case BeamPosition.Left:
                   
                     SceneObject.Position = BeamObject.Position + (T2DVectorUtil.VectorFromAngle(BeamObject.Rotation + 90) * offset) + (prg * (T2DVectorUtil.VectorFromAngle(SceneObject.Rotation) * BeamObject.Size.Y));
                     break;
                
                case BeamPosition.Right:
                    SceneObject.Position = BeamObject.Position + (T2DVectorUtil.VectorFromAngle(BeamObject.Rotation - 90) * offset) + (prg * (T2DVectorUtil.VectorFromAngle(SceneObject.Rotation) * BeamObject.Size.Y));
                    break;

                case BeamPosition.Center:
                    SceneObject.Position = BeamObject.Position + (prg * (T2DVectorUtil.VectorFromAngle(SceneObject.Rotation) * BeamObject.Size.Y));
                    break;
            
            }

        }

        public virtual void InterpolateTick(float k)
        {

        }

        #endregion

        /// <summary>
        /// Speed and progress are not copied; the copy rolls its own speed on registration and
        /// starts from the beginning of the beam.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            BeamParticleComponent t = obj as BeamParticleComponent;
            t.SpeedMinMax = SpeedMinMax;
            t.BeamPositionEnum = BeamPositionEnum;

            t.BeamObject = BeamObject;
            
        }
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            if (!(owner is T2DSceneObject)) return false;

            ProcessList.Instance.AddTickCallback(owner, this);

            SceneObject.Rotation = BeamObject.Rotation;
            Speed = TorqueUtil.GetFastRandomFloat(_speedMinMax.X, _speedMinMax.Y);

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
    }
}
