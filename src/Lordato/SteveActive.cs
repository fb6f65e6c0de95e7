/*
 * Steve's ability: on registration it plays one randomly chosen voice line and posts the possess
 * and prompt events, and pressing A detonates a blast. The blast spends one use from the
 * requirement component, counts in the stats, spawns a clone of the explosion sprite, shakes the
 * camera and pushes every physical piece, core or obstacle with an impulse that falls off with
 * distance. It then plays a second random line, reports the requirement event and unpossesses
 * through the base class, which deletes Steve's object.
 */
using System.Xml.Serialization;
using Lordato.Dialog;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using StarterGame2D;
using Lordato.Globals;
using Lordato.Campaign;
using GarageGames.Torque.FarseerEngine;
using SaveTheCore;
using GarageGames.Torque.Util;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class SteveActive : ActiveAbility
    {
        /// <summary>
        /// Template sprite cloned for each blast, set from XML through ExplosionSprite.
        /// </summary>
        private T2DAnimatedSprite _explosion;

        private T2DAnimatedSprite _explosionNormal;

        [TorqueXmlSchemaType]
        public T2DAnimatedSprite ExplosionSprite
        {
            get { return _explosion; }
            set { _explosion = value; }
        }

        [TorqueXmlSchemaType]
        public T2DAnimatedSprite ExplosionNormalSprite
        {
            get { return _explosionNormal; }
            set { _explosionNormal = value; }
        }

        public override void ProcessTick(Move move, float dt)
        {
            base.ProcessTick(move, dt);
        }

        /// <summary>
        /// Assigns the same two sprite references to the clone, so every clone shares one set of
        /// templates.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            SteveActive cloneObject = obj as SteveActive;
            cloneObject.ExplosionSprite = ExplosionSprite;
            cloneObject.ExplosionNormalSprite = ExplosionNormalSprite;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!(base._OnRegister(owner) && (owner is T2DSceneObject)))
                return false;

            // Weighted pick: values below 40 play "Steve 8", 40 to 89 "Steve 9", 90 to 93 the
            // first setup line, and 94, 95 and anything higher one each of the other three, so the
            // two common lines dominate.
            int random = TorqueUtil.GetFastRandomInt(0, 97);
            if (random < 40)
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve 8"));
            }
            else if (random < 90)
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve 9"));
            }
            else if (random < 94)
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve_Setup_1_a"));
            }
            else if (random < 95)
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve_Setup_2_a"));
            }
            else if (random < 96)
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve_Setup_1_b"));
            }
            else
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve_Setup_2_b"));
            }


            EventRouter.Instance.update(ActiveAbilityPosses);
            EventRouter.Instance.update("StevePrompt");

            return true;
        }

        public override void selectA()
        {
            // Outside play the ability just ends, without spending a use or triggering the blast.
            if (LordatoGlobals.PlayingGame == false)
            {
                onUnPosses();
                return;
            }

            RequirementComponent.Instance.NumPowersYouCanUse -= 1;

            LordatoGlobals.Stats.Explosions++;

            // Each blast is a fresh clone of the template, registered with the object database and
            // placed at Steve's current position.
            T2DAnimatedSprite dude = _explosion.Clone() as T2DAnimatedSprite;
            TorqueObjectDatabase.Instance.Register(dude);
            dude.Position = SceneObject.Position;
            (LevelView.Instance.Camera as T2DSceneCamera).StartShake(2.0f, 1.5f);

            System.Collections.Generic.List<T2DSceneObject> sceneObjects = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>();
            foreach (T2DSceneObject o in sceneObjects)
            {
                FSBodyComponent bodyI = o.Components.FindComponent<FSBodyComponent>();
                CorePieceComponent coreI = o.Components.FindComponent<CorePieceComponent>();
                ControllablePiece piece = o.Components.FindComponent<ControllablePiece>();
                ObsticlePieceComponent obsticle = o.Components.FindComponent<ObsticlePieceComponent>();
                // Only objects carrying a controllable piece, core or obstacle component count,
                // and of those only non-template ones with a physics body get pushed.
                if ((piece != null) || (coreI != null) || (obsticle != null))
                {
                    if ((bodyI != null) && (o.IsTemplate == false))
                    {
                        float distance = Vector2.Distance(SceneObject.Position, o.Position);

                        // Distances under 10 are raised to 10, capping the impulse at 1000 / 10 =
                        // 100; an object 50 units away gets 20 and one at 200 gets 5.
                        if (distance < 10.0f)
                        {
                            distance = 10.0f;
                        }

                        // The push direction is derived from the angle between Steve's position
                        // and the object's, turned back into a vector.
                        float angle = T2DVectorUtil.AngleFromTarget(SceneObject.Position, o.Position);

                        Vector2 dir = T2DVectorUtil.VectorFromAngle(angle);

                        bodyI.ApplyImpulse(dir * (1000.0f / distance));
                    }
                }
            }

            // Same weighting as on registration over a narrower range: below 40 and 40 to 89 pick
            // the two common lines, 90, 91 and 92 one final line each, and anything higher the
            // last.
            int random = TorqueUtil.GetFastRandomInt(0, 93);
            if (random < 40)
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve 10"));
            }
            else if (random < 90)
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve 11"));
            }
            else if (random < 91)
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve_Final_1_a"));
            }
            else if (random < 92)
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve_Final_2_a"));
            }
            else if (random < 93)
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve_Final_1_b"));
            }
            else
            {
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("steve", "Steve_Final_2_b"));
            }

            // Reports the shared Cass-or-Steve requirement before onUnPosses deletes this object
            // and returns control to the controller.
            EventRouter.Instance.update(SpecialRequirmentComponent.Requirement.CassOrSteveAbility.ToString());
            onUnPosses();
        }
    }
}
