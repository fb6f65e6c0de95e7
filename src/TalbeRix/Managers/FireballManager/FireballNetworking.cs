/*
 * Batches projectile spawns for network play and replays the other side's. createFireballs queues
 * a name, position and velocity. sendingFireballs writes the queue to the shared packet writer as
 * a count followed by those three fields per entry, then empties it. recieveFireballs reads the
 * same layout and clones each named object into the scene, so the write and read orders must stay
 * identical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordato;
using Lordato.Globals;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using TalbeRix.Globals;

namespace TalbeRix.Managers.FireballManager
{
    public class FireballNetworking
    {
        /// <summary>
        /// Created on the first Instance access.
        /// </summary>
        private static FireballNetworking _instance;

        public class ProjectilePacket
        {
            public string _name;
            public Vector2 _pos;
            public Vector2 _velocity;
        }

        /// <summary>
        /// Entries wait here until the next sendingFireballs call.
        /// </summary>
        List<ProjectilePacket> list = new List<ProjectilePacket>();

        public static FireballNetworking Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FireballNetworking();
                }

                return _instance;
            }
        }

        public void createFireballs(string name, Vector2 pos, Vector2 velocity)
        {
            ProjectilePacket projectile = new ProjectilePacket();
            projectile._pos = pos;
            projectile._velocity = velocity;
            projectile._name = name;
            list.Add(projectile);
        }

        public void recieveFireballs()
        {
            // Reads the count first, then name, position and velocity per entry, mirroring
            // sendingFireballs.
            int numFireballs = NetworkingGlobals.packetReader.ReadInt32();
            for (uint i = 0; i < numFireballs; i++)
            {
                string name = NetworkingGlobals.packetReader.ReadString();
                Vector2 pos = NetworkingGlobals.packetReader.ReadVector2();
                Vector2 velocity = NetworkingGlobals.packetReader.ReadVector2();

                // An unknown name skips the spawn, but its fields are already read, so the next
                // record still lines up.
                T2DSceneObject obj = TorqueObjectDatabase.Instance.FindObject(name) as T2DSceneObject;
                if (obj == null)
                    continue;

                T2DSceneObject otherObj = obj.Clone() as T2DSceneObject;
                if (otherObj == null)
                    continue;

                TorqueObjectDatabase.Instance.Register(otherObj);
                // Positions are shifted by theirCameraOffset: (100, 50) with an offset of (640, 0)
                // lands at (740, 50).
                otherObj.Position = pos + MultiGlobals.theirCameraOffset;
                if (otherObj.Physics != null)
                    otherObj.Physics.Velocity = velocity;
                otherObj.IsPersistent = true;
            }
        }

        public void sendingFireballs()
        {
            NetworkingGlobals.packetWriter.Write(list.Count);
            foreach (ProjectilePacket p in list)
            {
                NetworkingGlobals.packetWriter.Write(p._name);
                NetworkingGlobals.packetWriter.Write(p._pos);
                NetworkingGlobals.packetWriter.Write(p._velocity);
            }

            // Clearing after the write means each queued entry goes out in exactly one packet.
            list.Clear();
        }
    }
}
