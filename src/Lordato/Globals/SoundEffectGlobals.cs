/*
 * Holds string constants for the effects sound category and three effect cue names.
 */
namespace Lordato.Globals
{
    public class SoundEffectGlobals
    {
        public const string Catagory = "effects";
        public const string Select = "Select";
        public const string PieceSelect = "PieceSelect";
        public const string MenuSelect = "MenuMove";
    }
}
