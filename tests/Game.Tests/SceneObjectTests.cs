/*
 * Exercises scene-object components by registering objects in a cleared database and ticking the
 * process list directly with fixed steps. The tests cover visibility timing, mounting onto a
 * moving and turning animated sprite, and a template cloned into the level by a resolution
 * component. Each test builds its objects, ticks, then checks state. The expected positions,
 * angles and frames follow from the chosen tick counts, step sizes and sprite sizes, as traced
 * below.
 */
using System;
using Ape.Physics;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.PlatformerDemo.Utils;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Lordato;
using Microsoft.Xna.Framework;
using Xunit;

namespace Game.Tests
{
    public class SceneObjectTests
    {
        /// <summary>
        /// Unlike TheGame.StartClean, this never touches TheGame.Instance, so these tests do not
        /// build the game.
        /// </summary>
        static void StartClean()
        {
            TorqueObjectDatabase.Instance.Clear();
            ProcessList.Instance.Clear();
        }

        /// <summary>
        /// Runs n ticks of dt seconds each, so the simulated time moves on by n*dt.
        /// </summary>
        static void Ticks(int n, float dt) { for (int i = 0; i < n; i++) ProcessList.Instance.Tick(dt); }

        [Fact]
        public void SceneObjectsStartInvisibleAndBecomeVisibleAfterTheirTime()
        {
            StartClean();
            T2DSceneObject hint = new T2DSceneObject();
            hint.Components.AddComponent(new StartInvisibleComponent());
            T2DSceneObject logo = new T2DSceneObject();
            logo.Components.AddComponent(new BecomeVisibleComponent { BecomeVisibleAt = 0.5f });
            TorqueObjectDatabase.Instance.Register(hint);
            TorqueObjectDatabase.Instance.Register(logo);
            Assert.False(hint.Visible);
            Assert.False(logo.Visible);

            // 20 ticks of 0.02 s reach 0.4 s, short of BecomeVisibleAt 0.5. The next 10 bring it
            // to 0.6 s, past that time, while the hint stays hidden throughout.
            Ticks(20, 0.02f);
            Assert.False(logo.Visible);
            Ticks(10, 0.02f);
            Assert.True(logo.Visible);
            Assert.False(hint.Visible);
        }

        [Fact]
        public void MountsFollowTheMovingTurningSpriteAndTrackItsFrames()
        {
            StartClean();
            T2DSceneCamera camera = new T2DSceneCamera { Name = "Camera" };
            TorqueObjectDatabase.Instance.Register(camera);
            T2DAnimatedSprite avatar = new T2DAnimatedSprite { Size = new Vector2(20, 40) };
            // 45 frames over 4.95 s gives 0.11 s per frame.
            avatar.AnimationData = new T2DAnimationData { FrameCount = 45, AnimationDuration = 4.95f };
            T2DLinkPointComponent links = new T2DLinkPointComponent();
            // The link point (0,-1) is in object-relative units. With the 20x40 size it sits half
            // the height, 20 units, above the centre, which the face checks below confirm.
            links.AddLinkPoint("LinkPoint1", new Vector2(0, -1), 0);
            avatar.Components.AddComponent(links);
            avatar.Components.AddComponent(new CameraFollowsComponent());
            TorqueObjectDatabase.Instance.Register(avatar);
            // 10 units per second along x and 90 degrees per second.
            avatar.Physics.Velocity = new Vector2(10, 0);
            avatar.Physics.AngularVelocity = 90;
            T2DAnimatedSprite face = new T2DAnimatedSprite();
            face.Components.AddComponent(new TrackMountedFrames());
            face.Mount(avatar, "LinkPoint1", true);
            TorqueObjectDatabase.Instance.Register(face);
            T2DSceneObject badge = new T2DSceneObject();
            badge.Components.AddComponent(new MountComponent { MountTo = avatar, MountPoint = "LinkPoint1" });
            // The badge's MountComponent names the avatar; the cloned copy must still land on the
            // same point as the face.
            badge = badge.Clone() as T2DSceneObject;   // as a template is cloned into the scene
            TorqueObjectDatabase.Instance.Register(badge);

            // 21 ticks of 0.05 s make 1.05 s: x = 10*1.05 = 10.5 and rotation = 90*1.05 = 94.5.
            // The frame is 9, since 9*0.11 = 0.99 is reached but 10*0.11 = 1.10 is not.
            Ticks(21, 0.05f);
            Assert.Equal(10.5f, avatar.Position.X, 3);
            Assert.Equal(94.5f, avatar.Rotation, 3);
            Assert.Equal(9u, avatar.CurrentFrame);
            // Rotation is in degrees. The point (0,-20) turned by r lands at (20 sin r, -20 cos r)
            // from the avatar's centre.
            double r = MathHelper.ToRadians(avatar.Rotation);
            Assert.Equal(avatar.Position.X + 20 * (float)Math.Sin(r), face.Position.X, 3);
            Assert.Equal(avatar.Position.Y - 20 * (float)Math.Cos(r), face.Position.Y, 3);
            Assert.Equal(avatar.Rotation, face.Rotation);
            Assert.Equal(face.Position, badge.Position);
            Assert.Equal(avatar.Size, face.Size);
            // The face takes its frame from its mount, showing frame 9 without playing an
            // animation of its own.
            Assert.Equal(9u, face.CurrentFrame);
            Assert.False(face.IsAnimationPlaying);
            // The camera follows the avatar's position but keeps rotation 0.
            Assert.Equal(avatar.Position, camera.Position);
            Assert.Equal(0f, camera.Rotation);

            // Deleting the avatar also unregisters the face mounted on it within one tick.
            avatar.MarkForDelete = true;
            ProcessList.Instance.Tick(0.05f);
            Assert.False(face.IsRegistered);
        }

        [Fact]
        public void ATemplateClonesIntoTheLevelWithItsLooksLinkPointsAndComponents()
        {
            StartClean();
            // The template is hidden, turned 30 degrees and on layer 4; the clone must carry each
            // of these over.
            T2DStaticSprite button = new T2DStaticSprite
            {
                Name = "B169", IsTemplate = true, Size = new Vector2(12, 6), Rotation = 30, Layer = 4, Visible = false,
                Material = new SimpleMaterial { Name = "B169Material" },
            };
            T2DLinkPointComponent links = new T2DLinkPointComponent();
            links.AddLinkPoint("LinkPoint1", new Vector2(1, 0), 0);
            button.Components.AddComponent(links);
            // A 0.1 s lifetime, which the clone inherits.
            button.Components.AddComponent(new LifetimeComponent { LifeTime = 0.1f });
            TorqueObjectDatabase.Instance.Register(button);
            T2DSceneObject spot = new T2DSceneObject { Position = new Vector2(40, -20) };
            // Both resolution slots name the same template, so either choice yields the same
            // clone.
            spot.Components.AddComponent(new Resolution4x3or16x9component { Res16x9object = button, Res4x3object = button });
            TorqueObjectDatabase.Instance.Register(spot);

            // After one tick the clone exists under the template's name plus "GUI", at the spot's
            // position, with the same material instance and link points, and the spot itself is
            // unregistered.
            ProcessList.Instance.Tick(0.02f);
            T2DStaticSprite clone = TorqueObjectDatabase.Instance.FindObject<T2DStaticSprite>("B169GUI");
            Assert.NotNull(clone);
            Assert.NotSame(button, clone);
            Assert.Equal(new Vector2(40, -20), clone.Position);
            Assert.Equal(button.Size, clone.Size);
            Assert.Equal(30f, clone.Rotation);
            Assert.Equal(4, clone.Layer);
            Assert.False(clone.Visible);
            Assert.Same(button.Material, clone.Material);
            Vector2 link;
            float linkRotation;
            Assert.True(clone.LinkPoints.GetLinkPoint("LinkPoint1", out link, out linkRotation));
            Assert.Equal(new Vector2(1, 0), link);
            Assert.False(spot.IsRegistered);

            // Ten more ticks bring the clone's time to 0.22 s, past its 0.1 s lifetime. The clone
            // is gone, while the template B169 stays registered.
            Ticks(10, 0.02f);
            Assert.False(clone.IsRegistered);
            Assert.Same(button, TorqueObjectDatabase.Instance.FindObject("B169"));
        }
    }
}
