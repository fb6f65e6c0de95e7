/*
 * Lists the four pause menu functions: Dialog, Save, Missions and Inventory.
 */
namespace TalbeRix.Globals
{
    public class PauseConstants
    {
        public enum pauseFunctions { Dialog, Save, Missions, Inventory };
    }
}
