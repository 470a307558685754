/*
 * Holds one participant's score, color, optional controller and on-screen badge sprites, and
 * renders that badge as a drawable component. Static members track turns: CurrentPlayer is whoever
 * is to move, and setting it clears PlayerDidPlay. NextPlayer picks the next color that still has
 * a player with a nonzero score. Cell.ReceiveElectron finds players by electron color through
 * GetPlayer to shift score. The Color, Controller and Position setters push their changes into the
 * sprites, and SetSprites builds them on demand.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELECTRONZ
{
    public class Player : DrawableGameComponent
    {
        public static List<Player> players = new List<Player>();
        /// <summary>
        /// -1 means no score yet: NextPlayer skips only a score of 0, and Draw shows the number
        /// only above 0.
        /// </summary>
        public int score = -1;
        public Point? boardPosition = null;
        private Tools.Inputs.Controller controller;
        private Color color;
        private Vector2 position = Vector2.Zero;
        private Vector2 ScoreOffset = new Vector2(25, -5);
        /// <summary>
        /// Index 0 is the gamepad icon, 1 the score box and 2 the controller's number, which exists
        /// only with a Controller. Index 3 is not assigned in this class.
        /// </summary>
        public Tools.Sprites.ManagedSprite[] sprites = new Tools.Sprites.ManagedSprite[4];

        public static Player GetPlayer(Color color)
        {
            // Compares against the player's color forced to full alpha, so an opaque color still
            // matches a player whose alpha was changed. Returns null when no player matches.
            return players.Find(delegate(Player p) { return new Color(p.Color, 1f).Equals(color); });
        }
        public static Player CurrentPlayer
        {
            get { return currentPlayer; }
            set
            {
                currentPlayer = value;
                PlayerDidPlay = false;
            }
        }
        private static Player currentPlayer = null;
        public static TimeSpan LastPlayerInput = TimeSpan.Zero;
        /// <summary>
        /// Walks the color cycle from the current color until GetNextColor yields a color owned by
        /// a player whose score is not 0. It can land back on the current player, and it keeps
        /// looping if no such player exists.
        /// </summary>
        public static void NextPlayer()
        {
            Color currentColor = CurrentPlayer.Color;
            Player player;
            do
            {
                
                currentColor = GameColors.GetNextColor(currentColor);
                player = GetPlayer(currentColor);
            }
            while (player == null || player.score == 0);
            CurrentPlayer = player;
            LastPlayerInput = TimeSpan.Zero;
        }
        public Color Color { get { return color; }
            set
            {
                color = value;
                foreach (Tools.Sprites.ManagedSprite sprite in sprites)
                {
                    if (sprite == null) continue;
                    // The score box and the controller-number sprite, named after the 1-based
                    // index (PlayerIndex.Two gives "2"), take the new color with its alpha. The
                    // gamepad icon keeps its own RGB and takes only the alpha.
                    if (sprite.Name == "ScoreBox" || (Controller != null && sprite.Name == (int)Controller.PlayerIndex.Value + 1 + ""))
                        sprite.tintColor = value;
                    else
                        sprite.tintColor = new Color(sprite.tintColor, value.A);
                }
            }
        }
        public Tools.Inputs.Controller Controller { get { return controller; }
            set
            {
                controller = value;
                // Rebuilds every sprite so the number sprite appears or changes along with the
                // controller.
                SetSprites(Position);
            }
        }

        public static bool PlayerDidPlay = true;
        public Vector2 Position { get { return position; }
            set
            {
                position = value;
                foreach (Tools.Sprites.ManagedSprite sprite in sprites)
                {
                    if (sprite != null)
                        sprite.Position = value;
                }
            }
        }
        public Player(Game game) : base(game) { game.Components.Add(this); }
        public Player(Game game, ref Tools.Inputs.Controller controller) : this(game, ref controller, Color.White) { }
        /// <summary>
        /// Chains through the color constructor first, so Color is set before the Controller setter
        /// calls SetSprites, and the sprites are created in that color.
        /// </summary>
        public Player(Game game, ref Tools.Inputs.Controller controller, Color color)
            : this (game, color)
        {
            Controller = controller;
        }
        public Player(Game game, Color color) : this(game) { Color = color; }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Game.Components.Remove(this);
            }
            base.Dispose(disposing);
        }

        public void SetSprites(Vector2 Position)
        {
            Tools.Sprites.TextureManager textureManager = Tools.Sprites.TextureManager.textureManager;
            textureManager.LoadGroup("Player");
            // All sprites start fully transparent, and the gamepad texture is chosen by the
            // color's name.
            sprites[0] = new Tools.Sprites.ManagedSprite(textureManager.GetTexture("GamePad_" + GameColors.GetColorName(Color)), Position, Tools.Sprites.ManagedSprite.Alignment.Center, new Color(Color.White, 0));
            sprites[1] = new Tools.Sprites.ManagedSprite(textureManager.GetTexture("ScoreBox"),
            new Vector2(Position.X, Position.Y - 25), Tools.Sprites.ManagedSprite.Alignment.TopLeft, new Color(Color, 0));
            if (Controller != null)
            {
                sprites[2] = new Tools.Sprites.ManagedSprite(textureManager.GetTexture((int)Controller.PlayerIndex.Value + 1 + ""), new Vector2(Position.X, Position.Y - 40), Tools.Sprites.ManagedSprite.Alignment.Center, new Color(Color, 0));
            }
        }
        public override void Draw(GameTime gameTime)
        {
            if (sprites[0] == null)
                SetSprites(Position);

            // An eliminated player is dimmed by capping each alpha at 0.2 on a 0-to-1 scale. For
            // example, an opaque sprite at 255 drops to about 51.
            if (score == 0)
            {
                sprites[0].tintColor = new Color(Color.White, Math.Min(sprites[0].tintColor.A, 0.2f));
                sprites[1].tintColor = new Color(Color, Math.Min(sprites[1].tintColor.A,0.2f));
                if (sprites[2] != null) sprites[2].tintColor = new Color(Color, Math.Min(sprites[2].tintColor.A, 0.2f));
            }
            else
            {
                sprites[0].tintColor = new Color(Color.White, sprites[0].tintColor.A);
                sprites[1].tintColor = new Color(Color, sprites[1].tintColor.A);
                if (sprites[2] != null) sprites[2].tintColor = new Color(Color, sprites[2].tintColor.A);
            }
            if (score > 0)
            {
                sprites[1].Draw(gameTime, ElectronZ.spriteBatch);
                Vector2 scoreMesurement = ElectronZ.scoreFont.MeasureString(score + "");
                ElectronZ.spriteBatch.Begin();
                ElectronZ.spriteBatch.DrawString(ElectronZ.scoreFont, score + "", Vector2.Add(Position, ScoreOffset), new Color(Color.White, Color.A));
                ElectronZ.spriteBatch.End();
            }
            sprites[0].Draw(gameTime, ElectronZ.spriteBatch);
            if (Controller != null) sprites[2].Draw(gameTime, ElectronZ.spriteBatch);

            base.Draw(gameTime);
        }
    }
}
