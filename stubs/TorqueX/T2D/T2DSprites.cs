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

    /// <summary>An animation: frame count, how long it runs, whether it loops.</summary>
    public partial class T2DAnimationData
    {
        public int FrameCount { get; set; } = 1;
        public float AnimationDuration { get; set; } = 1f;
        public bool AnimationCycle { get; set; } = true;
    }

    public partial class T2DAnimatedSprite : T2DSceneObject
    {
        float _time;
        bool _playing;
        bool _endFired;

        public T2DAnimationData AnimationData { get; set; } = new T2DAnimationData();
        public bool PlayOnLoad { get; set; } = true;
        public uint CurrentFrame { get; private set; }
        public bool IsAnimationPlaying { get { return _playing; } }
        public OnAnimationEndDelegate OnAnimationEnd { get; set; }

        public void PlayAnimation() { _playing = true; _endFired = false; }
        public void PlayAnimation(T2DAnimationData data) { AnimationData = data; _time = 0; CurrentFrame = 0; PlayAnimation(); }
        public void PauseAnimation() { _playing = false; }

        /// <summary>Shows the given frame (and continues from it when playing).</summary>
        public void SetAnimationFrame(uint frame)
        {
            int count = Math.Max(1, AnimationData.FrameCount);
            CurrentFrame = (uint)Math.Min(frame, (uint)(count - 1));
            _time = CurrentFrame * _FrameTime();
        }

        public void SetAnimationFrame(int frame) { SetAnimationFrame((uint)Math.Max(0, frame)); }

        float _FrameTime() { return AnimationData.AnimationDuration / Math.Max(1, AnimationData.FrameCount); }

        public override bool OnRegister()
        {
            if (!base.OnRegister()) return false;
            if (PlayOnLoad) PlayAnimation();
            return true;
        }

        protected override void _UpdateTick(float dt)
        {
            base._UpdateTick(dt);
            if (!_playing) return;
            int count = Math.Max(1, AnimationData.FrameCount);
            float ft = _FrameTime();
            _time += dt;
            int frame = ft > 0 ? (int)(_time / ft) : count - 1;
            if (frame >= count)
            {
                if (AnimationData.AnimationCycle) { _time %= ft * count; frame %= count; }
                else
                {
                    CurrentFrame = (uint)(count - 1);
                    _playing = false;
                    if (!_endFired) { _endFired = true; if (OnAnimationEnd != null) OnAnimationEnd(); }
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
            s.OnAnimationEnd = OnAnimationEnd;
        }
    }

    public partial class T2DScroller : T2DSceneObject
    {
        public float ScrollRateX { get; set; }
        public float ScrollRateY { get; set; }
        public float TextureOffsetX { get; set; }
        public float TextureOffsetY { get; set; }

        protected override void _UpdateTick(float dt)
        {
            base._UpdateTick(dt);
            TextureOffsetX += ScrollRateX * dt;
            TextureOffsetY += ScrollRateY * dt;
        }

        public override void CopyTo(TorqueObject obj)
        {
            base.CopyTo(obj);
            T2DScroller s = obj as T2DScroller;
            if (s == null) return;
            s.ScrollRateX = ScrollRateX; s.ScrollRateY = ScrollRateY; s.TextureOffsetX = TextureOffsetX; s.TextureOffsetY = TextureOffsetY;
        }
    }
}
