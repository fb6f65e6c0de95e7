/*
 * Steers the red wisp object each tick. It homes in on the center of the controlled
 * ControllablePiece and snaps to it within 4 units. It also gets a constant push along an angle
 * taken from its rotation and loses 10% of its velocity per tick. Impulses are divided by
 * GameTimeScale. setVelocity queues a velocity that is applied on the next tick where the time
 * scale is above 0.1. Registration stores the object in static fields of ControllablePiece and
 * WispLighting.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Util;
using SaveTheCore;
using StarterGame2D;

namespace Lordato.particles
{
    [TorqueXmlSchemaType]
    public class RedWisp : TorqueComponent, ITickObject
    {
        protected Vector2 velocity = Vector2.Zero;
        /// <summary>
        /// Set by setVelocity. While it is true, ProcessTick skips the steering and waits to apply
        /// the queued velocity.
        /// </summary>
        protected bool velocityPending;

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public virtual void ProcessTick(Move move, float dt)
        {
            float gameTimeScale = StarterGame2D.Game.Instance.Engine.GameTimeScale;
            if(!velocityPending)
            {
                // At a time scale of 0.1 or less the wisp gets no impulses and no damping.
                if (gameTimeScale > .1f)
                {
                    
                    if ((BasicController.Instance.ControlledItem as ControllablePiece) != null)
                    {
                        ControllablePiece piece = (BasicController.Instance.ControlledItem as ControllablePiece);
                        Vector2 center = piece.getCenter();
                        // Inside the 4-unit radius the wisp is snapped and stopped, and the tick
                        // returns early, skipping the damping and drift below.
                        if (Vector2.Distance(SceneObject.Position, center) < (4f))
                        {
                            SceneObject.Position = center;
                            SceneObject.Physics.Velocity = Vector2.Zero;
                            return;
                        }

                        if ((BasicController.Instance.ControlledItem as ControllablePiece) != null)
                        {
                            Vector2 direction = center - SceneObject.Position;
                            direction.Normalize();
                            // For example, with dt 1/60 and time scale 1, the pull is an impulse
                            // of 60 along the direction to the piece.
                            SceneObject.Physics.ApplyImpulse(3600f * direction * dt / gameTimeScale);

                            float length = Vector2.Distance(SceneObject.Position, Vector2.Zero);
                            // The reset radius is the length of (350,175), about 391.3. A wisp
                            // farther than that from the origin is moved back to (0,0).
                            float resetLength = Vector2.Distance(new Vector2(350, 175), Vector2.Zero);
                            if (length > resetLength)
                            {
                                SceneObject.Position = Vector2.Zero;
                            }
                        }

                        
                    }

                    // Damping and drift apply even when no ControllablePiece is being controlled.
                    SceneObject.Physics.Velocity *= .9f;
                    // The drift angle is a tenth of the wisp's rotation. With dt 1/60 and time
                    // scale 1 it adds an impulse of 8.
                    SceneObject.Physics.ApplyImpulse( (480f * T2DVectorUtil.VectorFromAngle(SceneObject.Rotation * .1f) * dt / gameTimeScale));
                }

            }
            else
            {
                if (gameTimeScale > .1f)
                {
                    velocityPending = false;
                    // For example, a queued (1,0) at time scale 0.5 sets the velocity to (800,0).
                    SceneObject.Physics.Velocity = velocity * (400f) / gameTimeScale;
                }
            }
        }

        public virtual void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        public void setVelocity(Vector2 vec)
        {
            velocity = vec;
            velocityPending = true;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {

            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            
            ProcessList.Instance.AddTickCallback(owner, this);
            // Each registration overwrites these static fields, so the most recently registered
            // red wisp is the one the others see.
            ControllablePiece.RedWisp = SceneObject;
            ControllablePiece.RedWispComponent = this;
            Lighting.WispLighting.RedWisp = SceneObject;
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
