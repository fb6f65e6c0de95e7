// Stand-in for the Torque X engine: base of every named engine object, and the folder that GUI controls live in.
using System;

namespace GarageGames.Torque.Core
{
    public partial class TorqueBase
    {
        public virtual string Name { get; set; }
    }

    public partial class TorqueFolder : TorqueObject
    {
    }
}
