/*
 * Exchanges each side's two level numbers over the network. write sends OurLevel1 and OurLevel2
 * from MultiLevelIdentifierComponent, and read stores the peer's pair into TheirLevel1 and
 * TheirLevel2. When the ourLevelIndicator1 scene object cannot be found, both sides still write or
 * read two Int32 values, so the packet layout stays the same.
 */
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using Lordato.MultiStuff;

namespace Lordato.Managers.LevelIndicators
{
    public class LevelIndicationNetworking
    {
        /// <summary>
        /// Lazily created singleton; kill clears it, so the next Instance call builds a fresh
        /// object and repeats the scene lookups.
        /// </summary>
        static LevelIndicationNetworking _instance;


        T2DAnimatedSprite _theirLevelIndicator1;
        T2DAnimatedSprite _theirLevelIndicator2;
        T2DAnimatedSprite _ourLevelIndicator1;
        T2DAnimatedSprite _ourLevelIndicator2;

        public static LevelIndicationNetworking Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LevelIndicationNetworking();
                }
                return _instance;
            }
        }

        public void read()
        {
            // The lookup is retried on every call until ourLevelIndicator1 exists, and only that
            // one field decides which branch runs.
            if (this._ourLevelIndicator1 == null)
                this.getLevelIndicators();

            if (this._ourLevelIndicator1 == null)
            {
                // Reading two values even when they are discarded keeps the reader aligned with
                // write, which sends two values in both of its branches.
                this.readBlank();
                this.readBlank();
            }

            else
            {

                MultiLevelIdentifierComponent.TheirLevel1 = TalbeRix.NetworkingGlobals.packetReader.ReadInt32();
                MultiLevelIdentifierComponent.TheirLevel2 = TalbeRix.NetworkingGlobals.packetReader.ReadInt32();

            }
        }

        private void readBlank()
        {
            TalbeRix.NetworkingGlobals.packetReader.ReadInt32();
        }

        private void writeBlank()
        {
            // The literal 0 is an int, so this writes four bytes, matching the ReadInt32 in
            // readBlank.
            TalbeRix.NetworkingGlobals.packetWriter.Write(0);
        }

        private void getLevelIndicators()
        {
            this._ourLevelIndicator1 = TorqueObjectDatabase.Instance.FindObject("ourLevelIndicator1") as T2DAnimatedSprite;
            this._ourLevelIndicator2 = TorqueObjectDatabase.Instance.FindObject("ourLevelIndicator2") as T2DAnimatedSprite;
            this._theirLevelIndicator1 = TorqueObjectDatabase.Instance.FindObject("theirLevelIndicator1") as T2DAnimatedSprite;
            this._theirLevelIndicator2 = TorqueObjectDatabase.Instance.FindObject("theirLevelIndicator2") as T2DAnimatedSprite;
        }

        public void write()
        {

            if (this._ourLevelIndicator1 == null)
            {
                this.getLevelIndicators();

                if (this._ourLevelIndicator1 == null)
                {
                    this.writeBlank();
                    this.writeBlank();
                    return;
                }
            }

            TalbeRix.NetworkingGlobals.packetWriter.Write(MultiLevelIdentifierComponent.OurLevel1);
            TalbeRix.NetworkingGlobals.packetWriter.Write(MultiLevelIdentifierComponent.OurLevel2);
        }


        public void kill()
        {
            _instance = null;
        }
    }
}
