// Stand-in for the Torque X engine: static sprites, animated sprites (frames advance each tick unless paused,
// end-of-animation delegate) and scrollers. Nothing is drawn.
using System;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.T2D
{
    public delegate void OnAnimationEndDelegate();

    public partial class T2DStaticSprite : T2DSceneObject
    {
    }

    /// <summary>An animation: frame count, how long it runs, whether it loops (a scene file would set it).</summary>
    public partial class T2DAnimationData
    {
        public int FrameCount { get; set; } = 1;
        public float AnimationDuration { get; set; } = 1f;
        public bool AnimationCycle { get; set; } = true;
    }

    public partial class T2DAnimatedSprite : T2DSceneObject
    {
        float _time;
        bool _playing, _loadPending;

        /// <summary>The animation; null when none is loaded: then SetAnimationFrame shows any frame and nothing advances.</summary>
        public T2DAnimationData AnimationData { get; set; }
        public bool PlayOnLoad { get; set; } = true;
        public uint CurrentFrame { get; private set; }
        public bool IsAnimationPlaying { get { return _playing; } }
        /// <summary>Called once when an animation that does not loop reaches its last frame.</summary>
        public OnAnimationEndDelegate OnAnimationEnd { get; set; }

        public void PlayAnimation() { _loadPending = false; _playing = true; _time = CurrentFrame * _FrameTime(); }
        public void PauseAnimation() { _loadPending = false; _playing = false; }

        /// <summary>Shows the given frame (and continues from it when playing).</summary>
        public void SetAnimationFrame(uint frame)
        {
            if (AnimationData != null) frame = Math.Min(frame, (uint)Math.Max(0, AnimationData.FrameCount - 1));
            CurrentFrame = frame;
            _time = frame * _FrameTime();
        }

        public void SetAnimationFrame(int frame) { SetAnimationFrame((uint)Math.Max(0, frame)); }

        float _FrameTime() { return AnimationData == null ? 0f : AnimationData.AnimationDuration / Math.Max(1, AnimationData.FrameCount); }

        /// <summary>Playing on load starts with the first engine update, so components may still set PlayOnLoad,
        /// pause or pick a frame while they register.</summary>
        public override bool OnRegister()
        {
            if (!base.OnRegister()) return false;
            _loadPending = true;
            return true;
        }

        protected override void _UpdateTick(float dt)
        {
            base._UpdateTick(dt);
            if (_loadPending && PlayOnLoad) PlayAnimation();
            _loadPending = false;
            if (!_playing || AnimationData == null) return;
            int count = Math.Max(1, AnimationData.FrameCount);
            float ft = _FrameTime();
            _time += dt;
            int frame = ft > 0 ? (int)(_time / ft) : count;
            if (frame >= count)
            {
                if (AnimationData.AnimationCycle && ft > 0) { _time %= ft * count; frame %= count; }
                else
                {
                    CurrentFrame = (uint)(count - 1);
                    _playing = false;
                    if (OnAnimationEnd != null) OnAnimationEnd();
                    return;
                }
            }
            CurrentFrame = (uint)frame;
        }

        public override void CopyTo(TorqueObject obj)
        {
            base.CopyTo(obj);
            T2DAnimatedSprite s = obj as T2DAnimatedSprite;
            if (s == null) return;
            s.AnimationData = AnimationData; s.PlayOnLoad = PlayOnLoad; s.CurrentFrame = CurrentFrame;
        }
    }

    public partial class T2DScroller : T2DSceneObject
    {
        public float ScrollRateX { get; set; }
        public float ScrollRateY { get; set; }
        public float TextureOffsetX { get; set; }

        protected override void _UpdateTick(float dt)
        {
            base._UpdateTick(dt);
            TextureOffsetX += ScrollRateX * dt;
        }

        public override void CopyTo(TorqueObject obj)
        {
            base.CopyTo(obj);
            T2DScroller s = obj as T2DScroller;
            if (s == null) return;
            s.ScrollRateX = ScrollRateX; s.ScrollRateY = ScrollRateY; s.TextureOffsetX = TextureOffsetX;
        }
    }
}
