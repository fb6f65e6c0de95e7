/*
 * Shows the current pass key as in-scene text in the campaign view. The view and text are set
 * before base registration, so the first layout uses them.
 */
using GarageGames.Torque.Core;
using Lordato.Utils;

namespace Lordato.GUI
{
    [TorqueXmlSchemaType()]
    public class PassKeyDisplay : InSceneTextElement
    {

        protected override bool _OnRegister(TorqueObject owner)
        {
            currentView = CampaignView.Instance;
            Text = PassKeyCryption.CurrentPassKey;
            if (!base._OnRegister(owner))
                return false;

            return true;
        }
    }
}
