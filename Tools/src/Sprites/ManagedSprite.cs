/*
 * Draws a texture at a position anchored by one of nine alignments, with optional tint, scale and
 * shader effect. Textures load lazily. If a draw finds its texture unloaded, it asks the
 * TextureManager to load the texture's whole group and draws nothing that frame, while Width and
 * Height load the single texture on demand. AnimatedSprite keeps the same anchoring and loading
 * but draws into a square Height by Height rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tools.Effects;

namespace Tools.Sprites {
    public class ManagedSprite {
        //Constructors
        public ManagedSprite(ManagedTexture texture, Vector2 position) : this(texture, position, Color.White) { }
        public ManagedSprite(ManagedTexture texture, Vector2 position, Color tintColor) :
            this(texture, position, Alignment.Center, tintColor) { }
        public ManagedSprite(ManagedTexture texture, Vector2 position, Alignment align, Color tintColor) :
            this(texture, position, align, null, tintColor) { }
        public ManagedSprite(ManagedTexture texture, Vector2 position, SpriteEffect spriteEffect) :
            this(texture, position, Alignment.Center, spriteEffect) { }
        public ManagedSprite(ManagedTexture texture, Vector2 position, Alignment align, SpriteEffect spriteEffect) :
            this(texture, position, align, spriteEffect, Color.White) { }
        public ManagedSprite(ManagedTexture texture, Vector2 position, SpriteEffect spriteEffect, Color tintColor) :
            this(texture, position, Alignment.Center, spriteEffect, tintColor) { }
        /// <summary>
        /// Every other constructor chains here, filling in Center alignment, a white tint and no
        /// effect when these are not given.
        /// </summary>
        public ManagedSprite(ManagedTexture texture, Vector2 position, Alignment align, SpriteEffect spriteEffect, Color tintColor) {
            this.texture = texture;
            this.Position = position;
            this.aling = align;
            this.spriteEffect = spriteEffect;
            this.tintColor = tintColor;
        }
        
        public ManagedTexture texture;
        public Alignment aling = Alignment.Center;
        public Vector2 Position = Vector2.Zero;
        public float scale = 1f;
        public float ScreenAlpha = 1f;
        public SpriteEffect spriteEffect;
        public Color tintColor;

        /// <summary>
        /// The anchor point in texture pixels, starting from the bottom-right corner and pulled
        /// left or up per axis. A 64 by 32 texture gives (32, 16) for Center, (64, 16) for Right
        /// and (0, 0) for TopLeft; an unloaded texture gives zero.
        /// </summary>
        public Vector2 origin {
            get {
                if (Texture == null) return Vector2.Zero;
                Vector2 origin = new Vector2(Texture.Width, Texture.Height);
                switch (aling) {
                    case Alignment.TopLeft: case Alignment.Left: case Alignment.BottomLeft:
                        origin.X = 0;
                        break;
                    case Alignment.Top: case Alignment.Center: case Alignment.Bottom:
                        origin.X /= 2;
                        break;
                    default: break;
                }
                switch (aling) {
                    case Alignment.TopLeft: case Alignment.Top: case Alignment.TopRight:
                        origin.Y = 0;
                        break;
                    case Alignment.Left: case Alignment.Center: case Alignment.Right:
                        origin.Y /= 2;
                        break;
                    default: break;
                }
                return origin;
            }
        }

        public enum Alignment {
            TopLeft, Top, TopRight, 
            Left, Center, Right, 
            BottomLeft, Bottom, BottomRight, 
        }
        #region Accessor
        public Texture2D Texture { get { return texture.texture2D; } }
        /// <summary>
        /// Write-only: sets Position from a Point; which part of the sprite lands there still
        /// depends on the alignment.
        /// </summary>
        public Point CenterPoint {
            set { Position = new Vector2(value.X, value.Y); }
        }
        
        /// <summary>
        /// Sprites are named after their texture, which is what Screen.GetSprite searches on.
        /// </summary>
        public string Name {
            get { return texture.name; }
        }

        /// <summary>
        /// Screen-space box whose top-left is Position minus the scaled origin: a 64 by 32 Center
        /// sprite at (100, 100) with scale 2 starts at (36, 68) with size 128 by 64.
        /// </summary>
        public virtual Rectangle bounding {
            get {
                return new Rectangle(
                          (int)(Position.X - origin.X * scale), (int)(Position.Y - origin.Y * scale),
                          (int)Width, (int)Height
                       );
            }
        }

        public float Height {
            get {
                // Loads just this texture on first use, so sizes can be read before the first
                // draw.
                if (Texture == null) TextureManager.textureManager.LoadTexture(texture);
                return Texture.Height * scale;
            }
        }

        public float Width {
            get {
                if (Texture == null) TextureManager.textureManager.LoadTexture(texture);
                return Texture.Width * scale;
            }
        }
        #endregion

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
            if (texture.IsLoaded) {
                if (spriteEffect == null) {
                    spriteBatch.Begin();
                    // The tint's own alpha is scaled by the screen alpha: tint alpha 255 with
                    // ScreenAlpha 0.5 draws at half opacity.
                    spriteBatch.Draw(Texture, Position, null, new Color(tintColor, tintColor.A / 255f * ScreenAlpha),
                                     0f, origin, scale, SpriteEffects.None, 1f);
                    spriteBatch.End();
                }
                else {
                    // An immediate batch draws at once, through the shader pass begun after it; a
                    // deferred one would draw at its End with its own shader.
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                    spriteEffect.Begin(gameTime);
                    spriteBatch.Draw(Texture, Position, null, new Color(tintColor, tintColor.A / 255f * ScreenAlpha),
                                     0f, origin, scale, SpriteEffects.None, 1f);
                    // The batch ends before the effect, so the shader pass is still open while the
                    // batch finishes drawing.
                    spriteBatch.End();
                    spriteEffect.End();
                }
            }
            else {
                // Loads every texture that shares this one's group; the sprite appears from the
                // next draw on.
                TextureManager.textureManager.LoadGroup(texture.group);
            }
        }
    }

    public class AnimatedSprite : ManagedSprite {
        #region Constructor
        public AnimatedSprite(ManagedTexture texture, Vector2 position) : this(texture, position, Color.White) { }
        public AnimatedSprite(ManagedTexture texture, Vector2 position, Color tintColor) :
            this(texture, position, Alignment.Center, tintColor) { }
        public AnimatedSprite(ManagedTexture texture, Vector2 position, Alignment align, Color tintColor) :
            this(texture, position, align, null, tintColor) { }
        public AnimatedSprite(ManagedTexture texture, Vector2 position, SpriteEffect spriteEffect) :
            this(texture, position, Alignment.Center, spriteEffect) { }
        public AnimatedSprite(ManagedTexture texture, Vector2 position, Alignment align, SpriteEffect spriteEffect) :
            this(texture, position, align, spriteEffect, Color.White) { }
        public AnimatedSprite(ManagedTexture texture, Vector2 position, SpriteEffect spriteEffect, Color tintColor) :
            this(texture, position, Alignment.Center, spriteEffect, tintColor) { }
        public AnimatedSprite(ManagedTexture texture, Vector2 position, Alignment align, SpriteEffect spriteEffect,
                              Color tintColor) :
            base(texture, position, align, spriteEffect, tintColor) { }
        #endregion

        /// <summary>
        /// The box is square with side Height, and the origin's X is scaled by Height over the
        /// texture width. A 400 by 100 strip, Center, scale 1, has origin (200, 50), giving a 100
        /// by 100 box that starts 50 left of and 50 above Position.
        /// </summary>
        public override Rectangle bounding {
            get {
                return new Rectangle(
                          (int)(Position.X - origin.X * Height / Texture.Width), (int)(Position.Y - origin.Y * scale),
                          (int)Height, (int)Height
                       );
            }
        }
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
            if (texture.IsLoaded) {
                if (spriteEffect == null) {
                    spriteBatch.Begin();
                    // A destination rectangle replaces the scale argument, so scale acts only
                    // through Height, and the whole texture is squeezed into the square; origin
                    // stays in texture pixels.
                    spriteBatch.Draw(Texture, new Rectangle((int)Position.X, (int)Position.Y, (int)Height, (int)Height), null,
                                     new Color(tintColor, tintColor.A / 255f * ScreenAlpha),
                                     0f, origin, SpriteEffects.None, 1f);
                    spriteBatch.End();
                }
                else {
                    // Uses the same immediate-mode bracketing as ManagedSprite.Draw, so the
                    // effect's shader applies to this draw.
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                    spriteEffect.Begin(gameTime);
                    spriteBatch.Draw(Texture, new Rectangle((int)Position.X, (int)Position.Y, (int)Height, (int)Height), null,
                                     new Color(tintColor, tintColor.A / 255f * ScreenAlpha),
                                     0f, origin, SpriteEffects.None, 1f);
                    spriteBatch.End();
                    spriteEffect.End();
                }
            }
            else {
                TextureManager.textureManager.LoadGroup(texture.group);
            }
        }
    }
}
