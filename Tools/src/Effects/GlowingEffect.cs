/*
 * Feeds glow settings to a shader each time a sprite starts drawing, then opens the shader's first
 * pass through the base class; changes to the fields take effect on the next Begin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tools.Effects {
    public class GlowingEffect : SpriteEffect {
        public float EffectDuration = 1000;
        public Vector2 AlphaTarget = new Vector2(0, .9f);
        public Vector4[] GlowingZone = new Vector4[] { Vector4.Zero, Vector4.Zero };
        public Vector4[] DeniedZone = new Vector4[] { Vector4.Zero, Vector4.Zero };
        public float MinMultiplicator;

        public GlowingEffect(Effect effect) : base(effect) { }

        public override void Begin(GameTime gameTime) {
            // Time wraps every EffectDuration milliseconds: with 1000 and 2500 ms of real time
            // elapsed, the shader gets 500.
            effect.Parameters["Time"].SetValue((float)gameTime.TotalRealTime.TotalMilliseconds % EffectDuration);
            effect.Parameters["EffectDuration"].SetValue(EffectDuration);
            effect.Parameters["AlphaTarget"].SetValue(AlphaTarget);
            effect.Parameters["GlowingZone"].SetValue(GlowingZone);
            effect.Parameters["DeniedZone"].SetValue(DeniedZone);
            effect.Parameters["MinMultiplicator"].SetValue(MinMultiplicator);
            base.Begin(gameTime);
        }
    }
}
