/*
 * Builds soft bodies out of point and spring prefabs when a component is registered on a 2D scene
 * object. PentagonParticle clones a point at each of the owner's five link points and ties every
 * pair together with a spring, all sharing one diagram object. Balloon2 finds the nearest object
 * that has a ControllablePiece. It hangs a vertical chain of points from the balloon's owner down
 * to that object, links each point to the next with a spring, and ties the last point to the
 * object with a Farseer linear spring. Each tick it keeps the owner on the chain's top point and
 * pushes that point upward with an impulse scaled from the physics manager's gravity.
 * Unregistering either one marks every point and spring it made for deletion.
 */
namespace StarterGame2D.Ape.gameParticles
{
   using System;
   using System.Collections.Generic;
   using System.Xml.Serialization;

   using Microsoft.Xna.Framework;
   using Microsoft.Xna.Framework.Graphics;
   using global::Ape.Physics;

   using GarageGames.Torque.Core;
   using GarageGames.Torque.MathUtil;
   using GarageGames.Torque.Sim;
   using GarageGames.Torque.T2D;
   using GarageGames.Torque.FarseerEngine;
   using SaveTheCore;

   /// <summary>
   /// Five-point soft body whose points start at the owner's link points named LinkPoint1 to
   /// LinkPoint5.
   /// </summary>
   [TorqueXmlSchemaType]
		 public class PentagonParticle : TorqueComponent, ITickObject
		 {

                   List<T2DSceneObject> springs = new List<T2DSceneObject>();
                   List<T2DSceneObject> points = new List<T2DSceneObject>();

                   /// <summary>
                   /// Every point and spring this component creates gets this one object as its
                   /// OwningDiagram.
                   /// </summary>
                   T2DSceneObject diagram = new T2DSceneObject();

                   T2DSceneObject _pointTemplate;
                   T2DSceneObject _springTemplate;

                   public T2DSceneObject SceneObject
                   {
                           get
                           {
                                   return Owner as T2DSceneObject;
                           }
                   }

                   [TorqueXmlSchemaType]
                           public T2DSceneObject PointTemplate
                           {
                                   get { return _pointTemplate; }
                                   set { _pointTemplate = value; }
                           }
                   [TorqueXmlSchemaType]
                           public T2DSceneObject SpringTemplate
                           {
                                   get { return _springTemplate; }
                                   set { _springTemplate = value; }
                           }

                   #region ITickObject Members

                   public virtual void ProcessTick(Move move, float dt)
                   {
                           T2DSceneObject anchor;

                           anchor = points[0];

                   }

                   public virtual void InterpolateTick(float k)
                   {
                   }

                   #endregion

                   #region TorqueComponent

                   public override void CopyTo(TorqueComponent obj)
                   {
                           base.CopyTo(obj);
                           PentagonParticle pentagon = obj as PentagonParticle;
                           pentagon.SpringTemplate = SpringTemplate;
                           pentagon.PointTemplate = PointTemplate;
                   }

                   /// <summary>
                   /// Registration fails unless the owner is a T2DSceneObject, because SceneObject
                   /// would otherwise be null. All five points are created before any spring, since
                   /// the spring loop indexes points[0] to points[4].
                   /// </summary>
                   protected override bool _OnRegister(TorqueObject owner)
                   {
			 if (!base._OnRegister(owner)) return false;

			 if (owner is T2DSceneObject == false)
			 {
				 return false;
			 }
			 int i;
			 for(i=0; i < 5; i++){
				 Vector2 pointBase = Vector2.Zero;
				 float angle;
				 // Each link point comes back as a local offset plus an angle; only the offset is
				 // used, and it is turned into a world position with the owner's current rotation.
				 SceneObject.LinkPoints.GetLinkPoint("LinkPoint"+(i+1), out pointBase, out angle);
				 Vector2 pos = SceneObject.GetWorldLinkPosition(pointBase, SceneObject.Rotation,Vector2.Zero);
				 doPoint(pos);
			 }

			 // Pairs every point with each higher-indexed point exactly once: j=0 gets k=4,3,2,1,
			 // j=1 gets 4,3,2, j=2 gets 4,3, j=3 gets 4 and j=4 gets none, giving ten springs that
			 // brace the whole pentagon.
			 int count = 0;
			 for(int j=0; j < 5; j++){
				 for(int k=4; k > count; k--){
					 if (k == j) continue;
					 doSpring(points[j], points[k]);
				 }
				 count++;
			 }

			 // Ticking starts only after the points exist, so ProcessTick can read points[0].
			 ProcessList.Instance.AddTickCallback(owner, this);
			 return true;
                   }

                   // create a spring
                   protected void doSpring(T2DSceneObject obj1, T2DSceneObject obj2)
                   {
                           // The spring template must carry both a SpringConstraint and a
                           // SpringConstraintParticle; the clone gets its two ends and the shared
                           // diagram before it is registered.
                           T2DSceneObject spring = _springTemplate.Clone() as T2DSceneObject;
                           SpringConstraint sc = spring.Components.FindComponent<SpringConstraint>();
                           SpringConstraintParticle scp = spring.Components.FindComponent<SpringConstraintParticle>();
                           sc.Particle1 = obj1;
                           sc.Particle2 = obj2;
                           scp.OwningDiagram = diagram;
                           TorqueObjectDatabase.Instance.Register(spring);
                           springs.Add(spring);
                   }
                   // create a point
                   protected void doPoint(Vector2 vec)
                   {
                           T2DSceneObject point;
                           point = _pointTemplate.Clone() as T2DSceneObject;
                           point = point.Clone() as T2DSceneObject;

                           CircleParticle pointParticle = point.Components.FindComponent<CircleParticle>();
                           pointParticle.OwningDiagram = diagram;

                           point.Position = vec;

                           TorqueObjectDatabase.Instance.Register(point);
                           // Points are stored in creation order, which is the link point order
                           // the spring loop indexes by.
                           points.Add(point);

                   }

                   protected override void _OnUnregister()
                   {
                           // The points and springs go with the pentagon.
                           foreach (T2DSceneObject point in points)
                                   point.MarkForDelete = true;
                           foreach (T2DSceneObject spring in springs)
                                   spring.MarkForDelete = true;
                           points.Clear();
                           springs.Clear();
                           base._OnUnregister();
                   }

                   protected override void _RegisterInterfaces(TorqueObject owner)
                   {
                           base._RegisterInterfaces(owner);
                   }

                   #endregion

           }

   /// <summary>
   /// Balloon whose string is a chain of numPoints+1 points, hanging from the owner down to the
   /// nearest controllable piece.
   /// </summary>
   [TorqueXmlSchemaType]
		 public class Balloon2 : TorqueComponent, ITickObject, IPauseable
		 {

                   List<T2DSceneObject> springs = new List<T2DSceneObject>();
                   List<T2DSceneObject> points = new List<T2DSceneObject>();

                   // prefab template
                   T2DSceneObject _pointTemplate;
                   // prefab template
                   T2DSceneObject _springTemplate;

                   /// <summary>
                   /// The controllable piece the string is tied to; it is chosen at registration
                   /// and is not cloned, so each copy finds its own.
                   /// </summary>
                   T2DSceneObject _attachObject = null;


                   public T2DSceneObject SceneObject
                   {
                           get
                           {
                                   return Owner as T2DSceneObject;
                           }
                   }

                   [TorqueXmlSchemaType]
                           public T2DSceneObject PointTemplate
                           {
                                   get { return _pointTemplate; }
                                   set { _pointTemplate = value; }
                           }

                   [TorqueXmlSchemaType]
                           public T2DSceneObject SpringTemplate
                           {
                                   get { return _springTemplate; }
                                   set { _springTemplate = value; }
                           }

		 [TorqueXmlSchemaType]
		 public T2DSceneObject FSSpringToObject
		 {
			 get { return _fsSpringToObject; }
			 set { _fsSpringToObject = value; }
		 }


                   [TorqueCloneIgnore, XmlIgnoreAttribute]
                           public T2DSceneObject AttachObject
                           {
                                   set{ _attachObject = value;}
                                   get{return _attachObject;}
                           }

		 FSBodyComponent fsBody;
		 FSLinearSpringComponent _fsSpring;

		 // this the prefab used to create the tether to the bottom
		 T2DSceneObject _fsSpringToObject;
		 /// <summary>
		 /// Number of springs in the string. The chain holds numPoints+1 points, and index
		 /// numPoints is the last point, made from FSSpringToObject.
		 /// </summary>
		 int numPoints = 12;

		 /// <summary>
		 /// Height at which the balloon is placed above the attached piece; the chain spans this
		 /// same distance.
		 /// </summary>
		 float stringLength = 50f;

		 // force applied against gravity
		 Vector2 impulse = new Vector2(0,-13f);

                   #region ITickObject Members

                   public virtual void ProcessTick(Move move, float dt)
                   {
			 // Runs before the long-tick check, so the owner always follows the chain's top point.
			 // It sits a third of its height above that point, negative Y being the direction the
			 // impulse pushes.
			 SceneObject.Position = points[0].Position - new Vector2(0,SceneObject.Size.Y/3f);
			 // skip overly long ticks
			 if (dt > .07f){
				 return;
			 }
			 // Negative Y velocity means the top point is already rising, and then the step is
			 // halved; otherwise it is doubled. With dt=0.02 and impulse (0,-0.7g), a rising
			 // balloon gains -0.007g of Y velocity, and a falling or resting one gains -0.028g.
			 if (points[0].Physics.Velocity.Y < 0)
				 dt *= .5f;
			 else
				 dt /= .5f;

			 // balloons need help to get off the ground!
			 // Much is done here - More upward force is given if already
			 // moving upward, less if already moving downward - simulates drag so that the
			 // balloon doesn't fall much once it has had a tap.
			 points[0].Physics.Velocity += impulse * dt;

                   }

                   public virtual void InterpolateTick(float k)
                   {
                   }

                   #endregion

                   #region TorqueComponent

                   public override void CopyTo(TorqueComponent obj)
                   {
                           base.CopyTo(obj);
                           // The templates are handed to the copy by reference. AttachObject is
                           // left out, so the copy chooses its own piece when it registers.
                           Balloon2 balloon = obj as Balloon2;
                           balloon.SpringTemplate = SpringTemplate;
                           balloon.PointTemplate = PointTemplate;
				 balloon.FSSpringToObject = FSSpringToObject;
                   }

                   protected override bool _OnRegister(TorqueObject owner)
                   {
			 if (!base._OnRegister(owner)) return false;

			 if (owner is T2DSceneObject == false)
			 {
				 return false;
			 }

			 // find nearest controllable object
			 				List<T2DSceneObject> objList = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>();
				 // Scans every registered scene object and keeps the one with a ControllablePiece
				 // closest to the owner; the strict comparison keeps the first one found on a tie.
				 float closestDistance = float.PositiveInfinity;
				 foreach(T2DSceneObject obj in objList){
					 ControllablePiece piece = obj.Components.FindComponent<ControllablePiece>();
					 if (piece == null) continue;

					 float distance = Vector2.Distance(SceneObject.Position, obj.Position);
					 if (distance < closestDistance)
					 {
						 closestDistance = distance;
						 _attachObject = obj;
					 }
				 }
				 // With no controllable piece, the balloon marks itself for deletion but still
				 // reports success. No tick callback is added, so ProcessTick never runs on an
				 // empty chain.
				 if (_attachObject == null)
				 {
					 SceneObject.MarkForDelete = true;
					 return true;
				 }

			 SceneObject.Position = AttachObject.Position + new Vector2(0, -stringLength);

			 doFirstPoint();
				 // The step is 45/12 = 3.75. The first point sits 5 below the owner, so 45 above
				 // the piece. The eleven middle points plus the last step add 12 × 3.75 = 45,
				 // which lands the last point exactly on the piece's position.
				 Vector2 vec = new Vector2(0,stringLength-5)/numPoints;
			 // don't do first and last point- this is done separately
			 for(int i=1;i < numPoints; i++)
			 {
				 doPoint(points[i-1].Position + vec);
			 }
			 doLastPoint(points[numPoints-1].Position + vec);
			 // Links each point to the next, for i=0..11, giving numPoints springs. This must
			 // follow doLastPoint, because doSpring compares against points[numPoints].
			 for(int i=0; i < numPoints; i++){
				 doSpring(points[i], points[i+1]);
			 }

			 // The last point's prefab carries the Farseer body and linear spring. Zero attach
			 // offsets and zero rest length pull its centre onto the piece's centre with constant
			 // 9.
			 fsBody = points[numPoints].Components.FindComponent<FSBodyComponent>();
			 _fsSpring = points[numPoints].Components.FindComponent<FSLinearSpringComponent>();

			 _fsSpring.AttachPoint2 = Vector2.Zero;
			 _fsSpring.AttachPoint1 = Vector2.Zero;
			 _fsSpring.RestLength = 0;
			 _fsSpring.SpringConstant = 9;
			 _fsSpring.Body = _attachObject;

			 // Needs an object named FSManager that has an FSPhysicsManagerComponent. The upward
			 // impulse becomes 0.7 of its gravity, replacing the default -13.
			 T2DSceneObject manager = (TorqueObjectDatabase.Instance.FindObject("FSManager") as T2DSceneObject);
			 FSPhysicsManagerComponent pm = manager.Components.FindComponent<FSPhysicsManagerComponent>();
			 float grav = pm.Gravity.Y;

			 impulse = grav*new Vector2(0,-.7f);

			 ProcessList.Instance.AddTickCallback(owner, this);
			 return true;
                   }
		 // create a spring
		 protected void doSpring(T2DSceneObject obj1, T2DSceneObject obj2)
		 {
			 T2DSceneObject spring = _springTemplate.Clone() as T2DSceneObject;
			 SpringConstraint sc = spring.Components.FindComponent<SpringConstraint>();
			 SpringConstraintParticle scp = spring.Components.FindComponent<SpringConstraintParticle>();
			 sc.Particle1 = obj1;
			 sc.Particle2 = obj2;
			 // Inner links use stiffness 0.5; only the spring ending at the last, tethered point
			 // gets stiffness 1.
			 sc.Stiffness = .5f;
			 if (obj2 == points[numPoints]){
				 sc.Stiffness = 1f;
			 }
			 TorqueObjectDatabase.Instance.Register(spring);
			 springs.Add(spring);
		 }

                   // create the attached point
                   protected void doFirstPoint()
                   {
                           T2DSceneObject point;
                           point = _pointTemplate.Clone() as T2DSceneObject;

                           point = point.Clone() as T2DSceneObject;

                           CircleParticle pointParticle = point.Components.FindComponent<CircleParticle>();
				 // Starts 5 units below the owner; this top point is the one ProcessTick keeps the
				 // owner on and pushes upward.
				 point.Position = SceneObject.Position + new Vector2(0,5);
                           pointParticle.IsFixed = false;

                           TorqueObjectDatabase.Instance.Register(point);
                           points.Add(point);
                   }
                   // create a point
                   protected void doPoint(Vector2 vec)
                   {
				 Vector2 objPosition = _attachObject.Position;

                           T2DSceneObject point;
                           point = _pointTemplate.Clone() as T2DSceneObject;

                           point = point.Clone() as T2DSceneObject;

                           CircleParticle pointParticle = point.Components.FindComponent<CircleParticle>();
                           point.Position = vec;
                           pointParticle.IsFixed = false;

                           TorqueObjectDatabase.Instance.Register(point);
                           points.Add(point);
                   }

                   // create a point
                   protected void doLastPoint(Vector2 vec)
                   {
				 Vector2 objPosition = _attachObject.Position;

				 T2DSceneObject point;
                           // Uses the FSSpringToObject prefab instead of the point template,
                           // because this point must also carry the Farseer body and linear spring
                           // read after the chain is built.
                           point = FSSpringToObject.Clone() as T2DSceneObject;

                           point = point.Clone() as T2DSceneObject;

                           CircleParticle pointParticle = point.Components.FindComponent<CircleParticle>();
                           point.Position = vec;
                           pointParticle.IsFixed = false;

                           TorqueObjectDatabase.Instance.Register(point);
                           points.Add(point);
                   }


                   protected override void _OnUnregister()
                   {
			 // Points and springs that are no longer registered are only dropped from the lists,
			 // and registered ones are marked for deletion. Both lists are empty before the base
			 // unregisters.
			 while(points.Count > 0){
				 if (points[0].IsRegistered){
					 points[0].MarkForDelete = true;
				 }
				 points.RemoveAt(0);
			 }
			 while(springs.Count > 0){
				 if (springs[0].IsRegistered){
					 springs[0].MarkForDelete = true;
				 }
				 springs.RemoveAt(0);
			 }

			 base._OnUnregister();
                   }

                   protected override void _RegisterInterfaces(TorqueObject owner)
                   {
                           base._RegisterInterfaces(owner);
                   }

                   #endregion

           }

}
