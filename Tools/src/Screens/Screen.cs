/*
 * Groups sprites that are drawn together as one screen and fades them as a unit through Alpha.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tools.Sprites;

namespace Tools.Screens {
    public class Screen {
        public string Name;
        public List<ManagedSprite> sprites;
        public float Alpha;
        public FadeEffect fadingEffect = FadeEffect.FadeIn;
        public float effectRatio = 750;
        public bool IsSplashScreen = false;

        /// <summary>
        /// Matches on the sprite's texture name and returns the first match, or null if none
        /// matches.
        /// </summary>
        public ManagedSprite GetSprite(string spriteName) {
            return sprites.Find(ms => ms.Name == spriteName);
        }
        public Screen(string name) : this(name, false, new List<ManagedSprite>()) { }
        public Screen(string name, bool isSplashScreen) : this(name, isSplashScreen, new List<ManagedSprite>()) { }
        public Screen(string name, bool isSplashScreen, List<ManagedSprite> sprites) {
            Name = name;
            IsSplashScreen = isSplashScreen;
            this.sprites = sprites;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
            foreach (ManagedSprite sprite in sprites) {
                // Alpha is clamped before it reaches the sprites, so 1.4 draws at full opacity and
                // -0.2 draws invisible; each sprite multiplies its tint alpha by this value.
                sprite.ScreenAlpha = MathHelper.Clamp(Alpha, 0f, 1f);
                sprite.Draw(gameTime, spriteBatch);
            }
        }
    }
}
