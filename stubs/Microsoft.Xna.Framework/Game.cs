// Stand-in for the XNA Framework 3.1: the game loop. Run() reads commands from standard input
// (README.md lists them) and runs frames of a fixed 1/60 s until Exit() or the end of the input.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework {
    public class GameTime {
        public GameTime(TimeSpan total, TimeSpan elapsed) {
            // Real time always equals game time here, unlike XNA, where the real-time values
            // follow the clock.
            TotalGameTime = TotalRealTime = total;
            ElapsedGameTime = ElapsedRealTime = elapsed;
        }
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
        public TimeSpan TotalRealTime { get; private set; }
        public TimeSpan ElapsedRealTime { get; private set; }
    }

    /// <summary>
    /// A component added after Run has begun is not initialized here; XNA initializes it when it is
    /// added to a running game.
    /// </summary>
    public class GameComponentCollection : Collection<GameComponent> { }

    public class GameComponent : IDisposable {
        public GameComponent(Game game) { Game = game; }
        public Game Game { get; private set; }
        public bool Enabled = true;
        public int UpdateOrder;
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class DrawableGameComponent : GameComponent {
        public DrawableGameComponent(Game game) : base(game) { }
        public bool Visible = true;
        public int DrawOrder;
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public override void Initialize() { base.Initialize(); LoadContent(); }
        protected virtual void LoadContent() { }
        public virtual void Draw(GameTime gameTime) { }
    }

    public class GraphicsDeviceManager {
        public int PreferredBackBufferWidth = 800;
        public int PreferredBackBufferHeight = 600;
        public GraphicsDeviceManager(Game game) { game.graphicsDeviceManager = this; }
    }

    public class Game : IDisposable {
        private static readonly TimeSpan FrameTime = new TimeSpan(166667);
        internal GraphicsDeviceManager graphicsDeviceManager;
        private TimeSpan totalTime;
        private bool exiting;

        public Game() { Content = new ContentManager(); }
        public GameComponentCollection Components { get; } = new GameComponentCollection();
        public ContentManager Content { get; private set; }
        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// Commands from standard input take the place of XNA's window loop, so frames run only on
        /// wait, Keys or pad commands and never by the clock.
        /// </summary>
        public void Run() {
            GamePad.Reset();
            Keyboard.Reset();
            GraphicsDevice = graphicsDeviceManager == null ? new GraphicsDevice(800, 600)
                : new GraphicsDevice(graphicsDeviceManager.PreferredBackBufferWidth, graphicsDeviceManager.PreferredBackBufferHeight);
            Initialize();
            string line;
            while (!exiting && (line = Console.In.ReadLine()) != null) {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                PlayerIndex pad;
                Buttons button;
                Keys key;
                int frames;
                if (words[0] == "screen" && words.Length == 1) Display.Print();
                else if (words[0] == "wait" && words.Length == 2 && int.TryParse(words[1], out frames)) Frames(frames);
                else if (words[0] == "Keys" && words.Length == 2 && Enum.TryParse(words[1], out key)) {
                    Keyboard.Press(key);
                    Frames(1);
                    Keyboard.Press(null);
                }
                else if (words.Length == 2 && Enum.TryParse(words[0], out pad) && (words[1] == "on" || words[1] == "off"))
                    GamePad.Plug(pad, words[1] == "on");
                else if (words.Length == 2 && Enum.TryParse(words[0], out pad) && Enum.TryParse(words[1], out button)) {
                    GamePad.Press(pad, button);
                    Frames(1);
                    GamePad.Press(pad, null);
                }
                else Console.Error.WriteLine("unknown command: " + line);
            }
        }

        private void Frames(int count) {
            for (int i = 0; i < count && !exiting; i++) Tick();
        }

        /// <summary>Runs one frame: Update, then Draw, then Present.</summary>
        public void Tick() {
            totalTime += FrameTime;
            GameTime gameTime = new GameTime(totalTime, FrameTime);
            Update(gameTime);
            Display.Clear();
            Draw(gameTime);
            GraphicsDevice.Present();
        }

        public void Exit() { exiting = true; }

        protected virtual void Initialize() {
            foreach (GameComponent component in Components.ToList()) component.Initialize();
            LoadContent();
        }
        protected virtual void LoadContent() { }
        protected virtual void Update(GameTime gameTime) {
            foreach (GameComponent component in Components.OrderBy(c => c.UpdateOrder).ToList())
                if (component.Enabled) component.Update(gameTime);
        }
        protected virtual void Draw(GameTime gameTime) {
            foreach (DrawableGameComponent component in Components.OfType<DrawableGameComponent>().OrderBy(c => c.DrawOrder).ToList())
                if (component.Visible) component.Draw(gameTime);
        }

        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) {
            if (disposing) foreach (GameComponent component in Components.ToList()) component.Dispose();
        }
    }
}
