/*
 * Holds the enum of spawnable templates, whose only member is TurretFeet.
 */
namespace TalbeRix
{
    namespace Globals
    {
        public class SpawnObjects
        {
            public enum SpawnableTemplate { TurretFeet  }
        }
    }
}
