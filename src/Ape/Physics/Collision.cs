/*
 * Holds two vectors, vn and vt; both stay zero unless they are given to the two-argument
 * constructor.
 */
using Lordato;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Ape.Physics
{
    public class Collision
    {
        public Collision()
        {
        }
        public Collision(Vector2 _vn, Vector2 _vt)
        {
            vn = _vn;
            vt = _vt;
        }

        public Vector2 vn = Vector2.Zero, vt = Vector2.Zero;
    }
}
