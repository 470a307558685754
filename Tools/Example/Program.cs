// A short example of the Tools library: a ScreenManager shows one Screen holding an AnimatedSprite
// drawn through an AnimationEffect, and a keyboard-only Controller's "Quit" action (Escape) leaves
// every screen, so the game exits once the stack is empty.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tools.Effects;
using Tools.Inputs;
using Tools.Screens;
using Tools.Sprites;

namespace Example {
    public class ExampleGame : Game {
        private readonly ScreenManager screenManager;
        private readonly Controller controller;

        public ExampleGame() {
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            screenManager = new ScreenManager(this);
            controller = new Controller(this, new List<ControllerAction> { new ControllerAction("Quit", null, Keys.Escape) });
        }

        protected override void LoadContent() {
            ManagedTexture strip = TextureManager.textureManager.RegistrerTexture(new ManagedTexture("Example", "Strip", "Strip"));
            // The strip holds four square frames; each shows for 100 ms.
            AnimationEffect animation = new AnimationEffect(Content.Load<Effect>("Animation"), 100, 4);
            AnimatedSprite sprite = new AnimatedSprite(strip, new Vector2(400, 300), animation);
            screenManager.ShowScreen(new Screen("Example", false, new List<ManagedSprite> { sprite }));
        }

        protected override void Update(GameTime gameTime) {
            if (controller.IsPressed("Quit")) screenManager.Exit();
            base.Update(gameTime);
        }

        static void Main() {
            using (ExampleGame game = new ExampleGame()) game.Run();
        }
    }
}
