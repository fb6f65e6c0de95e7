/*
 * Attaches its owner scene object to MountTo at the link point named by MountPoint. The mount
 * happens once during registration, guarded by _mounted, and DoMount performs it again on request.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework.Graphics;


namespace GarageGames.Torque.PlatformerDemo.Utils
{
	[TorqueXmlSchemaType]
	public class MountComponent : TorqueComponent, ITickObject
	{
		#region Core

		#region Member Variables
		private T2DSceneObject _mountTo;
		private string _mountPoint = "";
		/// <summary>
		/// Set after any mount; keeps _OnRegister from mounting a second time.
		/// </summary>
		private bool _mounted = false;
		#endregion

		#region Accessors
		public T2DSceneObject SceneObject
		{
			get { return Owner as T2DSceneObject; }
		}

		[TorqueXmlSchemaType]
		public T2DSceneObject MountTo { get { return _mountTo; } set { _mountTo = value; } }

		[TorqueXmlSchemaType]
		public string MountPoint { get { return _mountPoint; } set { _mountPoint = value; } }
		#endregion
		#region Methods

		public virtual void ProcessTick(GarageGames.Torque.Sim.Move move, float dt)
		{
		}
        public virtual void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            MountComponent mount = (MountComponent)obj;
            mount.MountTo = MountTo;
            mount.MountPoint = MountPoint;
        }
		/// <summary>
		/// Does nothing without an owner scene object; otherwise it mounts again even if already
		/// mounted.
		/// </summary>
		public void DoMount()
		{
			if (SceneObject == null) { return; }
			SceneObject.Mount(_mountTo, _mountPoint, false);
			_mounted = true;
		}
		#endregion
		#region Torque Object Methods

		protected override bool _OnRegister(TorqueObject owner)
		{
			if (!base._OnRegister(owner))
				return false;
			if (!(owner is T2DSceneObject))
			{
                return false;
			}
            // MountTo and MountPoint must be set before registration, since the first mount
            // happens here.
            if (!_mounted)
			{
				SceneObject.Mount(_mountTo, _mountPoint, false);
				_mounted = true;
			}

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
		#endregion
	}
}
