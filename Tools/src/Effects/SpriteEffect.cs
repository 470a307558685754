/*
 * Wraps a shader so that a sprite draw can be bracketed by Begin and End, which open and close the
 * first pass of the current technique. Subclasses set their shader parameters in Begin before
 * calling the base, so the pass starts with them. AnimationEffect turns elapsed real time, scaled
 * by Speed, into a looping frame index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tools.Effects {
    public class SpriteEffect {
        public Effect effect;
        public SpriteEffect(Effect effect) {
            this.effect = effect;
        }
        public virtual void Begin(GameTime gameTime) {
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
        }
        public virtual void End() {
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }
    }

    public class AnimationEffect : SpriteEffect {
        //General variables
        public float Speed = 1f;
        private int CurrentFrame = 0;
        public int NumberOfFrames = 1;
        public float FrameDuration = 100f;
        private float AnimationTime;
        public bool IsFlipped = false;

        public AnimationEffect(Effect effect, float FrameDuration, int NumberOfFrames) : base(effect) {
            this.FrameDuration = FrameDuration;
            this.NumberOfFrames = NumberOfFrames;
        }

        public override void Begin(GameTime gameTime) {
            // At most one frame is advanced per call, and leftover time carries over:
            // FrameDuration 100, AnimationTime 90 and 30 ms elapsed give 120, so the frame steps
            // and 20 remains; with 4 frames, frame 3 wraps to 0.
            AnimationTime += (float)gameTime.ElapsedRealTime.TotalMilliseconds * Speed;
            if (AnimationTime >= FrameDuration) {
                AnimationTime -= FrameDuration;
                CurrentFrame = ++CurrentFrame % NumberOfFrames;
            }
            effect.Parameters["NumberOfFrames"].SetValue(NumberOfFrames);
            effect.Parameters["CurrentFrame"].SetValue(CurrentFrame);
            effect.Parameters["IsFlipped"].SetValue(IsFlipped);
            base.Begin(gameTime);
        }
    }
}
