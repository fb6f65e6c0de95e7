/*
 * Makes the scene camera named "Camera" follow the owning scene object. When the component
 * registers, it mounts the camera on the owner and turns off rotation tracking. After that the
 * engine's mount keeps the view on the owner, and the tick methods do nothing.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;

namespace Ape.Physics
{
    [TorqueXmlSchemaType]
    public class CameraFollowsComponent : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        #region ITickObject implementation

        public virtual void ProcessTick(Move move, float dt)
        {

        }

        public virtual void InterpolateTick(float k)
        {

        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;

            // The lookup is by name, so an object named "Camera" must exist as a T2DSceneCamera
            // before this component registers.
            T2DSceneCamera camera = TorqueObjectDatabase.Instance.FindObject("Camera") as T2DSceneCamera;
            camera.Mount(this.SceneObject, "", false);
            // With rotation tracking off, the camera keeps its own angle while the owner rotates.
            camera.TrackMountRotation = false;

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
