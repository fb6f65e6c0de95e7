/*
 * Swaps a placeholder scene object for a resolution-specific one. When the component registers, it
 * picks one of three template objects: the 1080 one for a 16:9 canvas wider than 1400 units, the
 * 720 one for other 16:9 canvases, and the 480 one otherwise. It clones the chosen template,
 * places the clone at the placeholder's position, names it after the template with "GUI" appended
 * and registers it. It then marks the placeholder for deletion and removes it from the process
 * list. The template for whichever case applies must be set beforehand.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using Lordato.Utils;
using GarageGames.Torque.GUI;

namespace Lordato.Resolution
{
    [TorqueXmlSchemaType]
    public class ThreeResolutionCreation : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        private T2DSceneObject _res1080_obj;
        public T2DSceneObject Res1080_Obj
        {
            get { return _res1080_obj; }
            set { _res1080_obj = value; }
        }


        private T2DSceneObject _res720_obj;
        public T2DSceneObject Res720_Obj
        {
            get { return _res720_obj; }
            set { _res720_obj = value; }
        }

        private T2DSceneObject _res480_obj;
        public T2DSceneObject Res480_Obj
        {
            get { return _res480_obj; }
            set { _res480_obj = value; }
        }



        #region ITickObject Members

        public virtual void ProcessTick(Move move, float dt)
        {
        }

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            // Copies the template references rather than clones of them, so copies of this
            // component build from the same three templates; obj is expected to be a
            // ThreeResolutionCreation.
            ThreeResolutionCreation myOther = obj as ThreeResolutionCreation;
            myOther.Res1080_Obj = Res1080_Obj;
            myOther.Res720_Obj = Res720_Obj;
            myOther.Res480_Obj = Res480_Obj;
        }
        #region TorqueObject Operations
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;
            if (!(owner is T2DSceneObject)) return false;
            if (ResolutionUtils.is16x9())
            {
                if (ResolutionUtils.is1080())
                {
                    T2DSceneObject copy = (_res1080_obj.Clone()) as T2DSceneObject;
                    copy.Position = SceneObject.Position;
                    copy.Name = _res1080_obj.Name + "GUI";
                    TorqueObjectDatabase.Instance.Register(copy);
                }
                else
                {
                    T2DSceneObject copy = (_res720_obj.Clone()) as T2DSceneObject;
                    copy.Position = SceneObject.Position;
                    copy.Name = _res720_obj.Name + "GUI";
                    TorqueObjectDatabase.Instance.Register(copy);
                }
            }
            else
            {
                T2DSceneObject copy = (_res480_obj.Clone()) as T2DSceneObject;
                copy.Position = SceneObject.Position;
                TorqueObjectDatabase.Instance.Register(copy);
                copy.Name = _res480_obj.Name + "GUI";
            }

            // The placeholder is removed only after the clone is registered, and _OnRegister still
            // returns true, so the component's own registration succeeds.
            SceneObject.MarkForDelete = true;
            ProcessList.Instance.RemoveObject(SceneObject);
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
