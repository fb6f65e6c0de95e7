/*
 * Lists the named scenes that the program can refer to.
 */
namespace TalbeRix.Globals
{
  public class SceneNames
  {
    public enum EnumeratedScenes
    {
      iceLevel1,
      AlienShipTester
    };

    public SceneNames()
    {

    }
  }
}
