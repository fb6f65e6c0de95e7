/*
 * Singleton that mirrors game pieces between peers through the shared packet reader and writer.
 * Local pieces are added to ourList, and write sends their count followed by id, template name,
 * offset position, rotation, size and frame for each. read first marks every remote piece as not
 * in the scene and stages the incoming records. It then updates the remote piece with a matching
 * PieceId or clones a new one from the named template. Finally it deletes the remote pieces that
 * no record mentioned. The field order in read must stay identical to write.
 */
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Lordato.Utils;
using StarterGame2D;


namespace Lordato.Managers.Pieces
{
   public class PieceNetworking
   {
      private static PieceNetworking _instance;

      private bool isHost;

      /// <summary>
      /// Remote pieces built by createPiece, matched to incoming records by PieceId.
      /// </summary>
      private List<NetworkedPiece> thierList = new List<NetworkedPiece>();

      /// <summary>
      /// Records from the read in progress; cleared at its start and again in cleanUp.
      /// </summary>
      private List<PieceInfoPacket> tempTheirList = new List<PieceInfoPacket>();

      private List<NetworkSavvyPiece> ourList = new List<NetworkSavvyPiece>();

      private Vector2 offset = new Vector2(700.0f, 0.0f);

      public static PieceNetworking Instance
      {
         get
         {
            if (_instance == null)
            {
               _instance = new PieceNetworking();
            }

            return _instance;
         }
      }

      public void init()
      {
         isHost = TalbeRix.NetworkingGlobals.isHost;                  
      }

      /// <summary>
      /// Has no body, so remote pieces enter thierList only through createPiece.
      /// </summary>
      public void add(NetworkedPiece np)
      {
      }

      public void add(NetworkSavvyPiece nsp) 
      {
         ourList.Add(nsp);
      }

      public void remove(NetworkedPiece np) 
      {
         thierList.Remove(np);
      }

      public void remove(NetworkSavvyPiece nsp)
      {
         ourList.Remove(nsp);
      }

      /// <summary>
      /// One incoming record; its fields follow the write order.
      /// </summary>
      class PieceInfoPacket
      {
         public string PieceId = "";
         public string PieceTemplateName = "";
         public Vector2 Position = Vector2.Zero;
         public float Rotation;
         public Vector2 Size = Vector2.Zero;
         public uint curFrame;
         
      }

      public void read()
      {
         // Marking everything absent first lets cleanUp delete exactly the pieces this packet
         // leaves out.
         setToNotInScene();

         int count = TalbeRix.NetworkingGlobals.packetReader.ReadInt32();         
         
         tempTheirList.Clear();
         // The uint index and int count are compared as long values, so a zero or negative count
         // reads no records.
         for (uint i = 0; i < count; i++) 
         {
            //A packet holds:
            //string pieceId
            //string templateName
            //vector2 position
            //float rot
            //vector2 size
            //uint curFram

            PieceInfoPacket pip = new PieceInfoPacket();
            pip.PieceId = TalbeRix.NetworkingGlobals.packetReader.ReadString();
            pip.PieceTemplateName = TalbeRix.NetworkingGlobals.packetReader.ReadString();
            pip.Position = TalbeRix.NetworkingGlobals.packetReader.ReadVector2();
            pip.Rotation = TalbeRix.NetworkingGlobals.packetReader.ReadSingle();
            pip.Size = TalbeRix.NetworkingGlobals.packetReader.ReadVector2();
            pip.curFrame = TalbeRix.NetworkingGlobals.packetReader.ReadUInt32();

            setToLists(pip);
         }

         setTheirValues();
         cleanUp();
      }

      public void write()
      {
         int count = 0;
         count = ourList.Count();
         TalbeRix.NetworkingGlobals.packetWriter.Write(count);
         for (int i = 0; i < count; i++)
         {
            //A packet holds:
            //string pieceId
            //string templateName
            //vector2 position
            //float rot
            //vector2 size
            //uint curFram

            TalbeRix.NetworkingGlobals.packetWriter.Write(ourList[i].PieceId);
            TalbeRix.NetworkingGlobals.packetWriter.Write(ourList[i].TemplateName);
            // Positions are shifted by the same 700-unit x offset used for the camera; read does
            // not undo it.
            TalbeRix.NetworkingGlobals.packetWriter.Write(ourList[i].SceneObject.Position+offset);
            TalbeRix.NetworkingGlobals.packetWriter.Write(ourList[i].SceneObject.Rotation);
            TalbeRix.NetworkingGlobals.packetWriter.Write(ourList[i].SceneObject.Size);
            TalbeRix.NetworkingGlobals.packetWriter.Write(ourList[i].CurFrame);
         }
      }


      private void setToLists(PieceInfoPacket pip) 
      {
         tempTheirList.Add(pip);
      }

      private void setTheirValues() 
      {
         // Linear search per record: the first remote piece with the same id is updated, and an id
         // with no match leads to a new piece.
         for (int i = 0; i < tempTheirList.Count(); i++) 
         {
            bool found = false;
            foreach (NetworkedPiece np in thierList)
            {
               if (np.PieceId.Equals(tempTheirList[i].PieceId))
               {
                  setValue(tempTheirList[i], np);
                  found = true;
                  break;
               }
            }
            if (found == false)
            {
               createPiece(tempTheirList[i]);
            }
         }
      }

      private void setValue(PieceInfoPacket pip, NetworkedPiece np)
      {
         // A piece whose scene object is no longer registered is left with InScene false, so
         // cleanUp drops it in this same read.
         if (np.SceneObject == null || !np.SceneObject.IsRegistered) 
         {
            return;
         }
         np.InScene = true;
         
         np.SceneObject.Position = pip.Position;
         np.SceneObject.Rotation = pip.Rotation;
         np.SceneObject.Size = pip.Size;
         np.CurFrame = pip.curFrame;
      }

      /// <summary>
      /// The template must be a T2DSceneObject with a NetworkedPiece component; if not, nothing is
      /// stored, so the same id is tried again on the next read. The frame is not set here and is
      /// first applied when a later record updates the piece.
      /// </summary>
      private void createPiece(PieceInfoPacket pip) 
      {
         TorqueBase tBase = TorqueObjectDatabase.Instance.FindObject(pip.PieceTemplateName);
         debugGUI.Instance.log("PieceNetworking", "Creating" + pip.PieceTemplateName);
         T2DSceneObject tSO = tBase as T2DSceneObject;
         if (tSO == null || tSO.Components.FindComponent<NetworkedPiece>() == null)
         {
            return;
         }
         T2DSceneObject pieceObject = tSO.Clone() as T2DSceneObject;
         if (pieceObject == null)
         {
            return;
         }
         pieceObject.Position = pip.Position;
         pieceObject.IsPersistent = true;
         pieceObject.Size = pip.Size;
         pieceObject.Rotation = pip.Rotation;
         NetworkedPiece np = pieceObject.Components.FindComponent<NetworkedPiece>();
         if (np == null)
         {
            return;
         }
         TorqueObjectDatabase.Instance.Register(pieceObject);
         np.PieceId = pip.PieceId;
         np.InScene = true;
         thierList.Add(np);
      }

      /// <summary>
      /// Pieces are gathered first and removed afterwards because removing from thierList inside
      /// its own foreach would throw.
      /// </summary>
      private void cleanUp() 
      {
         //delete the ones that aren't in the scene anymore
         List<NetworkedPiece> cleanUp = new List<NetworkedPiece>();
         
         foreach (NetworkedPiece np in thierList)
         {
            if (!np.InScene)
            {
               np.SceneObject.MarkForDelete = true;
               cleanUp.Add(np);
            }
         }

         foreach (NetworkedPiece np in cleanUp) 
         {
            thierList.Remove(np);
         }
         // Empties the staging list so the next read starts fresh.
         tempTheirList.Clear();
      }

      private void setToNotInScene() 
      {
         foreach (NetworkedPiece np in thierList)
         {
            np.InScene = false;
         }
      }

   }
}
