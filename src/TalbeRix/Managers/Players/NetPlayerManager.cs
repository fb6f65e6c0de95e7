/*
 * Exchanges one player's state over the network session in a fixed binary layout: a Vector2
 * position, two strings for animation and actor state, then eleven booleans. write sends the local
 * player's position along with the other fields of the shared NetPlayer record. read fills that
 * record from the packet and moves the scene object named networkedPlayer to the received
 * position. Until both scene objects are found by name, the fake read and write still consume and
 * produce the full layout, keeping the packet stream aligned. invalidate resets the lookups
 * between scenes.
 */
using Microsoft.Xna.Framework;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;


namespace TalbeRix.Managers.Players
{
    //------------------------------------
   public class NetPlayerManager
   {
      //******************************************************************
      //
      //
      //                  The Player Manager
      //
      //
      //******************************************************************

      

      //-----------------------------------------------------
      //                       Singleton
      //-----------------------------------------------------
      private static NetPlayerManager _instance;
      public static NetPlayerManager Instance
      {
         get
         {
            if (_instance == null)
            {
               _instance = new NetPlayerManager();
            }
            return _instance;
         }
      }
      //-----------------------------------------------------



      T2DSceneObject player;
      T2DSceneObject networkPlayer;
      /// <summary>
      /// Set only once both Player and networkedPlayer have been found.
      /// </summary>
      bool playersInitialized = false;

      public void invalidate()
      {
         player = null;
         networkPlayer = null;
         playersInitialized = false;
      }

      /// <summary>
      /// These defaults are what write sends before any read: position zero, idle, OnGround, alive,
      /// and every other flag false.
      /// </summary>
      public class NetPlayer
      {
          public bool IsLocal;
          public Vector2 Position = Vector2.Zero;
          public bool MovingLeft;
          public bool MovingRight;
          public bool MovingUp;
          public bool MovingDown;
          public bool Jumping;
          public bool JumpingDown;
          public string AnimState = "idle";
          public string ActorState = "OnGround";
          public bool Alive = true;
          public bool Attack;
          public bool LatchAttempted;
          public bool PullingUp;
          public bool Latching;

       }
      /// <summary>
      /// One record serves both directions, so a read overwrites everything the next write sends
      /// except Position.
      /// </summary>
      NetPlayer _player = new NetPlayer();

      public void read()
      {
         // When the lookup fails, readFakeData still consumes this player's bytes from the packet.
         if (!playersInitialized) initPlayers();
         if (!playersInitialized)
         {
            readFakeData();
            return;
         }


         // The field order must match writeFakeData exactly; reordering either side misreads every
         // value that follows.
         _player.Position = NetworkingGlobals.packetReader.ReadVector2();
         _player.AnimState = NetworkingGlobals.packetReader.ReadString();
         _player.ActorState = NetworkingGlobals.packetReader.ReadString();

         _player.MovingRight = NetworkingGlobals.packetReader.ReadBoolean();
         _player.MovingLeft = NetworkingGlobals.packetReader.ReadBoolean();
         _player.MovingUp = NetworkingGlobals.packetReader.ReadBoolean();
         _player.MovingDown = NetworkingGlobals.packetReader.ReadBoolean();
         _player.Jumping = NetworkingGlobals.packetReader.ReadBoolean();
         _player.JumpingDown = NetworkingGlobals.packetReader.ReadBoolean();
         _player.Alive = NetworkingGlobals.packetReader.ReadBoolean();
         _player.Attack = NetworkingGlobals.packetReader.ReadBoolean();
         _player.LatchAttempted = NetworkingGlobals.packetReader.ReadBoolean();
         _player.Latching = NetworkingGlobals.packetReader.ReadBoolean();
         _player.PullingUp = NetworkingGlobals.packetReader.ReadBoolean();

         // Only the position is applied to the scene; the other fields are just kept in the
         // record.
         networkPlayer.Position = _player.Position;

      }

      //jsut read the data and do nothing with it
      public void readFakeData()
      {
         _player.Position = NetworkingGlobals.packetReader.ReadVector2();
         _player.AnimState = NetworkingGlobals.packetReader.ReadString();
         _player.ActorState = NetworkingGlobals.packetReader.ReadString();

         _player.MovingRight = NetworkingGlobals.packetReader.ReadBoolean();
         _player.MovingLeft = NetworkingGlobals.packetReader.ReadBoolean();
         _player.MovingUp = NetworkingGlobals.packetReader.ReadBoolean();
         _player.MovingDown = NetworkingGlobals.packetReader.ReadBoolean();
         _player.Jumping = NetworkingGlobals.packetReader.ReadBoolean();
         _player.JumpingDown = NetworkingGlobals.packetReader.ReadBoolean();
         _player.Alive = NetworkingGlobals.packetReader.ReadBoolean();
         _player.Attack = NetworkingGlobals.packetReader.ReadBoolean();
         _player.LatchAttempted = NetworkingGlobals.packetReader.ReadBoolean();
         _player.Latching = NetworkingGlobals.packetReader.ReadBoolean();
         _player.PullingUp = NetworkingGlobals.packetReader.ReadBoolean();
      }

      public void writeFakeData()
      {
         NetworkingGlobals.packetWriter.Write(_player.Position);
         NetworkingGlobals.packetWriter.Write(_player.AnimState);
         NetworkingGlobals.packetWriter.Write(_player.ActorState);
         NetworkingGlobals.packetWriter.Write(_player.MovingRight);
         NetworkingGlobals.packetWriter.Write(_player.MovingLeft);
         NetworkingGlobals.packetWriter.Write(_player.MovingUp);
         NetworkingGlobals.packetWriter.Write(_player.MovingDown);
         NetworkingGlobals.packetWriter.Write(_player.Jumping);
         NetworkingGlobals.packetWriter.Write(_player.JumpingDown);
         NetworkingGlobals.packetWriter.Write(_player.Alive);
         NetworkingGlobals.packetWriter.Write(_player.Attack);
         NetworkingGlobals.packetWriter.Write(_player.LatchAttempted);
         NetworkingGlobals.packetWriter.Write(_player.Latching);
         NetworkingGlobals.packetWriter.Write(_player.PullingUp);
      }


      public void write()
      {
         // Without both objects the record is sent unchanged, so the peer still receives a
         // complete set of fields.
         if (!playersInitialized) initPlayers();
         if (!playersInitialized)
         {
            writeFakeData();
            return;

         }

         // Only Position is refreshed from the local player; animation, state and flags go out as
         // the record last held them.
         _player.Position = player.Position;
         writeFakeData();
      }

      void initPlayers()
      {
         // Each object is cached once found, so a later call only searches for the one still
         // missing. The explicit cast throws if the named object is not a T2DSceneObject.
         if (player == null)
            player = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("Player");

          if (player == null) return;

         if(networkPlayer == null) 

          networkPlayer = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("networkedPlayer");

         if (networkPlayer == null) return;

         playersInitialized = true;
      }
   }
}
