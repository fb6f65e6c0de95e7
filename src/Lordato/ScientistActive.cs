/*
 * Gives the possessed piece a one-shot power that places a black hole. When the component
 * registers, it plays one of two voice lines and raises the possession and prompt events. Pressing
 * A during a game clones the BlackHole sprite template, spends one usable power, counts it in
 * Stats.BlackHoles, moves the clone to the owner's position and releases control. Outside a game,
 * A only releases control.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using StarterGame2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lordato.Dialog;
using Lordato.Campaign;
using Lordato.Globals;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class ScientistActive : ActiveAbility
    {        
        // Per-object data.    
        T2DAnimatedSprite _blackHole;

        #region Constructor/Render

        [TorqueXmlSchemaType]
        public T2DAnimatedSprite BlackHole
        {
            get { return _blackHole; }
            set 
            { 
                _blackHole = value;
            }
        }

        #endregion

        #region Tick Processing

        public override void ProcessTick(Move move, float dt)
        {
            base.ProcessTick(move, dt);
        }

        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            ScientistActive cloneObject = obj as ScientistActive;
            // The template reference is passed on as it is, so every clone spawns black holes from
            // the same sprite.
            cloneObject.BlackHole = this.BlackHole;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Fails when the base refuses or the owner is not a scene object, because the black
            // hole is placed at SceneObject.Position.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }
            
            if(TorqueUtil.GetFastRandomInt(0,2) == 1)
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("scientist", "Scientist 7"));
            else
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("scientist", "Scientist 8"));

            EventRouter.Instance.update(ActiveAbilityPosses);
            EventRouter.Instance.update("ScientistPrompt");
            return true;
        }

        public override void selectA()
        {
            if (!LordatoGlobals.PlayingGame)
            {
                onUnPosses();

                return;
            }

            LordatoGlobals.Stats.BlackHoles++;

            T2DAnimatedSprite blackholeClone = this._blackHole.Clone() as T2DAnimatedSprite;
            RequirementComponent.Instance.NumPowersYouCanUse -= 1;

            // The clone is registered first and only afterwards moved to the owner's position.
            TorqueObjectDatabase.Instance.Register(blackholeClone);
            blackholeClone.Position = this.SceneObject.Position;
            onUnPosses();
            if (TorqueUtil.GetFastRandomInt(0, 2) == 1)
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("scientist", "Scientist 9"));
            else
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("scientist", "Scientist 10"));
            // JohnActive raises the same requirement event, so either power counts toward it.
            EventRouter.Instance.update(SpecialRequirmentComponent.Requirement.JohnOrSciAbility.ToString());
        }
    }
}
