using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using System.Xml.Serialization;

namespace StarterGame2D
{
	/// <summary>
	/// Represents one piece and keeps track of its id, whether it is in the scene
	/// and the animation frame it shows.
	/// </summary>
	[TorqueXmlSchemaType()]
    public class NetworkedPiece : TorqueComponent, ITickObject
	{
		/// <summary>
		/// This is a shortcut to getting to the owning T2DSceneObject (our entity.)
		/// </summary>
		public T2DSceneObject SceneObject
		{
			get
			{
				return Owner as T2DSceneObject;
			}
		}

        private string _pieceId = "";
        [XmlIgnore()]
        public string PieceId
        {
            get
            {
                return _pieceId;
            }
            set
            {
                _pieceId = value;
            }
        }

        private bool _inScene = false;
        [XmlIgnore()]
        public bool InScene
        {
            get
            {
                return _inScene;
            }
            set
            {
                _inScene = value;
            }
        }

        private T2DAnimatedSprite _anim = null;
        public uint CurFrame
        {
            get
            {
                return _anim.CurrentFrame;
            }
            set
            {
                if ( _anim.CurrentFrame != value )
                {
                    _anim.SetAnimationFrame(value);
                    _anim.PauseAnimation();
                }
            }
        }

		/// <summary>
		/// Virtual method for when we get to handle one of our ticks.
		/// </summary>
		/// <param name="move">The current move we have to process.</param>
		public virtual void ProcessTick(Move move, float dt)
		{
		}

		/// <summary>
		/// Virtual method to handle when we are tasked with interpolating.
		/// </summary>
		/// <param name="k">Fractional interpolation scalar [0, 1] (i.e., 0 = no interpolation, 1 = full interpolation)</param>
		public virtual void InterpolateTick(float k)
		{
		}
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            _anim = owner as T2DAnimatedSprite;

            return true;
        }
		protected override void _OnUnregister()
		{
			// Call to the parent.
			base._OnUnregister();
		}

		protected override void _RegisterInterfaces(TorqueObject owner)
		{
			// Call to the parent.
			base._RegisterInterfaces(owner);

		}
	}
}
