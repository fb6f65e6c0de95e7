/*
 * A component for a 2D scene object that moves its owner on screen or off screen in response to
 * the LBOnScreen and LBOffScreen events. At registration it records the owner's current position
 * as the on-screen spot. It then subscribes to both events through EventRouter, with handlers
 * paired according to LBonScreenObject: when the flag is true the object appears on LBOnScreen,
 * and when it is false the pairing is reversed and the object starts off screen. Unregistration
 * removes the same pairing, again chosen by the flag.
 */
#region using directives

using System;
using System.Xml.Serialization;

using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

using TalbeRix.Globals;
using TalbeRix.Dialog;
using Lordato.Globals;

using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework;

#endregion

namespace Lordato.GUI
{
  [TorqueXmlSchemaType]
  public class LBonScreenDialog : TorqueComponent,  ITickObject
  {
    #region Accessors

    public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        /// <summary>
        /// Event names used both to subscribe here and, through EventRouter, by whoever raises the
        /// events.
        /// </summary>
        public const string LBOnScreen = "LBOnScreen";
        public const string LBOffScreen = "LBOffScreen";

        /// <summary>
        /// Chooses which event shows the owner; it is read at both register and unregister time.
        /// </summary>
        private bool _lbOnScreen = false;

        [TorqueXmlSchemaType]
        public bool LBonScreenObject
        {
            get
            {
                return _lbOnScreen;
            }
            set
            {
                _lbOnScreen = value;
            }
        }

    #endregion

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
      (obj as LBonScreenDialog).LBonScreenObject = LBonScreenObject;
    }

        /// <summary>
        /// Filled in by _OnRegister from the owner's starting position, so the on-screen spot is
        /// wherever the object was placed.
        /// </summary>
        Vector2 onScreenVector;
        public void onScreen()
        {
            SceneObject.Position = onScreenVector;
        }
        public void offScreen()
        {
            SceneObject.Position = LordatoGlobals.offScreen;
            

        }

    protected override bool _OnRegister(TorqueObject owner)
    {
      if (!base._OnRegister(owner)) return false;
      // Rejects owners that are not scene objects, so SceneObject is non-null in the handlers.
      if (!(owner is T2DSceneObject)) return false;
      onScreenVector = SceneObject.Position;

      if (LBonScreenObject)
      {
          EventRouter.Instance.add(LBOnScreen, onScreen);
          EventRouter.Instance.add(LBOffScreen, offScreen);
      }
      else
      {
          EventRouter.Instance.add(LBOnScreen, offScreen);
          EventRouter.Instance.add(LBOffScreen, onScreen);
          // Objects with the flag false begin hidden and only appear on LBOffScreen.
          SceneObject.Position = LordatoGlobals.offScreen;
      }

      return true;
    }

    protected override void _OnUnregister()
    {
        // Removal has to name the same handler for each event as registration did, so it branches
        // on the same flag.
        if (LBonScreenObject)
        {
            EventRouter.Instance.remove(LBOnScreen, onScreen);
            EventRouter.Instance.remove(LBOffScreen, offScreen);
        }
        else
        {
            EventRouter.Instance.remove(LBOnScreen, offScreen);
            EventRouter.Instance.remove(LBOffScreen, onScreen);
        }
      
      base._OnUnregister();
    }

    protected override void _RegisterInterfaces(TorqueObject owner)
    {
      base._RegisterInterfaces(owner);
    }
  }


  
}
