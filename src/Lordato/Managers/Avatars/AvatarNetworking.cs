/*
 * Sends and receives the animation frames of three sprites per side, a main avatar and two allies,
 * as three UInt32 values in a fixed order. write reads frames from the local sprites, and read
 * applies incoming frames to the sprites named for the other side. Each side finds its sprites
 * lazily and caches them. Until they exist, three placeholder values are written or skipped, so
 * the packet layout stays the same either way.
 */
using System;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using TalbeRix;
using StarterGame2D;
using Microsoft.Xna.Framework;
using static Lordato.Globals.Characters;
namespace Lordato.Managers.Avatars
{
    public class AvatarNetworking
    {
        static private AvatarNetworking _instance = null;
        /// <summary>
        /// Lazily created single instance, shared by callers of read and write.
        /// </summary>
        static public AvatarNetworking Instance 
        { get 
        {
            if (_instance == null)
            {
                _instance = new AvatarNetworking();
            }
            return _instance; 
        } }

        Vector2 distBetweenAvatars = new Vector2(100f, 0);
        Vector2 temp = new Vector2(50f, 50f);


        public AvatarNetworking()
        {
            
        }
        T2DAnimatedSprite _theirAvatar = null;
        T2DAnimatedSprite _thierFirstAlly = null;
        T2DAnimatedSprite _thierSecondAlly = null;

        T2DAnimatedSprite _ourAvatar = null;
        T2DAnimatedSprite _ourFirstAlly = null;
        T2DAnimatedSprite _ourSecondAlly = null;

        public void read()
        {
            if (_theirAvatar == null)
            {
                getThierAnims();
            }

            // Still not found, but the three values must be consumed anyway so that later reads
            // from the same packet stay aligned.
            if (_theirAvatar == null)
            {
                readBlank();
                readBlank();
                readBlank();
                return;
            }

            _theirAvatar.SetAnimationFrame(NetworkingGlobals.packetReader.ReadUInt32());
            _thierFirstAlly.SetAnimationFrame(NetworkingGlobals.packetReader.ReadUInt32());
            _thierSecondAlly.SetAnimationFrame(NetworkingGlobals.packetReader.ReadUInt32());
        }

        private void readBlank()
        {
            NetworkingGlobals.packetReader.ReadUInt32();
        }

        private void writeBlank()
        {
            NetworkingGlobals.packetWriter.Write((UInt32)0);
        }

        /// <summary>
        /// Objects are looked up by these exact names; a miss leaves the field null, and read
        /// retries on its next call.
        /// </summary>
        private void getThierAnims()
        {
            _theirAvatar = TorqueObjectDatabase.Instance.FindObject("theirAvatar") as T2DAnimatedSprite;
            _thierFirstAlly = TorqueObjectDatabase.Instance.FindObject("TheirFirstAlly") as T2DAnimatedSprite;
            _thierSecondAlly = TorqueObjectDatabase.Instance.FindObject("theirSecondAlly") as T2DAnimatedSprite;
        }
        public void write()
        {
            
            // Sprites are cached from the first call where MainAvatar exists, and later calls
            // reuse them.
            if (_ourAvatar == null)
            {
                if (MainAvatar.Instance == null)
                {
                    writeBlank();
                    writeBlank();
                    writeBlank();
                    return;
                }
                _ourAvatar = MainAvatar.Instance.SceneObject as T2DAnimatedSprite;
                _ourFirstAlly = CharacterSwapper.CharSwapperY.SceneObject as T2DAnimatedSprite;
                _ourSecondAlly = CharacterSwapper.CharSwapperB.SceneObject as T2DAnimatedSprite;
            }

            // Frames go out in the order read expects them: avatar, first ally, second ally.
            NetworkingGlobals.packetWriter.Write(_ourAvatar.CurrentFrame);
            NetworkingGlobals.packetWriter.Write(_ourFirstAlly.CurrentFrame);
            NetworkingGlobals.packetWriter.Write(_ourSecondAlly.CurrentFrame);
        }

    }
}
