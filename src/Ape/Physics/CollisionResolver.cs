/*
 * Resolves a contact between two particles: the separation vector (normal times depth) is split
 * between them in inverse proportion to mass, new normal velocities come from a one-dimensional
 * collision formula with combined elasticity, and tangential velocity is scaled by a friction
 * factor. Each particle then receives its share through resolveCollision. Spring-constraint
 * particles are called even when fixed and are also passed the other particle; other fixed
 * particles are skipped.
 */
using Microsoft.Xna.Framework;

namespace Ape.Physics {
    public class CollisionResolver {
        //http://www.gamasutra.com/features/19991216/rule_furtherreading_05.htm
        public static void resolveParticleParticle( AbstractParticle pa, AbstractParticle pb, Vector2 normal, float depth ) {
            //move particle A and B away from each other here
            //according to the mass of the shape (ma and mb)
            Vector2 mtd = (normal * depth);
            float e = pa.Elasticity + pb.Elasticity;
            // Combined friction is turned into the fraction of tangential velocity kept and
            // clamped to 0..1; frictions 0.3 and 0.4 keep 0.3 of it.
            float friction = 1f - (pa.Friction + pb.Friction);
            if (friction > 1) {
                friction = 1;
            } else if ( friction < 0) {
                friction = 0;
            }
            // A fixed particle counts as mass 100000, so it takes almost none of the separation
            // and barely changes the other's velocity formula.
            float ma = pa.IsFixed ? 100000 : pa.Mass;
            float mb = pb.IsFixed ? 100000 : pb.Mass;
            float tm = ma + mb;

            Collision cA = pa.getComponents(normal);// velocity of A;
            Collision cB = pb.getComponents(normal);// velocity of B;

            // With ma = mb = 1 and e = 1, vAn = (2·vBn + 0·vAn)/2 = vBn, so equal masses swap
            // normal velocities.
            Vector2 vAn = (cB.vn * ((e + 1) * mb) + cA.vn * (ma - e * mb)) / tm;
            Vector2 vBn = (cA.vn * ((e + 1) * ma) + cB.vn * (mb - e * ma)) / tm;
            cA.vt = cA.vt * friction;
            cB.vt = cB.vt * friction;
            
            // Now apply the collision response

            Vector2 mtdA = mtd * (mb / tm);
            // B's share is negated so the two particles are pushed in opposite directions along
            // the normal.
            Vector2 mtdB = mtd * -(ma / tm);
            if (pa is SpringConstraintParticle) {
                (pa as SpringConstraintParticle).resolveCollision( mtdA, vAn + cA.vt, normal, depth, -1, pb );
            }
            else if ( !pa.IsFixed ) pa.resolveCollision(mtdA, vAn + cA.vt, normal, depth, -1);
            if (pb is SpringConstraintParticle) {
                (pb as SpringConstraintParticle).resolveCollision( mtdB, vBn + cB.vt, normal, depth, 1, pa );
            }
            else if (!pb.IsFixed) pb.resolveCollision(mtdB, vBn + cB.vt, normal, depth, 1);
        }

    }
}
