// Placeholder for the glow shader; its parameters come from Tools.Effects.GlowingEffect.
