// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (not in MonoGame): local sign-in profiles
// per pad and the Guide. The copy is unpaid, so Guide.IsTrialMode is true; only the tests may switch it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>Pumps the gamer services in XNA; sign-in here completes at once, so it has nothing to do.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(List<T> list) : base(list) { }
    }

    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(List<SignedInGamer> list) : base(list) { }
    }

    public abstract class Gamer
    {
        internal static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(signedIn);

        internal Gamer(string gamertag) { Gamertag = gamertag; }

        public string Gamertag { get; private set; }

        /// <summary>The profiles signed in on this machine, in pad order.</summary>
        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex playerIndex) : base(gamertag) { PlayerIndex = playerIndex; }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsGuest { get { return false; } }

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        /// <summary>Signs a local profile in on the given pad: the gamertag is the GAMERTAG environment
        /// variable (default "Player"), with the pad number after it on pads Two to Four.</summary>
        internal static void SignIn(PlayerIndex pad)
        {
            string tag = Environment.GetEnvironmentVariable("GAMERTAG");
            if (string.IsNullOrEmpty(tag)) tag = "Player";
            if (pad != PlayerIndex.One) tag += " " + ((int)pad + 1);
            SignedInGamer gamer = new SignedInGamer(tag, pad);
            signedIn.Add(gamer);
            signedIn.Sort((a, b) => a.PlayerIndex.CompareTo(b.PlayerIndex));
            if (SignedIn != null) SignedIn(null, new SignedInEventArgs(gamer));
        }

        /// <summary>What a player does from the dashboard; here only the tests call it.</summary>
        internal static void SignOut(PlayerIndex pad)
        {
            SignedInGamer gamer = signedIn.Find(g => g.PlayerIndex == pad);
            if (gamer == null) return;
            signedIn.Remove(gamer);
            if (SignedOut != null) SignedOut(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public static class Guide
    {
        /// <summary>Always true for this unpaid copy; the setter is internal, for the tests only.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>No Guide overlay is shown here; the setter is internal, for the tests to open and close it.</summary>
        public static bool IsVisible { get; internal set; }

        /// <summary>Signs one local profile in on the first free pad (none when all four are taken).</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (PlayerIndex pad = PlayerIndex.One; pad <= PlayerIndex.Four; pad++)
                if (!Gamer.signedIn.Exists(g => g.PlayerIndex == pad))
                {
                    SignedInGamer.SignIn(pad);
                    return;
                }
        }

        /// <summary>There is no Marketplace: opens nothing and changes nothing.</summary>
        public static void ShowMarketplace(PlayerIndex player) { }
    }
}
