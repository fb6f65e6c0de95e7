/*
 * Shows one shared prompt sprite with the animation frame for whichever character prompt event
 * fires, and hides it when none should show. Registration records the owner's starting position,
 * subscribes one show handler per prompt event plus a hide handler for "ActiveUnposses", and then
 * hides the sprite at once. Every show handler sets a frame, moves the sprite back to the recorded
 * position and makes it visible. Hiding clears visibility and parks the sprite at the shared
 * off-screen point. Unregistering removes the same six handlers, and the tick methods do nothing.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using Microsoft.Xna.Framework;

namespace Lordato.GUI
{
    [TorqueXmlSchemaType]
    public class AbilityPromptComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Yields null when the owner is not a T2DSceneObject; _OnRegister rejects such owners, so
        /// the handlers below can use it.
        /// </summary>
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        /// <summary>
        /// These event names are keys for EventRouter; each one is paired with one show handler in
        /// _OnRegister and removed in _OnUnregister.
        /// </summary>
        public const string StevePrompt = "StevePrompt";
        public const string CassPrompt = "CassPrompt";
        public const string JohnPrompt = "JohnPrompt";
        public const string ZeroPrompt = "ZeroPrompt";
        public const string ScientistPrompt = "ScientistPrompt";

        /// <summary>
        /// Captured in _OnRegister before hide() moves the object away, so each show handler can
        /// put the sprite back where the scene placed it.
        /// </summary>
        Vector2 originalPosition;

        #region ITickObject implementation

        public virtual void ProcessTick(Move move, float dt)
        {

        }

        public virtual void InterpolateTick(float k)
        {

        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion

        /// <summary>
        /// The frames are John 0, Cass 1, Scientist 2, Steve 3 and Zero 4, and the owner must be a
        /// T2DAnimatedSprite for the frame call to reach a sprite.
        /// </summary>
        public void stevePrompt() {
            (SceneObject as T2DAnimatedSprite).SetAnimationFrame(3);
            SceneObject.Position = originalPosition;
            SceneObject.Visible = true;
        }

        public void cassPrompt() {
            (SceneObject as T2DAnimatedSprite).SetAnimationFrame(1);
            SceneObject.Position = originalPosition;
            SceneObject.Visible = true;
        }

        public void zeroPrompt() {
            (SceneObject as T2DAnimatedSprite).SetAnimationFrame(4);
            SceneObject.Position = originalPosition;
            SceneObject.Visible = true;
        }

        public void scientistPrompt() {
            (SceneObject as T2DAnimatedSprite).SetAnimationFrame(2);
            SceneObject.Position = originalPosition;
            SceneObject.Visible = true;
        }

        public void johnPrompt() {
            (SceneObject as T2DAnimatedSprite).SetAnimationFrame(0);
            SceneObject.Position = originalPosition;
            SceneObject.Visible = true;
        }

        /// <summary>
        /// Off-screen placement goes with invisibility, so a hidden prompt is both undrawn and out
        /// of view.
        /// </summary>
        public void hide() {
            SceneObject.Visible = false;
            SceneObject.Position = Globals.LordatoGlobals.offScreen;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;

            // This read must come before hide() below, which overwrites Position with the
            // off-screen point.
            originalPosition = SceneObject.Position;

            EventRouter.Instance.add(StevePrompt, this.stevePrompt);
            EventRouter.Instance.add(JohnPrompt, this.johnPrompt);
            EventRouter.Instance.add(CassPrompt, this.cassPrompt);
            EventRouter.Instance.add(ZeroPrompt, this.zeroPrompt);
            EventRouter.Instance.add(ScientistPrompt, this.scientistPrompt);
            // Any "ActiveUnposses" event hides the prompt, whichever character's frame is showing.
            EventRouter.Instance.add("ActiveUnposses", this.hide);

            // The prompt starts hidden, so nothing appears until one of the prompt events fires.
            hide();

            return true;
        }

        protected override void _OnUnregister()
        {
            // The same method groups used in _OnRegister are passed here, so the router drops
            // exactly the handlers it was given.
            EventRouter.Instance.remove(StevePrompt, this.stevePrompt);
            EventRouter.Instance.remove(JohnPrompt, this.johnPrompt);
            EventRouter.Instance.remove(CassPrompt, this.cassPrompt);
            EventRouter.Instance.remove(ZeroPrompt, this.zeroPrompt);
            EventRouter.Instance.remove(ScientistPrompt, this.scientistPrompt);
            EventRouter.Instance.remove("ActiveUnposses", this.hide);

            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
