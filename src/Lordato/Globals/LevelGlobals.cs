/*
 * Declares delegate types for load callbacks with no argument or one string argument.
 */
namespace Lordato.Globals
{
    public class LevelGlobals
    {
        public delegate void loadDelegate();
        public delegate void loadDelegateParam(string param);
    }
}
