/*
 * Shows the name of one passive ability of the current main avatar as on-screen text over a hidden
 * scene object. Registration builds a label table keyed by character name plus ability number,
 * creates the GUI text in the campaign view and subscribes to the RoundStarted event. Each time
 * that event fires, roundStarted reads the main avatar's name, lays the text out over the object
 * and looks up its label. PassiveAbilityEnum must be set before registration, because the ability
 * number is fixed then.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GUI;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.T2D;
using TalbeRix.Utils;
using Lordato.Globals;
using static Lordato.Globals.Characters;

namespace Lordato
{
    [TorqueXmlSchemaType()]
    public class PassiveAbilityDescription : TorqueComponent, ITickObject
    {
        private int _score = 0;
        private GUIText _scoreText = null;
        private string abilityNumber = "1";

        private CharacterNames _currentChar = CharacterNames.None;
        private Dictionary<string, string> _abilityNames = new Dictionary<string, string>();

        /// <summary>
        /// This is a shortcut to getting to the owning T2DSceneObject (our entity.)
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public enum PassiveAbility
        {
            FirstAbility,
            SecondAbility
        }

        private PassiveAbility _passiveAbility;
        public PassiveAbility PassiveAbilityEnum
        {
            get { return _passiveAbility; }
            set { _passiveAbility = value; }
        }

        public virtual void ProcessTick(Move move, float dt)
        {

        }

        public virtual void InterpolateTick(float k)
        {

        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            PassiveAbilityDescription ourObj = obj as PassiveAbilityDescription;
            ourObj.PassiveAbilityEnum = PassiveAbilityEnum;
        }

        /// <summary>
        /// The key is the character name followed by "1" or "2": Cassandra with the second ability
        /// gives "Cassandra2", shown as "High Bounce". A name missing from the table, such as None,
        /// makes the dictionary lookup throw KeyNotFoundException.
        /// </summary>
        public void roundStarted()
        {
            _currentChar = MainAvatar.Instance.MainAvatarName;
            // Size and position are refreshed each round, with the position moved by half the size
            // to the object's top-left corner.
            _scoreText.Size =  CampaignView.Instance.toScreenSize(SceneObject.Size);
            _scoreText.Position = CampaignView.Instance.toScreenCoordinates(SceneObject.Position - (SceneObject.Size / 2.0f));
            _scoreText.Text = _abilityNames[_currentChar.ToString() + abilityNumber];
            CampaignView.Instance.PushObjectToBack(_scoreText);
            
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            _currentChar = CharacterNames.None;
            _abilityNames.Add("Gertrude1", "High Friction");
            _abilityNames.Add("Gertrude2", "Low Bounce");
            _abilityNames.Add("Cassandra1", "Med Friction");
            _abilityNames.Add("Cassandra2", "High Bounce");
            _abilityNames.Add("Steve1", "Med Friction");
            _abilityNames.Add("Steve2", "Low Bounce");
            _abilityNames.Add("John1", "Med Friction");
            _abilityNames.Add("John2", "Med Bounce");
            _abilityNames.Add("Scientist1", "High Bounce");
            _abilityNames.Add("Scientist2", "Low Gravity");
            _abilityNames.Add("CaptiveZero1", "Low Bounce");
            _abilityNames.Add("CaptiveZero2", "Low Gravity");

            // Only SecondAbility changes the suffix; any other value keeps the default "1".
            if (_passiveAbility == PassiveAbility.SecondAbility)
            {
                abilityNumber = "2";
            }
            // The handler is removed again in _OnUnregister.
            EventRouter.Instance.add("RoundStarted", roundStarted);
            SceneObject.Visible = false;


            _scoreText = new GUIText();
            GUITextStyle newTextStyle = new GUITextStyle();
            // The font is sized so that "Medium Friction" fits the object's screen size; every
            // label in the table is no longer than this sample.
            newTextStyle.FontType = "data\\font\\BankGothic" + Utils.FontUtils.getBestFont(CampaignView.Instance.toScreenSize(SceneObject.Size), "Medium Friction");
            newTextStyle.TextColor[CustomColor.ColorBase] = Microsoft.Xna.Framework.Color.Black;
            newTextStyle.SizeToText = false;
            newTextStyle.Alignment = TextAlignment.JustifyLeft;
            _scoreText.Style = newTextStyle;
            _scoreText.Folder = CampaignView.Instance;
            (_scoreText).Position = CampaignView.Instance.toScreenCoordinates(SceneObject.Position);
            (_scoreText).Visible = true;
            CampaignView.Instance.PushObjectToBack(_scoreText);

            return true;
        }
        protected override void _OnUnregister()
        {
            // Moving the text into an empty folder removes it from the campaign view before the
            // event handler is dropped.
            _scoreText.Folder = new TorqueFolder();
            EventRouter.Instance.remove("RoundStarted", roundStarted);
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

    }
}
