/*
 * A one-shot spawner: on its first tick it clones whichever template matches the current aspect
 * ratio, places the clone where the owner stands, registers it and names it, then deletes the
 * owner. Registration adds the tick callback only when the owner is a `T2DSceneObject`. Removing
 * the owner from the process list after spawning means exactly one clone is made. `CopyTo` carries
 * both template references to a cloned component.
 */
using System;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Lordato.Utils;

namespace Lordato
{

    [TorqueXmlSchemaType]
    public class Resolution4x3or16x9component : TorqueComponent, ITickObject
    {
        #region Variables


        /// <summary>
        /// Templates assigned from XML; they are cloned rather than placed, so they themselves are
        /// never moved or renamed here.
        /// </summary>
        private T2DSceneObject _16x9object;
        private T2DSceneObject _4x3object;

        public T2DSceneObject SceneObject
        {
            get
            {
                return Owner as T2DSceneObject;
            }
        }

        #endregion

        #region Properties

        [TorqueXmlSchemaType]
        public T2DSceneObject Res16x9object
        {
            get { return _16x9object; }
            set { _16x9object = value; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject Res4x3object
        {
            get { return _4x3object; }
            set { _4x3object = value; }
        }

        #endregion

        #region ITickObject Members

        // ProcessTick is called at a regular interval (default is 32 per second)
        public virtual void ProcessTick(Move move, float dt)
        {
            // Exactly one branch runs, so a single matching clone is made per component.
            if (ResolutionUtils.is16x9())
            {
                T2DSceneObject s16x9object = _16x9object.Clone() as T2DSceneObject;

                // The clone gets the owner's position before it is registered.
                s16x9object.Position = SceneObject.Position;

                TorqueObjectDatabase.Instance.Register(s16x9object);

                // The name is set after registration: a template named "Menu" produces a clone
                // named "MenuGUI".
                s16x9object.Name = _16x9object.Name + "GUI";
            }
            else
            {
                T2DSceneObject s4x3object = _4x3object.Clone() as T2DSceneObject;

                s4x3object.Position = SceneObject.Position;

                TorqueObjectDatabase.Instance.Register(s4x3object);

                s4x3object.Name = _4x3object.Name + "GUI";
            }



            // The owner is removed from the process list after spawning, so the tick cannot run
            // again and make a second clone.
            SceneObject.MarkForDelete = true;
            ProcessList.Instance.RemoveObject(SceneObject);
            
        }

        // InterpolateTick is called every rendering frame
        public virtual void InterpolateTick(float k)
        {

        }

		#endregion

        // CopyTo is only used in advanced scenarios where code is creating new components
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Resolution4x3or16x9component c = obj as Resolution4x3or16x9component;

            c.Res16x9object = Res16x9object;
            c.Res4x3object = Res4x3object;
        }

        // This is called when the object is registered with the game engine
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (base._OnRegister(owner) == false)
                return false;

            if (owner is T2DSceneObject == false)
                return false;

            // Without this callback nothing is spawned and the owner stays in the scene.
            ProcessList.Instance.AddTickCallback(owner, this);
			
            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        // This is used to register all interfaces for this component
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
