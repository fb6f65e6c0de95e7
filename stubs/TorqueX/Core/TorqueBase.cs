// Stand-in for the Torque X engine: base of every named engine object, and the folder that GUI controls live in.
using System;

namespace GarageGames.Torque.Core
{
    public partial class TorqueBase
    {
        /// <summary>Empty for an unnamed object (GhostBackground reads Name.IndexOf of every scene object).</summary>
        public virtual string Name { get; set; } = "";
    }

    public partial class TorqueFolder : TorqueObject
    {
    }
}
