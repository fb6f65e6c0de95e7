// Stand-in for XNA's Microsoft.Xna.Framework.Net (not in MonoGame): a System Link session that lives in
// this process. Find lists the sessions created here, Join adds the joining machine's gamers, SendData
// reaches every gamer of the session, the sender included (as XNA loops a broadcast back), and
// PacketReader/PacketWriter really encode. Safe for a worker thread that sends and receives.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { SystemLink }

    public enum NetworkSessionState { Lobby, Playing }

    /// <summary>Delivery within one process is always reliable and in order.</summary>
    public enum SendDataOptions { ReliableInOrder = 3 }

    /// <summary>Session and search properties; the game passes none.</summary>
    public class NetworkSessionProperties { }

    /// <summary>One machine's view of a session; the machines of one session share a Link.</summary>
    public class NetworkSession
    {
        internal class Link
        {
            public NetworkSessionType Type;
            public int MaxGamers, PrivateSlots;
            public NetworkSessionState State = NetworkSessionState.Lobby;
            public readonly List<NetworkSession> Machines = new List<NetworkSession>();
            public readonly List<SignedInGamer> Profiles = new List<SignedInGamer>();
            public readonly HashSet<SignedInGamer> Ready = new HashSet<SignedInGamer>();
        }

        internal static readonly object sync = new object();   // guards every link, gamer list and packet queue
        static readonly List<Link> links = new List<Link>();    // newest first

        internal readonly Link link;
        readonly List<NetworkGamer> all = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> local = new List<LocalNetworkGamer>();
        readonly List<NetworkGamer> joined = new List<NetworkGamer>();   // GamerJoined still to raise

        // Called under sync: this machine's free signed-in profiles enter the session as its local gamers.
        NetworkSession(Link link, bool isHost, int maxLocalGamers)
        {
            this.link = link;
            IsHost = isHost;
            AllGamers = new GamerCollection<NetworkGamer>(all);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(local);
            List<SignedInGamer> mine = FreeProfiles(link).Take(Math.Min(maxLocalGamers, link.MaxGamers - link.Profiles.Count)).ToList();
            if (mine.Count == 0) throw new InvalidOperationException("No signed-in gamer can enter this session.");
            foreach (SignedInGamer profile in link.Profiles) Add(new NetworkGamer(profile, this));
            link.Machines.Add(this);
            foreach (SignedInGamer profile in mine)
            {
                link.Profiles.Add(profile);
                foreach (NetworkSession machine in link.Machines)
                    machine.Add(machine == this ? new LocalNetworkGamer(profile, this) : new NetworkGamer(profile, machine));
            }
        }

        void Add(NetworkGamer gamer)
        {
            all.Add(gamer);
            joined.Add(gamer);
            if (gamer is LocalNetworkGamer) local.Add((LocalNetworkGamer)gamer);
        }

        static IEnumerable<SignedInGamer> FreeProfiles(Link link)
        {
            return Gamer.SignedInGamers.Where(p => !link.Profiles.Contains(p));
        }

        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            lock (sync)
            {
                Link link = new Link { Type = sessionType, MaxGamers = maxGamers, PrivateSlots = privateGamerSlots };
                NetworkSession session = new NetworkSession(link, true, maxLocalGamers);
                links.Insert(0, link);
                return session;
            }
        }

        /// <summary>The sessions of this process that have a public slot and a signed-in gamer to fill it.</summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers,
            NetworkSessionProperties searchProperties)
        {
            lock (sync)
                return new AvailableNetworkSessionCollection(links.Where(l => l.Type == sessionType
                    && (l.State == NetworkSessionState.Lobby || l.Machines[0].AllowJoinInProgress)
                    && l.Profiles.Count < l.MaxGamers - l.PrivateSlots && FreeProfiles(l).Any())
                    .Select(l => new AvailableNetworkSession(l, maxLocalGamers)).ToList());
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            lock (sync)
                return new NetworkSession(availableSession.link, false, availableSession.maxLocalGamers);
        }

        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public bool IsHost { get; private set; }
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        public event EventHandler<GamerJoinedEventArgs> GamerJoined;

        public bool IsEveryoneReady
        {
            get { lock (sync) return link.Profiles.All(link.Ready.Contains); }
        }

        public NetworkSessionState SessionState
        {
            get { lock (sync) return link.State; }
        }

        public void StartGame()
        {
            lock (sync)
            {
                if (!IsHost || link.State != NetworkSessionState.Lobby)
                    throw new InvalidOperationException("Only the host starts the game, from the lobby.");
                link.State = NetworkSessionState.Playing;
            }
        }

        /// <summary>This machine leaves the session; once the host has left, no search finds it (the lobbies and the
        /// finish screen call it on Back, the match worker when the other machine falls silent, the tests end their
        /// sessions with it).</summary>
        public void Dispose()
        {
            lock (sync)
            {
                link.Machines.Remove(this);
                if (IsHost || link.Machines.Count == 0) links.Remove(link);
            }
        }

        /// <summary>Packets are delivered as they are sent; Update raises the GamerJoined events.</summary>
        public void Update()
        {
            NetworkGamer[] news;
            lock (sync)
            {
                news = joined.ToArray();
                joined.Clear();
            }
            foreach (NetworkGamer gamer in news)
                if (GamerJoined != null) GamerJoined(this, new GamerJoinedEventArgs(gamer));
        }
    }

    public class AvailableNetworkSession
    {
        internal readonly NetworkSession.Link link;
        internal readonly int maxLocalGamers;

        internal AvailableNetworkSession(NetworkSession.Link link, int maxLocalGamers)
        {
            this.link = link;
            this.maxLocalGamers = maxLocalGamers;
        }
    }

    /// <summary>Holds nothing to release: Dispose only ends the search.</summary>
    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(List<AvailableNetworkSession> list) : base(list) { }
        public void Dispose() { }
    }

    /// <summary>A gamer as one machine sees it; the profile is its identity on every machine.</summary>
    public class NetworkGamer : Gamer
    {
        internal readonly SignedInGamer profile;
        internal readonly NetworkSession session;

        internal NetworkGamer(SignedInGamer profile, NetworkSession session) : base(profile.Gamertag)
        {
            this.profile = profile;
            this.session = session;
        }

        public bool IsLocal { get { return this is LocalNetworkGamer; } }

        public bool IsReady
        {
            get { lock (NetworkSession.sync) return session.link.Ready.Contains(profile); }
            set
            {
                if (!IsLocal) throw new InvalidOperationException("Only a local gamer's readiness can be set.");
                lock (NetworkSession.sync)
                    if (value) session.link.Ready.Add(profile); else session.link.Ready.Remove(profile);
            }
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly Queue<KeyValuePair<SignedInGamer, byte[]>> inbox = new Queue<KeyValuePair<SignedInGamer, byte[]>>();

        internal LocalNetworkGamer(SignedInGamer profile, NetworkSession session) : base(profile, session) { }

        public bool IsDataAvailable
        {
            get { lock (NetworkSession.sync) return inbox.Count > 0; }
        }

        /// <summary>Sends the writer's bytes to every gamer of the session, this one included, and empties it.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] bytes = data.Take();
            lock (NetworkSession.sync)
                foreach (NetworkSession machine in session.link.Machines)
                    foreach (LocalNetworkGamer gamer in machine.LocalGamers)
                        gamer.inbox.Enqueue(new KeyValuePair<SignedInGamer, byte[]>(profile, bytes));
        }

        /// <summary>Loads the oldest packet into the reader; sender is the gamer who sent it, as this machine sees it.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<SignedInGamer, byte[]> packet;
            lock (NetworkSession.sync)
            {
                if (inbox.Count == 0) throw new InvalidOperationException("No packet is waiting.");
                packet = inbox.Dequeue();
                sender = session.AllGamers.First(g => g.profile == packet.Key);
            }
            data.Load(packet.Value);
            return packet.Value.Length;
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    /// <summary>Reads one received packet: the BinaryReader primitives plus Vector2.</summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public Vector2 ReadVector2()
        {
            float x = ReadSingle();
            return new Vector2(x, ReadSingle());
        }

        internal void Load(byte[] bytes)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
        }
    }

    /// <summary>Builds one packet: the BinaryWriter primitives plus Vector2.</summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }

        internal byte[] Take()
        {
            Flush();
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }
}
