/*
 * Runs games built from the Tools library in this process. ToolsGame redirects the console so that
 * commands are read from a string and the printed rumble and draw lines are captured, and its
 * Record callback takes a snapshot after each update. The controller cases trace press edges, hold
 * times and power update by update. The screen cases drive ScreenManager through show, leave,
 * switch, clear and exit at fixed update counts, and the texture, sprite and effect cases check
 * registration, placement by alignment and shader parameters. Because the console and the static
 * texture manager are shared by the whole process, the assembly attribute makes the cases run one
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tools.Effects;
using Tools.Inputs;
using Tools.Screens;
using Tools.Sprites;
using Xunit;

// The library's games run in this process on the console, one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
    /// <summary>A game built of the library's parts, run in this process on the stand-in's commands.</summary>
    internal class ToolsGame : Game {
        /// <summary>
        /// Built in the constructor after the static texture manager has been cleared.
        /// </summary>
        internal readonly ScreenManager screenManager;
        /// <summary>
        /// Holds one entry per update while Record is set, indexed from zero, so frames[n] is the
        /// state after update n + 1.
        /// </summary>
        internal readonly List<string> frames = new List<string>();
        /// <summary>Called after each frame's update; what it returns is kept in frames.</summary>
        internal Func<string> Record;

        /// <summary>
        /// GraphicsDeviceManager attaches itself to the game when constructed, so the new object is
        /// not kept. The static TextureManager.textureManager is cleared before the ScreenManager
        /// is built, because a second manager is refused while one is set; the tests then reach
        /// this game's manager through that static.
        /// </summary>
        internal ToolsGame() {
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            TextureManager.textureManager = null;
            screenManager = new ScreenManager(this);
        }
        /// <summary>
        /// base.Update runs the components first, so Record sees the state after this update's
        /// input and fades.
        /// </summary>
        protected override void Update(GameTime gameTime) {
            base.Update(gameTime);
            if (Record != null) frames.Add(Record());
        }
        /// <summary>
        /// Commands are read from Console.In and the rumble and draw lines written to Console.Out
        /// are captured. Out is restored in the finally block even when Run throws, as the
        /// empty-stack case expects, while In is left on the used-up string.
        /// </summary>
        internal string Play(string commands) {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(commands));
            Console.SetOut(output);
            try { Run(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }
        /// <summary>
        /// Formats with the invariant culture so that decimals are written with a point under any
        /// system locale.
        /// </summary>
        internal static string Invariant(FormattableString text) { return text.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>The Tools library's controller, screens, textures, sprites and effects.</summary>
    public class ToolsTests {
        [Fact]
        public void APadControllerReportsPressEdgesTimesAndAnalogPower() {
            ToolsGame game = new ToolsGame();
            game.screenManager.ShowScreen(new Screen("Blank"));
            Controller pad = new Controller(game, new List<ControllerAction> {
                new ControllerAction("Jump", Buttons.A, null), new ControllerAction("Run", Buttons.LeftThumbstickRight, null),
                new ControllerAction("Brake", Buttons.LeftTrigger, null) }, PlayerIndex.One);
            game.Record = () => ToolsGame.Invariant($"{pad.IsPressed("Jump")} {pad.IsHold("Jump")} {pad.IsReleased("Jump")} {pad.PressTime("Jump"):0.0} {pad.IdleTime("Jump"):0.0} {pad.PressPower("Jump"):0.000} {pad.PressPower("Run")} {pad.PressPower("Brake")}");
            game.Play("One A\nOne A\nwait 1\nOne LeftThumbstickRight\nTwo A\nOne LeftTrigger\n");
            // A held pad button ramps its power as a key does.
            Assert.Equal(new[] {
                "True True False 0.0 0.0 0.022 0 0", "False True False 16.7 0.0 0.044 0 0", "False False True 16.7 0.0 0.022 0 0",
                "False False False 16.7 16.7 0.000 1 0", "False False False 16.7 33.3 0.000 0 0", "False False False 16.7 50.0 0.000 0 1" }, game.frames);
        }

        [Fact]
        public void ASecondInputWhileOneIsHeldRaisesNoPressAndReleaseWaitsForBoth() {
            ToolsGame game = new ToolsGame();
            game.screenManager.ShowScreen(new Screen("Blank"));
            Controller pad = new Controller(game, new List<ControllerAction> { new ControllerAction("Fire", Buttons.A, Keys.Space) }, PlayerIndex.One, true);
            game.Record = () => pad.IsPressed("Fire") + " " + pad.IsHold("Fire") + " " + pad.IsReleased("Fire");
            game.Play("One A\nKeys Space\nwait 1\n");
            Assert.Equal(new[] { "True True False", "False True False", "False False True" }, game.frames);
        }

        [Fact]
        public void AKeyboardOnlyControllerRampsDigitalPowerAndIgnoresPads() {
            ToolsGame game = new ToolsGame();
            game.screenManager.ShowScreen(new Screen("Blank"));
            Controller keyboard = new Controller(game, new List<ControllerAction> { new ControllerAction("Fire", Buttons.A, Keys.Space) });
            keyboard.UseKeyboard = false;
            game.Record = () => ToolsGame.Invariant($"{keyboard.IsPressed("Fire")} {keyboard.IsHold("Fire")} {keyboard.PressPower("Fire"):0.000}");
            game.Play("One A\nKeys Space\nKeys Space\nwait 1\n");
            Assert.True(keyboard.UseKeyboard);
            Assert.False(keyboard.IsConnected);
            Assert.Equal(new[] { "False False 0.000", "True True 0.022", "False True 0.044", "False False 0.022" }, game.frames);
            Assert.Throws<ArgumentException>(() => new ControllerAction("Nothing", null, null));
        }

        [Fact]
        public void RumbleAddsUpAndDecaysEachUpdate() {
            ToolsGame game = new ToolsGame();
            game.screenManager.ShowScreen(new Screen("Blank"));
            Controller pad = new Controller(game, new List<ControllerAction> { new ControllerAction("Fire", Buttons.A, null) }, PlayerIndex.Two);
            game.Record = () => {
                if (game.frames.Count == 0 || game.frames.Count == 4) pad.AddForce(1f, 0.5f);
                if (game.frames.Count == 8) pad.AddForce(0f, 1f, 1f);
                return "";
            };
            string output = game.Play("wait 12\n");
            // A rise is printed: the second force lands on a rumble that has decayed, and the
            // third replaces it with a rate that ends it in one update.
            Assert.Equal("rumble Two 1.00 0.50\nrumble Two 1.00 0.66\nrumble Two 0.00 1.00\n", output);
        }

        /// <summary>
        /// Gives the top screen, then the active screen or "-" when there is none, then each given
        /// screen's fade state and alpha in order.
        /// </summary>
        private static string Fades(ScreenManager manager, params Screen[] screens) {
            return manager.TopScreen + " " + (manager.ActiveScreen == null ? "-" : manager.ActiveScreen.Name) + " "
                   + string.Join(" ", screens.Select(s => ToolsGame.Invariant($"{s.fadingEffect} {s.Alpha:0.00}")));
        }

        [Fact]
        public void ScreensShowCoverAndLeaveWithFades() {
            ToolsGame game = new ToolsGame();
            ScreenManager manager = game.screenManager;
            Screen a = new Screen("A"), b = new Screen("B"), splash = new Screen("Splash", true);
            manager.ShowScreen(a);
            game.Record = () => {
                string fades = Fades(manager, a, b, splash);
                switch (game.frames.Count) {
                    case 44: manager.ShowScreen(b); break;
                    case 134: manager.LeaveScreen(); break;
                    case 224: manager.ShowScreen(splash); break;
                }
                return fades;
            };
            game.Play("wait 320\n");
            Assert.Equal("A - FadeIn 0.02 FadeIn 0.00 FadeIn 0.00", game.frames[0]);
            Assert.Equal("A A Visible 1.00 FadeIn 0.00 FadeIn 0.00", game.frames[44]);
            Assert.Equal("B - Covering 0.49 FadeIn 0.00 FadeIn 0.00", game.frames[67]);
            Assert.Equal("B - Covered 0.00 FadeIn 0.51 FadeIn 0.00", game.frames[112]);
            Assert.Equal("B B Covered 0.00 Visible 1.00 FadeIn 0.00", game.frames[134]);
            Assert.Equal("A - FadeIn 0.00 Leaving 0.00 FadeIn 0.00", game.frames[179]);
            Assert.Equal("A A Visible 1.00 Leaving 0.00 FadeIn 0.00", game.frames[224]);
            // A splash screen keeps the screen under it faintly visible.
            Assert.Equal("Splash Splash Covered 0.10 Leaving 0.00 Visible 1.00", game.frames[319]);
        }

        [Fact]
        public void SwitchingClearingAndExitingEmptyTheStackAndTheGameExits() {
            ToolsGame game = new ToolsGame();
            ScreenManager manager = game.screenManager;
            Screen a = new Screen("A"), b = new Screen("B"), c = new Screen("C");
            manager.Screens.AddRange(new[] { a, b, c });
            manager.ShowScreen("A");
            game.Record = () => {
                switch (game.frames.Count) {
                    case 50: manager.SwitchScreens("B"); break;
                    case 150: manager.StackScreen(a); manager.ClearScreens("C"); break;
                    case 250: manager.Exit(); break;
                }
                return Fades(manager, a, b, c);
            };
            game.Play("wait 1000\n");
            Assert.Equal("B B Leaving 0.00 Visible 1.00 FadeIn 0.00", game.frames[149]);
            Assert.Equal("C C Leaving 0.00 Leaving 0.00 Visible 1.00", game.frames[249]);
            Assert.Equal(" - Leaving 0.00 Leaving 0.00 Leaving 0.00", game.frames.Last());
            Assert.InRange(game.frames.Count, 290, 310);
        }

        [Fact]
        public void SwitchingAwayFromAScreenLeavesTheCoveredOneUnderItCovered() {
            ToolsGame game = new ToolsGame();
            ScreenManager manager = game.screenManager;
            Screen a = new Screen("A"), b = new Screen("B"), c = new Screen("C");
            manager.ShowScreen(a);
            game.Record = () => {
                switch (game.frames.Count) {
                    case 50: manager.ShowScreen(b); break;
                    case 150: manager.SwitchScreens(c); break;
                }
                return Fades(manager, a, b, c);
            };
            game.Play("wait 300\n");
            Assert.Equal("C C Covered 0.00 Leaving 0.00 Visible 1.00", game.frames.Last());
        }

        [Fact]
        public void AScreenManagerWithNothingStackedIsAnErrorUnlessToldNotToExit() {
            ToolsGame game = new ToolsGame();
            Exception error = Assert.Throws<Exception>(() => game.Play("wait 1\n"));
            Assert.StartsWith("Hey Buddy", error.Message);

            // Told not to exit, it runs over an empty stack.
            game = new ToolsGame();
            game.screenManager.ExitGameWhenEmpty = false;
            Assert.Equal("", game.Play("wait 2\nscreen\n"));
        }

        [Fact]
        public void TexturesAreRegisteredOnceLoadedByGroupAndFoundByName() {
            ToolsGame game = new ToolsGame();
            TextureManager manager = TextureManager.textureManager;
            ManagedTexture title = manager.RegistrerTexture(new ManagedTexture("Welcome", "Title", @"Screens\Title"));
            Assert.Same(title, manager.RegistrerTexture(new ManagedTexture("Welcome", "Title", @"Screens\Two")));
            ManagedTexture two = manager.RegistrerTexture(new ManagedTexture("Options", "Two", @"Screens\Two"));
            ManagedTexture otherTitle = manager.RegistrerTexture(new ManagedTexture("Credits", "Title", @"Screens\Credits_Eng"));
            Assert.NotSame(title, otherTitle);
            Assert.Same(title, manager.GetTexture("Title"));
            Assert.Equal(new[] { two }, manager.GetGroup("Options"));

            manager.LoadGroup("Welcome");
            Assert.True(title.IsLoaded);
            Assert.False(two.IsLoaded);
            manager.LoadTexture(two);
            Assert.Equal(new[] { 80, 80 }, new[] { two.texture2D.Width, two.texture2D.Height });
            manager.LoadAll();
            Assert.True(otherTitle.IsLoaded);
            Assert.True(manager.AllLoaded);
            manager.RegistrerTexture(new ManagedTexture("Options", "Three", @"Screens\Three"));
            Assert.False(manager.AllLoaded);

            Assert.Throws<NullReferenceException>(() => manager.GetTexture("Missing"));
            Assert.Throws<NullReferenceException>(() => manager.GetGroup("Missing"));
            Assert.Equal("Use only one manager.", Assert.Throws<Exception>(() => new TextureManager(game)).Message);
        }

        [Fact]
        public void SpritesAreDrawnByAlignmentScaleAndTintTimesTheScreenAlpha() {
            ToolsGame game = new ToolsGame();
            TextureManager manager = TextureManager.textureManager;
            ManagedTexture two = manager.RegistrerTexture(new ManagedTexture("Sprites", "Two", @"Screens\Two"));
            ManagedTexture title = manager.RegistrerTexture(new ManagedTexture("Sprites", "Title", @"Screens\Title"));
            ManagedTexture strip = manager.RegistrerTexture(new ManagedTexture("Sprites", "Strip", "Strip"));
            ManagedSprite topLeft = new ManagedSprite(two, new Vector2(100, 100), ManagedSprite.Alignment.TopLeft, new Color(Color.Red, (byte)102));
            ManagedSprite centre = new ManagedSprite(title, new Vector2(640, 360)) { scale = 0.5f };
            ManagedSprite bottomRight = new ManagedSprite(two, new Vector2(100, 100), ManagedSprite.Alignment.BottomRight, Color.White);
            ManagedSprite right = new ManagedSprite(two, new Vector2(100, 100), ManagedSprite.Alignment.Right, Color.White);
            AnimatedSprite animated = new AnimatedSprite(strip, new Vector2(400, 300), ManagedSprite.Alignment.Bottom, Color.White);
            Screen screen = new Screen("Sprites", false, new List<ManagedSprite> { topLeft, centre, bottomRight, right, animated }) {
                fadingEffect = FadeEffect.Visible, Alpha = 0.5f
            };
            game.screenManager.StackScreen(screen);
            string output = game.Play("wait 2\nscreen\n");
            Assert.Equal("sprite Screens/Two at 100.00,100.00 colour 255,0,0,51\nsprite Screens/Title at 415.00,285.00 colour 255,255,255,128\n"
                         + "sprite Screens/Two at 20.00,20.00 colour 255,255,255,128\nsprite Screens/Two at 20.00,60.00 colour 255,255,255,128\n"
                         + "sprite Strip at 368.00,236.00 colour 255,255,255,128\n", output);
            Assert.Equal(new Rectangle(415, 285, 450, 150), centre.bounding);
            Assert.Equal(new Rectangle(20, 60, 80, 80), right.bounding);
            Assert.Equal(new Rectangle(368, 236, 64, 64), animated.bounding);
        }

        [Fact]
        public void EffectsHandTheirTimeZonesAndFrameToTheShader() {
            ToolsGame game = new ToolsGame();
            TextureManager manager = TextureManager.textureManager;
            ManagedTexture two = manager.RegistrerTexture(new ManagedTexture("Sprites", "Two", @"Screens\Two"));
            ManagedTexture strip = manager.RegistrerTexture(new ManagedTexture("Sprites", "Strip", "Strip"));
            GlowingEffect glowing = new GlowingEffect(game.Content.Load<Effect>(@"Effects\Glowing")) { EffectDuration = 100, MinMultiplicator = 0.3f };
            glowing.GlowingZone[0] = new Vector4(0, 0, 1, 0.5f);
            AnimationEffect animation = new AnimationEffect(game.Content.Load<Effect>("Animation"), 50, 3) { Speed = 10, IsFlipped = true };
            Screen screen = new Screen("Effects", false, new List<ManagedSprite> {
                new ManagedSprite(two, new Vector2(100, 100), glowing), new AnimatedSprite(strip, new Vector2(400, 300), animation) }) {
                fadingEffect = FadeEffect.Visible, Alpha = 1
            };
            game.screenManager.StackScreen(screen);
            string output = game.Play("wait 2\nscreen\nwait 1\nscreen\nwait 1\nscreen\nwait 4\nscreen\n");
            string[] lines = output.Split('\n');
            Assert.Equal("sprite Screens/Two at 60.00,60.00 colour 255,255,255,255 effect Time=33.33 EffectDuration=100.00 AlphaTarget=0.00,0.90 "
                         + "GlowingZone=0.00,0.00,1.00,0.50;0.00,0.00,0.00,0.00 DeniedZone=0.00,0.00,0.00,0.00;0.00,0.00,0.00,0.00 MinMultiplicator=0.30", lines[0]);
            Assert.Equal("sprite Strip at 368.00,268.00 colour 255,255,255,255 effect NumberOfFrames=3 CurrentFrame=2 IsFlipped=True", lines[1]);
            Assert.StartsWith("sprite Screens/Two at 60.00,60.00 colour 255,255,255,255 effect Time=50.00 ", lines[2]);
            // Each draw moves the animation on by one frame at most, however much time has passed.
            Assert.Equal(new[] { "2", "0", "1", "2" }, lines.Where(l => l.Contains("CurrentFrame=")).Select(l => l.Split("CurrentFrame=")[1].Split(' ')[0]));
        }

        [Fact]
        public void TheExampleAnimatesItsSpriteAndEndsAfterEscape() {
            string output = GameRun.Play("wait 60\nscreen\nwait 6\nscreen\nKeys Escape\nwait 100\nscreen\n", program: "Example.dll");
            Assert.Equal("sprite Strip at 368.00,268.00 colour 255,255,255,255 effect NumberOfFrames=4 CurrentFrame=1 IsFlipped=False\n"
                         + "sprite Strip at 368.00,268.00 colour 255,255,255,255 effect NumberOfFrames=4 CurrentFrame=2 IsFlipped=False\n", output);
        }
    }
}
