/*
 * Singleton that carries camera position between peers through the shared packet reader and
 * writer. write puts a flag and, when a local camera is set, its position plus a fixed offset.
 * read takes the same flag and vector back out and moves the remote camera, so both must run at
 * matching points in the packet.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Lordato.Utils;
using StarterGame2D;


namespace Lordato.Managers.Cameras
{
   public class CameraNetworking
   {
      private static CameraNetworking _instance;

      private T2DSceneCamera _ourCamera = null;

      private T2DSceneCamera _theirCamera = null;

      /// <summary>
      /// Added on send only; read applies the received vector unchanged, so a local camera at (0,
      /// 0) arrives as (700, 0).
      /// </summary>
      private Vector2 offset = new Vector2(700.0f, 0.0f);

      public static CameraNetworking Instance
      {
         get
         {
            if (_instance == null)
            {
               _instance = new CameraNetworking();
            }

            return _instance;
         }
      }

      public void setOurCamera(T2DSceneCamera ourCamera)
      {
         _ourCamera = ourCamera;
      }

      public void setTheirCamera(T2DSceneCamera theirCamera)
      {
         _theirCamera = theirCamera;
      }

      public void read()
      {        
         bool doWeReadCam = TalbeRix.NetworkingGlobals.packetReader.ReadBoolean();
         if (doWeReadCam)
         {
            Vector2 positon = TalbeRix.NetworkingGlobals.packetReader.ReadVector2();
            // The vector is read even when no remote camera is set, which keeps the reader aligned
            // for the fields after it.
            if (_theirCamera != null)
            {
               _theirCamera.Position = positon;
               
            }
         }
      }

      public void write()
      {
         if (_ourCamera != null)
         {
            TalbeRix.NetworkingGlobals.packetWriter.Write(true);
            TalbeRix.NetworkingGlobals.packetWriter.Write(_ourCamera.Position + offset);
         }
         else
         {
            // A false flag alone tells the reader that no vector follows.
            TalbeRix.NetworkingGlobals.packetWriter.Write(false);
         }

      }
   }
}
