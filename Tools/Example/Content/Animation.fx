// Placeholder for the animation shader; its parameters come from Tools.Effects.AnimationEffect.
