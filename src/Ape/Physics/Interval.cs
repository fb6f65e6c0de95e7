/*
 * Stores a float range as a public, mutable min and max pair.
 */
namespace Ape.Physics
{
    public class Interval
    {
        public float min;
        public float max;

        /// <summary>
        /// Leaves both min and max at 0.
        /// </summary>
        public Interval()
        {
        }

        public Interval(float _min, float _max)
        {
            min = _min;
            max = _max;
        }
    }
}
