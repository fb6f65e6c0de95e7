/*
 * Gives the possessed piece a one-shot punch. Pressing A clones a fist template at the screen edge
 * on the side the piece is on, at the piece's height, and then deletes the piece. When the
 * component registers, it plays one of two voice lines and raises the possession and prompt
 * events. The static FistCollision handler is exposed for the fist templates and cuts a fist's
 * remaining life once it hits something. Each use spends one usable power and increments
 * Stats.BottleCaps.
 */
using System;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.FarseerEngine;
using Microsoft.Xna.Framework;
using Lordato.Dialog;
using GarageGames.Torque.Util;
using Lordato.Campaign;
using Lordato.Globals;

namespace Lordato
{
    [TorqueXmlSchemaType]
    public class JohnActive : ActiveAbility
    {
        // Per-object data.    
        T2DSceneObject _leftTemplate, _rightTemplate;

        /// <summary>
        /// Static, so a single handler is shared by every fist and can be set from XML through the
        /// property below.
        /// </summary>
        static CollisionEventHandler _onCollisionDelegate = new CollisionEventHandler(FistCollision);

        [TorqueXmlSchemaType]
        public static CollisionEventHandler OnCollisionDelegateFistCollision
        {
            get { return _onCollisionDelegate; }
            set { _onCollisionDelegate = value; }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;
            if (TorqueUtil.GetFastRandomInt(0, 2) == 1)
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("john", "John 8"));
            else
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("john", "John 9"));

            EventRouter.Instance.update(ActiveAbilityPosses);
            EventRouter.Instance.update("JohnPrompt");
            return true;
        }

        /// <summary>
        /// Only geometry1's owner has its lifetime cut to half a second, and an owner without a
        /// LifetimeComponent is left alone; returning true lets the contact go ahead.
        /// </summary>
        public static bool FistCollision(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            //shorten the lifetime of the fist after collision, faster breakdown effect
            LifetimeComponent l = geometry1.Owner.Components.FindComponent<LifetimeComponent>();
            if (l != null)
                l.LifeTime = .5f;

            return true;
        }

        [TorqueXmlSchemaType]
        //pair of templates to be created by John
        public T2DSceneObject RightFistTemplate
        {
            get { return _rightTemplate; }
            set { _rightTemplate = value; }
        }

        [TorqueXmlSchemaType]
        public T2DSceneObject LeftFistTemplate
        {
            get { return _leftTemplate; }
            set { _leftTemplate = value; }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            JohnActive cloneObject = obj as JohnActive;
            cloneObject.RightFistTemplate = RightFistTemplate;
            cloneObject.LeftFistTemplate = LeftFistTemplate;
        }

        public override void ProcessTick(Move move, float dt)
        {
            base.ProcessTick(move, dt);
        }

        public override void selectA()
        {
            if (!LordatoGlobals.PlayingGame)
            {
                onUnPosses();

                return;
            }

            // The right fist at the right edge is the default; a piece left of X = 0 gets the left
            // fist at the negated limit. For example, with PieceWorldLimitMax.X = 100 and the
            // piece at (-30, 20), the left fist spawns at (-100, 20).
            T2DSceneObject fistTemplateUsed = _rightTemplate;
            float xOffset = LordatoGlobals.PieceWorldLimitMax.X;
            if (this.SceneObject.Position.X < 0)
            {
                xOffset *= -1;
                fistTemplateUsed = _leftTemplate;
            }
            RequirementComponent.Instance.NumPowersYouCanUse -= 1;

            LordatoGlobals.Stats.BottleCaps++;

            T2DSceneObject cloned = fistTemplateUsed.Clone() as T2DSceneObject;

            FSBodyComponent b = cloned.Components.FindComponent<FSBodyComponent>();
            // The clone's speed limit is lifted so the fist's body is not capped while it travels.
            b.SpeedLimit = false;

            cloned.Position = new Vector2(xOffset, this.SceneObject.Position.Y);
            TorqueObjectDatabase.Instance.Register(cloned);

            // The possessed piece itself is deleted once the fist has been launched.
            this.SceneObject.MarkForDelete = true;

            if (TorqueUtil.GetFastRandomInt(0, 2) == 1)
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("john", "John 10"));
            else
                DialogSnippetPlayer.Instance.playingSoundCue(SoundManager.Instance.PlaySound("john", "John 11"));
            // ScientistActive raises the same requirement event, so either power counts toward it.
            EventRouter.Instance.update(SpecialRequirmentComponent.Requirement.JohnOrSciAbility.ToString());
            onUnPosses();
        }

    }
}
