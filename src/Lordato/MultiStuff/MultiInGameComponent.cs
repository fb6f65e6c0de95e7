/*
 * Keeps its scene object parked at LordatoGlobals.offScreen until a level loads. On registration
 * it records the on-screen spot and moves the object away. That spot comes from the optional
 * marker object if set, or else from the object's own starting position. It then subscribes
 * onScreen to "WereLoadingLevel" and offScreen to "GameEnded". The marker is hidden at once and
 * deleted on the first onScreen.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using StarterGame2D;
using Lordato.Globals;
using Lordato.Managers.TauntNetworking;
using Lordato.Dialog;
using Lordato.Utils;

namespace Lordato.MultiStuff
{
   [TorqueXmlSchemaType]
   public class MultiInGameComponent : TorqueComponent, ITickObject
   {

      public T2DSceneObject SceneObject
      {
         get
         {
            return Owner as T2DSceneObject;
         }
      }


      /// <summary>
      /// Placed object whose position gives the on-screen spot.
      /// </summary>
      private T2DSceneObject _multiInGameMarker = null;

      [TorqueXmlSchemaType]
      public T2DSceneObject MultiInGameMarker
      {
         get
         {
            return _multiInGameMarker;
         }

         set
         {
            _multiInGameMarker = value;
         }
      }


      #region ITickObject Members

      public virtual void ProcessTick(Move move, float dt)
      {
         

      }

      public virtual void InterpolateTick(float k)
      {
      }

      #endregion

      #region TorqueComponent Overrides
      public override void CopyTo(TorqueComponent obj)
      {
         base.CopyTo(obj);
         MultiInGameComponent c = obj as MultiInGameComponent;
         // The copy refers to the same marker object rather than a new one.
         c.MultiInGameMarker = MultiInGameMarker;
         
      }

      #endregion

      public void onScreen()
      {
         if (_multiInGameMarker != null)
         {
            // On the first call the marker's position is read again. The marker is then deleted
            // and the field nulled, so later calls reuse onScreenVec.
            onScreenVec = _multiInGameMarker.Position;
            _multiInGameMarker.MarkForDelete = true;
            _multiInGameMarker = null;
         }
         
         SceneObject.Position = onScreenVec;
         
         

      }

      public void offScreen() 
      {
         SceneObject.Position = LordatoGlobals.offScreen;
      }

      private Vector2 onScreenVec;

      protected override bool _OnRegister(TorqueObject owner)
      {
         if (!base._OnRegister(owner))
            return false;

         if (!(owner is T2DSceneObject))
            return false;

         // Default target is where the object was placed; a marker, checked below, overrides it.
         onScreenVec = SceneObject.Position;
         
         SceneObject.Position = LordatoGlobals.offScreen;

         EventRouter.Instance.add("WereLoadingLevel", onScreen);
         EventRouter.Instance.add("GameEnded", offScreen);

         if (_multiInGameMarker != null)
         {
            _multiInGameMarker.Visible = false;
            onScreenVec = _multiInGameMarker.Position;
         }

         return true;

      }

      
      protected override void _OnUnregister()
      {
         
         // Removes the same handlers added in _OnRegister so the events no longer reach this
         // component.
         EventRouter.Instance.remove("WereLoadingLevel", onScreen);
         EventRouter.Instance.remove("GameEnded", offScreen);


         base._OnUnregister();
      }


      protected override void _RegisterInterfaces(TorqueObject owner)
      {
         base._RegisterInterfaces(owner);

      }


   }
}
