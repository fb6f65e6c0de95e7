/*
 * Simulates a balloon tied by a rope of particles to the nearest controllable piece. On
 * registration it picks the closest object that carries a ControllablePiece and places the balloon
 * above it. It then builds a chain of point objects from the balloon's link point to the target's
 * link point, joined by spring objects, and sets up the owner's Farseer spring and a
 * gravity-countering impulse. Each tick it turns the balloon toward the target, pushes it upward
 * and pins the chain ends to the link points, and it frees the far end once the target is gone.
 * Unregistering deletes every point and spring it created.
 */
namespace StarterGame2D.Ape.gameParticles
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Lordato.Globals;
    using global::Ape.Physics;
    using GarageGames.Torque.Core;
    using GarageGames.Torque.FarseerEngine;
    using GarageGames.Torque.Sim;
    using GarageGames.Torque.T2D;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using SaveTheCore;

    [TorqueXmlSchemaType]
    public class Balloon : TorqueComponent, ITickObject
    {
        #region Fields

        #region Private Static Fields

        /// <summary>
        /// Shared by all balloons. Each registration decrements it and wraps it from below 0 back
        /// to 5, so starting from the default 0, successive balloons get layer offsets 5, 4, 3, 2,
        /// 1, 0 and then 5 again.
        /// </summary>
        private static int balloonLayer;

        #endregion

        #region Private Collection Fields

        /// <summary>
        /// Chain particles are kept in order: index 0 sits on the balloon's link point and the last
        /// entry on the target's link point. ProcessTick relies on this order.
        /// </summary>
        private List<T2DSceneObject> points = new List<T2DSceneObject>();

        /// <summary>
        /// Holds one spring per adjacent pair of points, so numPoints - 1 entries.
        /// </summary>
        private List<T2DSceneObject> springs = new List<T2DSceneObject>();

        #endregion

        #region Private Fields

        private T2DSceneObject _attachObject;

        private T2DSceneObject _pointTemplate;

        private FSBodyComponent fsBody;

        private FSLinearSpringComponent _fsSpring;

        private Vector2 LinkPointPosition;

        /// <summary>
        /// _OnRegister replaces this with a value derived from the physics manager's gravity.
        /// </summary>
        private Vector2 impulse = new Vector2(0f, -13f);

        /// <summary>
        /// Counts the chain points including both fixed ends, giving numPoints - 1 equal segments.
        /// </summary>
        private int numPoints = 14;

        private T2DSceneObject _springTemplate;

        /// <summary>
        /// Starting vertical offset above the target. _OnRegister overwrites it with the measured
        /// distance between the two link points.
        /// </summary>
        private float stringLength = 75f;

        #endregion

        #endregion

        #region Public Properties

        /// <summary>
        /// Neither serialized nor cloned, because _OnRegister chooses the target anew for each
        /// registered balloon.
        /// </summary>
        [XmlIgnore]
        [TorqueCloneIgnore]
        public T2DSceneObject AttachObject
        {
            get
            {
                return this._attachObject;
            }
            set
            {
                this._attachObject = value;
            }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject PointTemplate
        {
            get
            {
                return this._pointTemplate;
            }
            set
            {
                this._pointTemplate = value;
            }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject SpringTemplate
        {
            get
            {
                return this._springTemplate;
            }
            set
            {
                this._springTemplate = value;
            }
        }

        public T2DSceneObject SceneObject
        {
            get
            {
                return base.Owner as T2DSceneObject;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Only the two templates are copied over. obj is expected to be a Balloon.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Balloon balloon = obj as Balloon;
            balloon.SpringTemplate = SpringTemplate;
            balloon.PointTemplate = PointTemplate;
        }

        /// <summary>
        /// Rotation is set before the timestep check, so a skipped tick still faces the target. A
        /// tick longer than 0.07 s applies no impulse and leaves the chain unmoved. Otherwise dt is
        /// halved while rising (negative Y velocity) and doubled while falling. At dt = 0.016 the
        /// impulse therefore uses 0.008 or 0.032, which slows the climb and resists the drop.
        /// </summary>
        public virtual void ProcessTick(Move move, float dt)
        {
            //point to the attach object
            SceneObject.Rotation = T2DVectorUtil.AngleFromTarget(SceneObject.Position, AttachObject.Position) + 180f;
            
            //check the distance between the objects
            float dis = Vector2.Distance(SceneObject.Position, AttachObject.Position);

            //if timestep is to high skip the steps before to prevent huge impulse
            if (dt > 0.07f)
                return;
            else if (fsBody.LinearVelocity.Y < 0)
                dt = dt * 0.5f;
            else
                dt = dt / 0.5f;

            //reduce gravity on self
            fsBody.ApplyImpulse(impulse * dt);

            //check for positional errors!
            Vector2 point = SceneObject.Position;
            // Leaving the piece world bounds on either axis marks the balloon for deletion, but
            // the rest of this tick still runs.
            point = Vector2.Clamp(SceneObject.Position, LordatoGlobals.PieceWorldLimitMin, LordatoGlobals.PieceWorldLimitMax);
            if (SceneObject.Position != point)
            {
                if (SceneObject != null)
                    SceneObject.MarkForDelete = true;
            }

            Vector2 LinkPoint1;
            float unused;
            //attachpoint 1 of self
            SceneObject.LinkPoints.GetLinkPoint("LinkPoint1", out LinkPoint1, out unused);
            // The chain's first point follows the balloon's LinkPoint1 in world space each tick
            // and turns with the balloon's rotation.
            points[0].Position = SceneObject.GetWorldLinkPosition(LinkPoint1, SceneObject.Rotation, Vector2.Zero);

            //attachpoint 2
            if (AttachObject.IsRegistered)
            {
                AttachObject.LinkPoints.GetLinkPoint("LinkPoint1", out LinkPoint1, out unused);
                // While the target is registered, the last point is pinned to the target's link
                // point, so the rope stays tied.
                points[points.Count - 1].Position = AttachObject.GetWorldLinkPosition(LinkPoint1, AttachObject.Rotation, Vector2.Zero);
            }
            else
            {
                //adjust last point to maintain uniformity
                var point1 = points[points.Count - 1].Components.FindComponent<AbstractParticle>();
                // Once the target is gone, the last particle is released and the balloon drifts up
                // at 70 units per second, scaled by the adjusted dt, pulling the loose rope with
                // it.
                point1.IsFixed = false;

                //adjust the balloon location to maintain uniformity
                if (SceneObject.IsRegistered)
                {
                    SceneObject.Position += new Vector2(0, -70f) * dt;
                }
            }
        }

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        //Making sure the appropriate objects are attached at point of creation
        #region Protected Methods

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registration fails for owners that are not scene objects.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }

            // The offset is added to the owner's own layer here and later to each spring's layer.
            balloonLayer--;

            if (balloonLayer < 0)
            {
                balloonLayer = 5;
            }

            SceneObject.Layer += balloonLayer;

            //finds the object closest to the balloon
            // store all objects with a scene controllable component attached
            List<T2DSceneObject> objs = new List<T2DSceneObject>();

            // get all possible objects
            var objsTemp = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>();

            // check each object for valid components
            foreach (var obj in objsTemp)
            {
                // Only objects with a ControllablePiece are candidates.
                if (obj.Components.FindComponent<ControllablePiece>() != null)
                    objs.Add(obj);
            }

            // find the closest object if possible
            var minDist = float.PositiveInfinity;

            foreach (var obj in objs)
            {
                float tempDist = Vector2.Distance(SceneObject.Position, obj.Position);

                // The strict comparison keeps the first object found when two distances are equal.
                if (tempDist < minDist)
                {
                    minDist = tempDist;
                    _attachObject = obj;
                }
            }

            // if there is no valid player to attach to mark for delete and close the function
            if (_attachObject == null)
            {
                // With no candidate, the balloon deletes itself but still reports successful
                // registration, so no chain, springs or tick callback are created.
                SceneObject.MarkForDelete = true;

                return true;
            }

            Vector2 LinkPoint1 = Vector2.Zero;
            Vector2 LinkPoint2 = Vector2.Zero;
            float unused;
            // Starts the balloon 75 units above the target so the link points computed next span
            // the rope's starting length.
            SceneObject.Position = AttachObject.Position + new Vector2(0.0f, -stringLength);

            //Gets parent link point in world space
            SceneObject.LinkPoints.GetLinkPoint("LinkPoint1", out LinkPoint1, out unused);
            LinkPoint1 = SceneObject.GetWorldLinkPosition(LinkPoint1, SceneObject.Rotation, Vector2.Zero);
            //gets Child link point in world space
            AttachObject.LinkPoints.GetLinkPoint("LinkPoint1", out LinkPoint2, out unused);
            LinkPoint2 = AttachObject.GetWorldLinkPosition(LinkPoint2, AttachObject.Rotation, Vector2.Zero);
            doFirstPoint(LinkPoint1);           //First point will always be parent link point
            // Per-segment step: the gap split into 13 equal parts for 14 points. For example, a
            // 130-unit gap gives 10-unit steps.
            Vector2 dir = (LinkPoint2 - LinkPoint1) / (numPoints - 1);  //Find the direction between parent and child

            // Measured after placement, so the Farseer spring's rest length matches the actual gap
            // between link points rather than 75.
            stringLength = (LinkPoint2 - LinkPoint1).Length();

            //now do the rest of the points
            for (int i = 1; i < numPoints; i++)
            {
                // Point 0 is fixed at the balloon and points 1 to 12 are free. Point 13 lands at
                // LinkPoint1 + 13 times dir, which is the target's link point, and is fixed.
                if (i != numPoints - 1)
                {
                    doPoint(points[i - 1].Position + dir);
                }
                else
                {
                    //should just always be the childs link point
                    doLastPoint(points[i - 1].Position + dir);
                }
            }

            // Springs are built only after all points exist, because each one joins points[i] to
            // points[i + 1].
            for (int i = 0; i < numPoints - 1; i++)
            {
                //Create the springs to hold the points
                doSpring(points[i], points[i + 1]);
            }

            // The owner must carry both an FSBodyComponent and an FSLinearSpringComponent, and
            // ProcessTick uses fsBody every tick.
            fsBody = SceneObject.Components.FindComponent<FSBodyComponent>();
            _fsSpring = SceneObject.Components.FindComponent<FSLinearSpringComponent>();
           
            //create a spring object to attach the balloon to the object its attached to!
            AttachObject.LinkPoints.GetLinkPoint("LinkPoint1", out LinkPoint2, out unused);
            LinkPoint2 = AttachObject.GetWorldLinkPosition(LinkPoint2, AttachObject.Rotation, Vector2.Zero);
            _fsSpring.AttachPoint2 = Vector2.Zero;
            // Attach point 1 is the balloon's link point as an offset from the balloon's centre,
            // and the other end is the target's origin.
            _fsSpring.AttachPoint1 = LinkPoint1 - SceneObject.Position;
            _fsSpring.RestLength = stringLength;
            _fsSpring.SpringConstant = 3f;
            _fsSpring.Body = _attachObject;

            //reduce the gravity on the balloon!
            var physicsManager = TorqueObjectDatabase.Instance.FindObject("FSManager") as T2DSceneObject;
            var gravManager = physicsManager.Components.FindComponent<FSPhysicsManagerComponent>();
            // The component-wise product keeps only gravity's Y value, scaled by -0.89. With
            // gravity (0, 20) this gives (0, -17.8), which ProcessTick applies as impulse * dt to
            // cancel most of gravity.
            impulse = gravManager.Gravity * new Vector2(0, -0.89f);

            //force the balloon to start as close to the attach body as possible
            ProcessList.Instance.AddTickCallback(owner, this);
            // Moves the balloon above the target's link point using the measured length. The chain
            // was laid out from the earlier position, and its first point is moved to the balloon
            // on the next tick.
            SceneObject.Position = LinkPoint2 + new Vector2(0, -stringLength);
            
            return true;
        }

        protected override void _OnUnregister()
        {
            // Registered points are marked for deletion, and every entry is removed from the list
            // either way, so a later registration starts with an empty chain.
            while (points.Count > 0)
            {
                if (points[0].IsRegistered)
                {
                    points[0].MarkForDelete = true;
                }

                points.RemoveAt(0);
            }

            while (springs.Count > 0)
            {
                if (springs[0].IsRegistered)
                {
                    springs[0].MarkForDelete = true;
                }

                springs.RemoveAt(0);
            }

            // Resets the shared offset to 5 once it has dropped below 3, restarting the cycle from
            // the top.
            if (balloonLayer < 3)
            {
                balloonLayer = 5;
            }

            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        protected void doFirstPoint(Vector2 vec)
        {
            // Each point is a registered clone of the point template. Its CircleParticle is fixed
            // for the two ends and free in between, and points are appended, so call order sets
            // chain order.
            var temp = _pointTemplate.Clone() as T2DSceneObject;
            var tempPArt = temp.Components.FindComponent<CircleParticle>();
            tempPArt.IsFixed = true;
            temp.Position = vec;
            TorqueObjectDatabase.Instance.Register(temp);
            points.Add(temp);
        }

        protected void doLastPoint(Vector2 vec)
        {
            var temp = _pointTemplate.Clone() as T2DSceneObject;
            var tempPArt = temp.Components.FindComponent<CircleParticle>();
            temp.Position = vec;
            tempPArt.IsFixed = true;
            TorqueObjectDatabase.Instance.Register(temp);
            points.Add(temp);
        }

        protected void doPoint(Vector2 vec)
        {
            var temp = _pointTemplate.Clone() as T2DSceneObject;
            var tempPArt = temp.Components.FindComponent<CircleParticle>();
            temp.Position = vec;
            // Free particles are left for the springs to move.
            tempPArt.IsFixed = false;
            TorqueObjectDatabase.Instance.Register(temp);
            points.Add(temp);
        }

        protected void doSpring(T2DSceneObject obj1, T2DSceneObject obj2)
        {
            T2DSceneObject temp = _springTemplate.Clone() as T2DSceneObject;
            var conSpring = temp.Components.FindComponent<SpringConstraint>();
            var pUnfixPart = temp.Components.FindComponent<SpringConstraintParticle>();

            // The spring joins the two given point objects at full stiffness and takes the same
            // layer offset as the balloon.
            conSpring.Particle1 = obj1;
            conSpring.Particle2 = obj2;
            conSpring.Stiffness = 1;
            temp.Layer += balloonLayer;

            // if this is the first point, it will not unfix upon collision (will stay fixed)
            if (obj1 == this.points[0])
            {
                // Only the spring leaving the balloon's end point keeps its particle fixed.
                pUnfixPart.IsFixed = true;
            }


            TorqueObjectDatabase.Instance.Register(temp);
            springs.Add(temp);
        }
        #endregion
    }
}
