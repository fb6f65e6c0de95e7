using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace TalbeRix.Managers.Checkpoints
{
    [TorqueXmlSchemaType]
    public class CheckPointComponent : TorqueComponent
    {
        #region Schema Properties
        /// <summary>
        /// For easy access to the owner as a T2DSceneObject
        /// </summary>
        //T2DsceneObject is the logical structure for the object.
        //Things that are relativey specific to this structure,
        //like position, rotation, scale, visible, size, shape, etc.
        //All visually related on/off values are located inside
        //these type of objects.
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        private float _holdingDistance;
        [TorqueXmlSchemaType(DefaultValue = "150")]
        public float HoldingDistance
        {
            get { return _holdingDistance; }
            set { _holdingDistance = value; }
        }

        private CheckPoint.ApproachVector _approachFromWhatDirection;
        [TorqueXmlSchemaType]
        public CheckPoint.ApproachVector ApproachFromWhatDirection
        {
            get { return _approachFromWhatDirection; }
            set { _approachFromWhatDirection = value; }
        }

        private bool _isStartingPoint;
        [TorqueXmlSchemaType]
        public bool IsStartingPoint
        {
            get { return _isStartingPoint; }
            set { _isStartingPoint = value; }
        }

        #endregion

        #region TorqueComponent Implementation

        //Copies this component to another component
        //Hint: useful for copy and paste type features.
        //Not Required
        public override void CopyTo(TorqueComponent obj)
        {
            //This needs to happen to handle the inheritance properly
            base.CopyTo(obj);

            //Now copy locals properties
            CheckPointComponent c = obj as CheckPointComponent;
            c.HoldingDistance = HoldingDistance;
            c.ApproachFromWhatDirection = ApproachFromWhatDirection;
            c.IsStartingPoint = IsStartingPoint;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            //Make sure we are not already registered to an owner and that our owner is
            //derived from T2DSceneObject
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            //Want to add ourself within the position, tell the CheckPointsManager that we exist,
            //then delete ourself.
            CheckPoint myPoint = new CheckPoint();
            myPoint.IsStartPoint = _isStartingPoint;
            myPoint.Position = SceneObject.Position;
            myPoint.HoldingDistance = HoldingDistance;
            myPoint.ApproachDirection = ApproachFromWhatDirection;

            CheckPointManager.Instance.add(myPoint);
            SceneObject.MarkForDelete = true; //Delete ourselves? seems strange, but okay

            return true;
        }

        protected override void _OnUnregister()
        {
            //Now do the basic unregister
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion
    }
}
