/*
 * Declares `TurretManager` with only an empty parameterless constructor; it holds no state and
 * defines no behavior.
 */
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;

using TalbeRix.Globals;
using TalbeRix.Utils;

using Ape.Physics;

using Lordato;

namespace TalbeRix.Managers.Aliens
{
    public class TurretManager
    {
        public TurretManager()
        {

        }
    }
}
