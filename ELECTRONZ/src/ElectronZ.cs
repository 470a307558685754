/*
 * Runs the shell of a turn-based XNA board game: the constructor sets the window size, the four
 * pads, the screen manager and the board. LoadContent registers the textures and builds every menu
 * screen. Update then acts as a state machine keyed on the active screen's name, moving through
 * Welcome, Option, ColorSelect, Board and Game, with Pause, ControllerLost, GameOver and trial
 * screens pushed on top. Update and Draw share static state with Player, Board and Electron, such
 * as the current player, the played-this-turn flag, the selected cell and the electron list. Draw
 * derives board and player alphas from screen alphas, and UpdateCamera sways the shared View
 * matrix.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MySprites = Tools.Sprites;
using MyEffect = Tools.Effects;
using MyScreen = Tools.Screens;
using MyController = Tools.Inputs;

using System.Globalization;

#endregion

namespace ELECTRONZ
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class ElectronZ : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Member names double as texture-name suffixes through ToString ("_Eng", "_Fr"), so a new
        /// language needs textures registered with names ending in that member's name.
        /// </summary>
        public enum Language { Eng, Fr };

        //Optimatization Constants:
        public const float LLF_YouWillBeThisColor = 0;
        public const float RHF_YouWillBeThisColor = 200;
        public const float ABS_YouWillBeThisColor = .4f;
        /// <summary>
        /// Each LLF/RHF/ABS triple is passed, in that order, as the three arguments of
        /// Controller.AddForce for one feedback event; this triple is the idle reminder fired
        /// during a turn and on the board screen.
        /// </summary>
        public const float LLF_ItsYourTurn = 200;
        public const float RHF_ItsYourTurn = 0;
        public const float ABS_ItsYourTurn = .5f;
        public const float LLF_ElectronLost = 20;
        public const float RHF_ElectronLost = 0;
        public const float ABS_ElectronLost = .4f;
        public const float LLF_ElectronPop = 0;
        public const float RHF_ElectronPop = 20;
        public const float ABS_ElectronPop = .4f;
        public const float LLF_YouDied = 10f;
        public const float RHF_YouDied = 10f;
        public const float ABS_YouDied = .05f;
        /// <summary>
        /// This value is also given to the screen manager's MinAlphaDefault, to the static
        /// Controller.ABSORBTION_RATE and to two glowing effects' MinMultiplicator, so changing it
        /// affects all of them.
        /// </summary>
        public const float RUMBLE_ABSORBTION_RATE = .3f;
        /// <summary>
        /// Clip distances for the projection built in Initialize: geometry nearer than 1 unit or
        /// farther than 10000 units from the camera is cut off.
        /// </summary>
        public const float NearPlane = 1f;
        public const float FarPlane = 10000f;

        // Game services
        public static Game Game;
        public static MyScreen.ScreenManager screenManager;

        // Key parameters, for use in 3d rendering
        public static Matrix World, Projection, View;

        private GraphicsDeviceManager graphics;
        public static SpriteBatch spriteBatch;
        public static SpriteFont scoreFont;
        private MyEffect.GlowingEffect glowingEffect;
        private MyEffect.GlowingEffect fullGlowingEffect;
        private MyEffect.GlowingEffect selectedGlowingEffect;
        private MyEffect.GlowingEffect deniedGlowingEffect;

        /// <summary>
        /// Starts as Eng and every localized sprite in LoadContent is built from it, so SetLanguage
        /// can find those sprites by this suffix.
        /// </summary>
        public static Language language = Language.Eng;
        /// <summary>
        /// Target camera height. StartGame sets it, and UpdateCamera moves GameCameraZ toward it by
        /// at most 1 unit per 10 ms step; going from 80 to 140, for example, takes 60 steps, about
        /// 0.6 s.
        /// </summary>
        static public float cameraZ = 80;
        private float GameCameraZ = 80; //To ensure smooth camera movement
        /// <summary>
        /// Kept within 2..4 by the wrap-around arithmetic in the Option case; CreatePlayers reads
        /// it.
        /// </summary>
        private int NBPlayers = 2;
        /// <summary>
        /// The pad that left the Welcome screen (or last dismissed GameOver); the Option, Board and
        /// trial screens listen to it alone.
        /// </summary>
        private MyController.Controller mainController;
        /// <summary>
        /// One per pad index regardless of NBPlayers, so any pad can answer the screens that poll
        /// all of them.
        /// </summary>
        private MyController.Controller[] controllers;

        /// <summary>
        /// Sway state for UpdateCamera: each axis has a multiplicator that counts down from its
        /// start to minus that value while the matching Value rises and falls.
        /// </summary>
        private float XMultiplicator = 100;
        private int XMax = 4;
        private float YMultiplicator = 120;
        private int YMax = 2;
        private float XValue;
        private float YValue;

        Stars stars;
        public static SoundTrack soundTrack;
        Board board;
        /// <summary>
        /// BoardInfo belongs to no screen: Draw draws it only while Board is active, and
        /// SetLanguage and the board browsing set its texture by name.
        /// </summary>
        MySprites.ManagedSprite BoardInfo;
        
        public static List<MyController.ControllerAction> ActionList
        {
            // Builds a new list on every read, so each controller in the constructor gets its own
            // copy; the action names are the strings later passed to IsPressed.
            get
            {
                List<MyController.ControllerAction> ActionList = new List<MyController.ControllerAction>();
                //1st row 16b, 2nd row 4w + 2b, 3e row 4x + A + B + S + B
                ActionList.Add(new MyController.ControllerAction("L_Up", Buttons.LeftThumbstickUp, Keys.Up));
                ActionList.Add(new MyController.ControllerAction("D_Up", Buttons.DPadUp, Keys.NumPad8));
                ActionList.Add(new MyController.ControllerAction("L_Down", Buttons.LeftThumbstickDown, Keys.Down));
                ActionList.Add(new MyController.ControllerAction("D_Down", Buttons.DPadDown, Keys.NumPad2));

                ActionList.Add(new MyController.ControllerAction("L_Left", Buttons.LeftThumbstickLeft, Keys.Left));
                ActionList.Add(new MyController.ControllerAction("D_Left", Buttons.DPadLeft, Keys.NumPad4));
                ActionList.Add(new MyController.ControllerAction("L_Right", Buttons.LeftThumbstickRight, Keys.Right));
                ActionList.Add(new MyController.ControllerAction("D_Right", Buttons.DPadRight, Keys.NumPad6));

                // Blue toggles the language on Welcome and opens the marketplace on trial screens;
                // Yellow steps the player count up on Option.
                ActionList.Add(new MyController.ControllerAction("Blue", Buttons.X, Keys.X));
                ActionList.Add(new MyController.ControllerAction("Yellow", Buttons.Y, Keys.Y));

                ActionList.Add(new MyController.ControllerAction("Action", Buttons.A, Keys.Space));
                ActionList.Add(new MyController.ControllerAction("Cancel", Buttons.B, Keys.Escape));
                ActionList.Add(new MyController.ControllerAction("Start", Buttons.Start, Keys.Enter));
                ActionList.Add(new MyController.ControllerAction("Back", Buttons.Back, Keys.Back));
                return ActionList;
            }
        }

        /// <summary>
        /// Milliseconds accumulated but not yet consumed by UpdateCamera's 10 ms steps.
        /// </summary>
        double clock=0;
        
        public ElectronZ()
        {
            // The static Game is set first because CreatePlayers and the Action branch pass it to
            // each new Player and Electron.
            Game = this;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            Content.RootDirectory = "Content";

            stars = new Stars(this);
            soundTrack = new SoundTrack(this);

            screenManager = new MyScreen.ScreenManager(this);
            screenManager.MinAlphaDefault = RUMBLE_ABSORBTION_RATE;
            // XNA draws drawable components in ascending DrawOrder, so the board (5) is drawn
            // beneath the screen manager's sprites (10).
            screenManager.DrawOrder = 10;

            controllers = new MyController.Controller[4];
            controllers[0] = new MyController.Controller(this, ActionList, PlayerIndex.One);
            controllers[1] = new MyController.Controller(this, ActionList, PlayerIndex.Two);
            controllers[2] = new MyController.Controller(this, ActionList, PlayerIndex.Three);
            controllers[3] = new MyController.Controller(this, ActionList, PlayerIndex.Four);

            MyController.Controller.ABSORBTION_RATE = RUMBLE_ABSORBTION_RATE;

            // Starts on Small, which matches the Infos_Small texture that LoadContent gives
            // BoardInfo.
            board = new Board(this, Board.BoardNames.Small);
            board.DrawOrder = 5;

            // Registers gamer services, which the Guide trial-mode checks and marketplace calls in
            // Update rely on.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // identity transform, so all of our models will appear at their "natural"
            // size (around the size that they were modeled in).
            World = Matrix.Identity;

            // perspective projection, to give our models depth when they're displayed.
            Projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45.0f), // 45 degree angle
                GraphicsDevice.Viewport.AspectRatio,
                NearPlane, // near clipping plane
                FarPlane); // far clipping plane

            // This will move our model into view, since the model's origin
            // is right in the middle of it by default.
            View = Matrix.CreateLookAt(new Vector3(0, 0, cameraZ), new Vector3(0,0,-200), Vector3.Up);

            // The View built above is replaced on UpdateCamera's first 10 ms step by one that
            // looks at the origin.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Also used by Draw's error path to print an exception message.
            scoreFont = Content.Load<SpriteFont>(@"Fonts\Proggy");

            #region TextureManager
            // Each registration gives a group, a lookup name and a content path. GetTexture looks
            // textures up by name, and CreatePlayers loads the "Player" group by its group name.
            // Localized names end with "_Fr" or "_Eng" so SetLanguage can swap them.
            MySprites.TextureManager tm = MySprites.TextureManager.textureManager;
            tm.RegistrerTexture(new MySprites.ManagedTexture("Welcome","Title", @"Screens\Title"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Welcome", "HowTo_Fr", @"Screens\HowTo_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Welcome", "HowTo_Eng", @"Screens\HowTo_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Welcome","Credits_Fr", @"Screens\Credits_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Welcome", "Credits_Eng", @"Screens\Credits_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Start_Fr_XBOX", @"Screens\Start_Fr_XBOX"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Start_Eng_XBOX", @"Screens\Start_Eng_XBOX"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Press_A_Fr", @"Screens\Press_A_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Press_A_Eng", @"Screens\Press_A_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Press_B_Exit_Fr", @"Screens\Press_B_Exit_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Press_B_Exit_Eng", @"Screens\Press_B_Exit_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Press_A_Continue_Fr", @"Screens\Press_A_Continue_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Press_A_Continue_Eng", @"Screens\Press_A_Continue_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Press_A_Resume_Fr", @"Screens\Press_A_Resume_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Press_A_Resume_Eng", @"Screens\Press_A_Resume_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "SmallExit_Fr_XBOX", @"Screens\SmallExit_Fr_XBOX"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "SmallExit_Eng_XBOX", @"Screens\SmallExit_Eng_XBOX"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Controller_Lost_Fr", @"GamePads\Controller_Lost_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Input_XBOX", "Controller_Lost_Eng", @"GamePads\Controller_Lost_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Options", "Options", @"Screens\Options"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Options", "HowMany_Fr", @"Screens\HowMany_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Options", "HowMany_Eng", @"Screens\HowMany_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Options", "Two", @"Screens\Two"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Options", "Three", @"Screens\Three"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Options", "Four", @"Screens\Four"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board", "BoardSelect_Fr", @"Screens\BoardSelect_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board", "BoardSelect_Eng", @"Screens\BoardSelect_Eng"));
            // Board info textures follow "Infos_" + board name + "_" + language, the pattern used
            // to look them up whenever the board or the language changes.
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Fr", "Infos_Block_Cross_Fr", @"Boards\Infos_Block_Cross_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Eng", "Infos_Block_Cross_Eng", @"Boards\Infos_Block_Cross_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Fr", "Infos_Holes_Fr", @"Boards\Infos_Holes_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Eng", "Infos_Holes_Eng", @"Boards\Infos_Holes_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Fr", "Infos_Large_Fr", @"Boards\Infos_Large_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Eng", "Infos_Large_Eng", @"Boards\Infos_Large_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Fr", "Infos_Medium_Fr", @"Boards\Infos_Medium_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Eng", "Infos_Medium_Eng", @"Boards\Infos_Medium_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Fr", "Infos_Mix_Fr", @"Boards\Infos_Mix_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Eng", "Infos_Mix_Eng", @"Boards\Infos_Mix_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Fr", "Infos_Small_Fr", @"Boards\Infos_Small_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Eng", "Infos_Small_Eng", @"Boards\Infos_Small_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Fr", "Infos_Warriors_Fr", @"Boards\Infos_Warriors_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Eng", "Infos_Warriors_Eng", @"Boards\Infos_Warriors_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Fr", "Infos_Warriors_Pit_Fr", @"Boards\Infos_Warriors_Pit_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Board_Infos_Eng", "Infos_Warriors_Pit_Eng", @"Boards\Infos_Warriors_Pit_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Color", "ColorSelect_Fr", @"Screens\ColorSelect_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Color", "ColorSelect_Eng", @"Screens\ColorSelect_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Player", "GamePad_Red", @"GamePads\GamePad_Red"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Player", "GamePad_Blue", @"GamePads\GamePad_Blue"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Player", "GamePad_Gold", @"GamePads\GamePad_Gold"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Player", "GamePad_Green", @"GamePads\GamePad_Green"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Player", "ScoreBox", @"GamePads\ScoreBox"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Player", "1", @"GamePads\1"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Player", "2", @"GamePads\2"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Player", "3", @"GamePads\3"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Player", "4", @"GamePads\4"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("GameOver", "GameOver", @"Screens\GameOver"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Pause", "Pause", @"Screens\Pause"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Trial", "Trial_Board_Limit_Fr", @"Screens\Trial_Board_Limit_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Trial", "Trial_Board_Limit_Eng", @"Screens\Trial_Board_Limit_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Trial", "Trial_Player_Limit_Fr", @"Screens\Trial_Player_Limit_Fr"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Trial", "Trial_Player_Limit_Eng", @"Screens\Trial_Player_Limit_Eng"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Trial", "X_Language_XBOX", @"Screens\X_Language_XBOX"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Trial", "Share_Fr_XBOX", @"Screens\Share_Fr_XBOX"));
            tm.RegistrerTexture(new MySprites.ManagedTexture("Trial", "Share_Eng_XBOX", @"Screens\Share_Eng_XBOX"));
            #endregion

            //Screens: from bottom to up
            #region Effets
            Rectangle titleSafeArea = GraphicsDevice.Viewport.TitleSafeArea;
            // Centre of the title-safe area, the anchor for most sprites below.
            Vector2 center = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Center.X, GraphicsDevice.Viewport.TitleSafeArea.Center.Y);

            //All glow => for Title Screen
            fullGlowingEffect = new MyEffect.GlowingEffect(Content.Load<Effect>(@"Effects\Glowing"));
            // The full and selected effects are set up the same way but are separate objects, so
            // SetGlowingZoneForNBPlayer can move the selected look between the number sprites
            // without touching sprites that use fullGlowingEffect.
            fullGlowingEffect.GlowingZone[0] = new Vector4(0, 0, 1, 1);
            fullGlowingEffect.AlphaTarget = new Vector2(0, .95f);
            fullGlowingEffect.MinMultiplicator = RUMBLE_ABSORBTION_RATE;

            selectedGlowingEffect = new MyEffect.GlowingEffect(Content.Load<Effect>(@"Effects\Glowing"));
            selectedGlowingEffect.GlowingZone[0] = new Vector4(0, 0, 1, 1);
            selectedGlowingEffect.AlphaTarget = new Vector2(0, .95f);
            selectedGlowingEffect.MinMultiplicator = RUMBLE_ABSORBTION_RATE;

            // Reuses the Effect already loaded for fullGlowingEffect instead of loading the asset
            // again.
            deniedGlowingEffect = new MyEffect.GlowingEffect(fullGlowingEffect.effect);
            deniedGlowingEffect.DeniedZone[0] = new Vector4(0, 0, 1, 1);

            glowingEffect = new MyEffect.GlowingEffect(fullGlowingEffect.effect);
            #endregion

            #region Screen Welcome
            // The logo must stay sprites[0] of Welcome, because Update fades it and cycles its
            // texture through Title, HowTo and Credits by that index.
            MySprites.ManagedSprite LogoSprite = new MySprites.ManagedSprite(tm.GetTexture("Title"), new Vector2(center.X, titleSafeArea.Top), MySprites.ManagedSprite.Alignment.Top, Color.White);
            MySprites.ManagedSprite StartGameSprite = new MySprites.ManagedSprite(tm.GetTexture("Start_" + language.ToString() + "_XBOX"), new Vector2(center.X, titleSafeArea.Bottom), MySprites.ManagedSprite.Alignment.Bottom, fullGlowingEffect);
            // Bottom-aligned at three quarters of the start sprite's height above the safe bottom,
            // so it sits just above that sprite with a quarter overlap.
            MySprites.ManagedSprite LanguageSprite = new MySprites.ManagedSprite(tm.GetTexture("X_Language_XBOX"), new Vector2(center.X, titleSafeArea.Bottom - StartGameSprite.Height*0.75f), MySprites.ManagedSprite.Alignment.Bottom, fullGlowingEffect);
            screenManager.Screens.Add(new MyScreen.Screen("Welcome", false, new List<MySprites.ManagedSprite>() { LogoSprite, StartGameSprite, LanguageSprite }));
            #endregion

            #region Screen Options
            MySprites.ManagedSprite OptionSprite = new MySprites.ManagedSprite(tm.GetTexture("Options"), new Vector2(center.X, titleSafeArea.Top), MySprites.ManagedSprite.Alignment.Top, Color.White);
            MySprites.ManagedSprite HowManyPlayers = new MySprites.ManagedSprite(tm.GetTexture("HowMany_" + language.ToString()), new Vector2(center.X, titleSafeArea.Top + OptionSprite.Height), MySprites.ManagedSprite.Alignment.Top, Color.White);
            // The number sprites are spaced 100 pixels apart around the centre, and Two starts
            // selected to match the initial NBPlayers of 2.
            MySprites.ManagedSprite TwoSprite = new MySprites.ManagedSprite(tm.GetTexture("Two"), new Vector2(center.X - 100, center.Y), selectedGlowingEffect);
            MySprites.ManagedSprite ThreeSprite = new MySprites.ManagedSprite(tm.GetTexture("Three"), new Vector2(center.X, center.Y), deniedGlowingEffect);
            MySprites.ManagedSprite FourSprite = new MySprites.ManagedSprite(tm.GetTexture("Four"), new Vector2(center.X + 100, center.Y), deniedGlowingEffect);
            MySprites.ManagedSprite BackSprite = new MySprites.ManagedSprite(tm.GetTexture("SmallExit_" + language.ToString() + "_XBOX"), new Vector2(titleSafeArea.Left, titleSafeArea.Top), MySprites.ManagedSprite.Alignment.TopLeft, fullGlowingEffect);
            MySprites.ManagedSprite NextScreen = new MySprites.ManagedSprite(tm.GetTexture("Press_A_Continue_" + language.ToString()), new Vector2(center.X, titleSafeArea.Bottom), MySprites.ManagedSprite.Alignment.Bottom, fullGlowingEffect);
            // SetGlowingZoneForNBPlayer looks up "Two", "Three" and "Four" on this screen by name.
            screenManager.Screens.Add(new MyScreen.Screen("Option", false, new List<MySprites.ManagedSprite>() { OptionSprite, BackSprite, NextScreen, HowManyPlayers, TwoSprite, ThreeSprite, FourSprite }));
            #endregion

            #region Board Screen
            // StartGameSprite is the same object already on the Welcome screen, so both screens
            // show one shared sprite.
            MySprites.ManagedSprite BoardScreenSprite = new MySprites.ManagedSprite(tm.GetTexture("BoardSelect_" + language.ToString()), new Vector2(center.X, titleSafeArea.Top), MySprites.ManagedSprite.Alignment.Top, Color.White);
            //StartGameSprite already done
            screenManager.Screens.Add(new MyScreen.Screen("Board", false, new List<MySprites.ManagedSprite>() { BoardScreenSprite, StartGameSprite }));

            // Scaled up and hidden; Draw sets its ScreenAlpha from the Board screen's alpha each
            // frame.
            BoardInfo = new MySprites.ManagedSprite(tm.GetTexture("Infos_Small_" + language.ToString()), new Vector2(titleSafeArea.Right, center.Y), MySprites.ManagedSprite.Alignment.Right, Color.White);
            BoardInfo.scale = 1.25f;
            BoardInfo.ScreenAlpha = 0;

            MySprites.ManagedSprite ColorSelectSprite = new MySprites.ManagedSprite(tm.GetTexture("ColorSelect_" + language.ToString()), new Vector2(titleSafeArea.Right, center.Y), MySprites.ManagedSprite.Alignment.Right, Color.White);
            // Must be sprites[1] of ColorSelect, because Update fades it and moves it beside the
            // current player's pad icon. It starts fully transparent so the first fade-in begins
            // at zero.
            MySprites.ManagedSprite PressToValidate = new MySprites.ManagedSprite(tm.GetTexture("Press_A_" + language.ToString()), new Vector2(titleSafeArea.Left, center.Y), MySprites.ManagedSprite.Alignment.Left, fullGlowingEffect, new Color(Color.White, (byte)0));
            PressToValidate.tintColor.A = 0;
            screenManager.Screens.Add(new MyScreen.Screen("ColorSelect", false, new List<MySprites.ManagedSprite>() { ColorSelectSprite, PressToValidate }));
            #endregion

            #region Screen Type de Lost Controller
            MySprites.ManagedSprite ControllerLostSprite = new MySprites.ManagedSprite(tm.GetTexture("Controller_Lost_" + language.ToString()), new Vector2(center.X, titleSafeArea.Top), MySprites.ManagedSprite.Alignment.Top, Color.White);
            // Rebuilt as new objects so the lost-controller screen can centre them independently
            // of the ColorSelect screen's sprites.
            ColorSelectSprite = new MySprites.ManagedSprite(tm.GetTexture("ColorSelect_" + language.ToString()), center, MySprites.ManagedSprite.Alignment.Center, Color.White);
            PressToValidate = new MySprites.ManagedSprite(tm.GetTexture("Press_A_" + language.ToString()), new Vector2(center.X, titleSafeArea.Bottom), MySprites.ManagedSprite.Alignment.Bottom, fullGlowingEffect, Color.White);
            // Update tints sprites[0] and sprites[1] of this screen with the current player's
            // colour.
            screenManager.Screens.Add(new MyScreen.Screen("ControllerLost", false, new List<MySprites.ManagedSprite>() { ControllerLostSprite, ColorSelectSprite, PressToValidate }));
            #endregion

            //Toujours en arriere pour ne pas afficher l'autre au debut
            screenManager.Screens.Add(new MyScreen.Screen("Game"));
            #region Pause Screen
            MySprites.ManagedSprite PauseSprite = new MySprites.ManagedSprite(tm.GetTexture("Pause"), new Vector2(center.X, titleSafeArea.Top), MySprites.ManagedSprite.Alignment.Top, Color.White);
            // Resume is bottom-aligned and Exit top-aligned on the same centre point, so they
            // stack just above and below the middle.
            MySprites.ManagedSprite PressToResume = new MySprites.ManagedSprite(tm.GetTexture("Press_A_Resume_" + language.ToString()), center, MySprites.ManagedSprite.Alignment.Bottom, fullGlowingEffect);
            MySprites.ManagedSprite PressToExit = new MySprites.ManagedSprite(tm.GetTexture("Press_B_Exit_" + language.ToString()), center, MySprites.ManagedSprite.Alignment.Top, fullGlowingEffect);
            screenManager.Screens.Add(new MyScreen.Screen("Pause", false, new List<MySprites.ManagedSprite>() { PauseSprite, PressToResume, PressToExit }));
            #endregion
            #region Screen GameOver
            // Update tints this sprite with the winner's colour when the game ends.
            MySprites.ManagedSprite WinSprite = new MySprites.ManagedSprite(tm.GetTexture("GameOver"), center);
            screenManager.Screens.Add(new MyScreen.Screen("GameOver", true, new List<MySprites.ManagedSprite>() { WinSprite }));
            #endregion

            #region Screen Trial_Player_Limit
            MySprites.ManagedSprite TrialSprite = new MySprites.ManagedSprite(tm.GetTexture("Trial_Player_Limit_" + language.ToString()), center);
            screenManager.Screens.Add(new MyScreen.Screen("Trial_Player_Limit", true, new List<MySprites.ManagedSprite>() { TrialSprite }));
            #endregion
            #region Screen Trial_Board_Limit
            MySprites.ManagedSprite TrialBoardSprite = new MySprites.ManagedSprite(tm.GetTexture("Trial_Board_Limit_" + language.ToString()), center);
            screenManager.Screens.Add(new MyScreen.Screen("Trial_Board_Limit", true, new List<MySprites.ManagedSprite>() { TrialBoardSprite }));
            #endregion

            // Welcome is shown first; the Update cases below follow from whichever screen is
            // active.
            screenManager.ShowScreen(screenManager.GetScreen("Welcome"));

            // Because language starts as Eng, this swaps textures only when the culture name
            // starts with "fr": "fr-CA" switches to Fr, while "en-US" leaves Eng untouched.
            SetLanguage(CultureInfo.CurrentCulture.Name.StartsWith("fr") ? Language.Fr : Language.Eng);
  
        }

        /// <summary>
        /// Does nothing when the language is unchanged. Otherwise it swaps every screen sprite
        /// whose name carries the old suffix for the texture named with the new one, then updates
        /// BoardInfo.
        /// </summary>
        public void SetLanguage(Language newLanguage)
        {
            if (language != newLanguage)
            {
                //Change all textures:
                foreach (MyScreen.Screen screen in screenManager.Screens)
                    foreach (MySprites.ManagedSprite sprite in screen.sprites)
                        if (sprite.Name.Contains("_" + language.ToString()))
                        {
                            // Derives the counterpart name by swapping the suffix, e.g.
                            // "Press_A_Continue_Eng" becomes "Press_A_Continue_Fr".
                            string newName = sprite.texture.name.Replace("_" + language.ToString(), "_" + newLanguage.ToString());
                            sprite.texture = MySprites.TextureManager.textureManager.GetTexture(newName);
                        }
                // BoardInfo is in no screen's sprite list, so the loop above misses it and it is
                // set here from the current board name.
                BoardInfo.texture = MySprites.TextureManager.textureManager.GetTexture("Infos_" + board.boardName + "_" + newLanguage);
                // Assigned last because the loop matches sprites by the old language's suffix.
                language = newLanguage;
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            try{
            // The camera sways every frame whatever screen is showing.
            UpdateCamera(gameTime);

            MyController.Controller playerController = null;
            if (screenManager.TopScreen == "Welcome")
            {
                // Restarts the menu cue whenever it is stopped or only prepared while Welcome is
                // on top.
                if (soundTrack.Menu.IsStopped || soundTrack.Menu.IsPrepared)
                {
                    soundTrack.PlayCue(ref soundTrack.Menu);
                }
            }

            if (screenManager.ActiveScreen != null)
            {
                switch(screenManager.ActiveScreen.Name)
                {
                    case "Game":
                        // The first frame of a game has no current player yet, so NextPlayer
                        // selects one.
                        if (Player.CurrentPlayer == null) Player.NextPlayer(); //Premier Joueur
                        playerController = Player.CurrentPlayer.Controller;
                        // Checked only before the player has moved, so a disconnect during a chain
                        // reaction does not interrupt it. Returning here also skips base.Update
                        // for this frame.
                        if (!playerController.IsConnected && !Player.PlayerDidPlay)
                        {
                            soundTrack.GameMusic.Pause();
                            soundTrack.PlayCue(ref soundTrack.GameOver);
                            screenManager.ShowScreen("ControllerLost");
                            screenManager.GetScreen("ControllerLost").sprites[0].tintColor = Player.CurrentPlayer.Color;
                            screenManager.GetScreen("ControllerLost").sprites[1].tintColor = Player.CurrentPlayer.Color;
                            return;
                        }
                        // Back, Cancel or Start pauses the game; the Pause case handles resuming
                        // or quitting.
                        if (playerController.IsPressed("Back") || playerController.IsPressed("Cancel") || playerController.IsPressed("Start"))
                        {
                            soundTrack.GameMusic.Pause();
                            screenManager.ShowScreen("Pause");
                            soundTrack.PlayCue(ref soundTrack.GameOver);
                            return;
                        }

                        // After a move this branch runs every frame until all electrons are
                        // stable, so the game-over test can fire while a reaction is still
                        // spreading.
                        if (Player.PlayerDidPlay)
                        {
                            // A score of -1 is kept as is (the first placement below turns -1 into
                            // 1), so such a player still counts as in the game.
                            foreach (Player player in Player.players)
                                player.score = player.score == -1? -1:0;
                            // Rebuilds every score from scratch: each electron adds one to the
                            // player of its colour, and electrons whose colour maps to no player
                            // are skipped.
                            foreach (Electron electron in Electron.allElectrons)
                            {
                                Player currentPlayer = Player.GetPlayer(electron.color);
                                if (currentPlayer != null)
                                    currentPlayer.score++;
                            }

                            List<Player> notLostPlayer = new List<Player>();
                            foreach (Player player in Player.players)
                            {
                                // For example, three players with scores 0, 5 and -1 leave two in
                                // notLostPlayer, so the game continues.
                                if (player.score > 0 || player.score == -1) 
                                    notLostPlayer.Add(player);
                            }
                            // With fewer than two players still holding electrons or still to
                            // play, the game ends, shown in the colour of the one left; with none
                            // left, in that of CurrentPlayer, who just moved.
                            if (notLostPlayer.Count < 2)
                            {
                                screenManager.ShowScreen("GameOver");
                                screenManager.GetScreen("GameOver").sprites[0].tintColor = notLostPlayer.Count == 1 ? notLostPlayer[0].Color : Player.CurrentPlayer.Color;
                                soundTrack.StopCue(ref soundTrack.GameMusic);
                                soundTrack.PlayCue(ref soundTrack.GameOver);
                            }

                            else if (Electron.AreAllStable) //Sinon on attente la fin du mvt
                                Player.NextPlayer();
                        }

                        else
                        {
                            // The cursor starts on the cell where this player last played, or at
                            // (0,0) if the player has no recorded position.
                            if (!Board.SelectedCell.HasValue && Player.CurrentPlayer.boardPosition.HasValue)
                                Board.SelectedCell = board.cells[Player.CurrentPlayer.boardPosition.Value.X, Player.CurrentPlayer.boardPosition.Value.Y];
                            else if (!Board.SelectedCell.HasValue)
                                Board.SelectedCell = board.cells[0, 0];
                            // Idle timer since this player's last cursor move, reset by any
                            // direction press below.
                            Player.LastPlayerInput += gameTime.ElapsedGameTime;

                            // Fires when the elapsed time is in second 4 of each 5-second window
                            // and has just crossed a 500 ms boundary. At 16 ms frames, 4.012 s
                            // gives 12 < 16 and so does 4.510 s (10 < 16), so the pad rumbles
                            // twice per 5 s of idling.
                            if (Player.LastPlayerInput.Seconds % 5 == 4 && (Player.LastPlayerInput.Milliseconds % 500) < gameTime.ElapsedGameTime.Milliseconds)
                                playerController.AddForce(LLF_ItsYourTurn, RHF_ItsYourTurn, ABS_ItsYourTurn);

                            // Each direction is tested separately, so left and down pressed in one
                            // frame move the cursor on both axes. Moves at the board edge are
                            // ignored but still reset the idle timer.
                            if (playerController.IsPressed("L_Left") || playerController.IsPressed("D_Left"))
                            {
                                if (Board.SelectedCell.Value.X > 0)
                                    SelectCell(Board.SelectedCell.Value.X - 1, Board.SelectedCell.Value.Y);
                                Player.LastPlayerInput = TimeSpan.Zero;
                            }
                            if (playerController.IsPressed("L_Right") || playerController.IsPressed("D_Right"))
                            {
                                if (Board.SelectedCell.Value.X < board.Width - 1)
                                    SelectCell(Board.SelectedCell.Value.X + 1, Board.SelectedCell.Value.Y);
                                Player.LastPlayerInput = TimeSpan.Zero;
                            }
                            if (playerController.IsPressed("L_Up") || playerController.IsPressed("D_Up"))
                            {
                                if (Board.SelectedCell.Value.Y > 0)
                                    SelectCell(Board.SelectedCell.Value.X, Board.SelectedCell.Value.Y - 1);
                                Player.LastPlayerInput = TimeSpan.Zero;
                            }
                            if (playerController.IsPressed("L_Down") || playerController.IsPressed("D_Down"))
                            {
                                if (Board.SelectedCell.Value.Y < board.Height - 1)
                                    SelectCell(Board.SelectedCell.Value.X, Board.SelectedCell.Value.Y + 1);
                                Player.LastPlayerInput = TimeSpan.Zero;
                            }
                        }
                        // A move is allowed only once per turn and only with a selected cell.
                        if ( playerController.IsPressed( "Action" ) && !Player.PlayerDidPlay && Board.SelectedCell.HasValue )
                        {
                            Cell CurrentCell = Board.SelectedCell.Value;
                            // A cell can be played if it is empty or its first electron has the
                            // current player's colour, and only if its cellStyle is positive.
                            if (CurrentCell.electrons.Count == 0 || CurrentCell.electrons[0].color == Player.CurrentPlayer.Color) //Mon Electron
                                if (CurrentCell.cellStyle > 0)
                                {
                                    // A score of -1 becomes 1; otherwise the score is incremented.
                                    // The recount on the next frame overwrites it anyway.
                                    Player.CurrentPlayer.score = Player.CurrentPlayer.score == -1 ? 1 : Player.CurrentPlayer.score + 1;
                                    CurrentCell.ReceiveElectron(new Electron(Game, Player.CurrentPlayer.Color));
                                    // Setting PlayerDidPlay switches the next frames to the
                                    // recount branch. The stored position lets this player's next
                                    // turn start from the same cell, and clearing the selection
                                    // hides the cursor.
                                    Player.PlayerDidPlay = true;
                                    Player.CurrentPlayer.boardPosition = new Point(CurrentCell.X, CurrentCell.Y);
                                    Board.SelectedCell = null;
                                }
                        }
                        break;

                    case "Welcome":
                        // Any pad may toggle the language here, since no main controller has been
                        // chosen yet.
                        foreach (MyController.Controller controller in controllers)
                        {
                            if (controller.IsPressed("Blue"))
                                SetLanguage(language == Language.Eng ? Language.Fr : Language.Eng);
                        }

                        //Title, How To and Credits take turns
                        if (gameTime.TotalGameTime.Seconds % 15 == 5)
                            screenManager.GetScreen("Welcome").sprites[0].tintColor.A = (byte)(255f * (1f - gameTime.TotalGameTime.Milliseconds / 1000f));
                        // The logo fades out during second 5 of each 15 s cycle (at 5.25 s its
                        // alpha is 255 × 0.75 = 191) and fades back in during second 6. It is
                        // forced opaque in second 7.
                        if (gameTime.TotalGameTime.Seconds % 15 == 6)
                        {
                            screenManager.GetScreen("Welcome").sprites[0].tintColor.A = (byte)(255 * gameTime.TotalGameTime.Milliseconds / 1000f);
                            // True only on the first frame of second 6, when the logo is fully
                            // transparent, so the texture changes exactly once per cycle while
                            // hidden.
                            if (gameTime.TotalGameTime.Milliseconds < gameTime.ElapsedGameTime.Milliseconds)
                            {
                                // Cycles Title to HowTo to Credits and back to Title, picking the
                                // localized variants for the current language.
                                switch (screenManager.GetScreen("Welcome").sprites[0].Name)
                                {
                                    case "Title":
                                        screenManager.GetScreen("Welcome").sprites[0].texture = MySprites.TextureManager.textureManager.GetTexture("HowTo_" + language.ToString());
                                        break;
                                    case "HowTo_Fr":
                                    case "HowTo_Eng":
                                        screenManager.GetScreen("Welcome").sprites[0].texture = MySprites.TextureManager.textureManager.GetTexture("Credits_" + language.ToString());
                                        break;
                                    case "Credits_Fr":
                                    case "Credits_Eng":
                                        screenManager.GetScreen("Welcome").sprites[0].texture = MySprites.TextureManager.textureManager.GetTexture("Title");
                                        break;
                                }
                            }
                        }
                        if (gameTime.TotalGameTime.Seconds % 15 == 7)
                            screenManager.GetScreen("Welcome").sprites[0].tintColor.A = 255;

                        foreach (MyController.Controller controller in controllers)
                        {
                            // Back or Cancel on any pad leaves the game from the title screen.
                            if ( controller.IsPressed( "Back" ) || controller.IsPressed( "Cancel" ) )
                            {
                                screenManager.Exit();
                                soundTrack.StopCue(ref soundTrack.Menu);
                                return;
                            }
                            if ( controller.IsPressed( "Action" ) || controller.IsPressed( "Start" ))
                            {
                                // Whichever pad starts is the only one the Option, Board and trial
                                // screens listen to afterwards.
                                mainController = controller;
                                screenManager.SwitchScreens("Option");
                                return;
                            }
                        }
                        // Reached only on frames with no exit or start press, so textures keep
                        // loading while the title screen idles.
                        MySprites.TextureManager.textureManager.LoadAll();
                        break;

                    #region Option
                    case "Option":
                        // Losing the main pad, or pressing Back or Cancel, drops everything back
                        // to Welcome.
                        if (!mainController.IsConnected) screenManager.ClearScreens("Welcome");
                        if (mainController.IsPressed("Back") || mainController.IsPressed("Cancel"))
                            screenManager.ClearScreens("Welcome");
                        if (mainController.IsPressed("Action") || mainController.IsPressed("Start"))
                        {
                            // In trial mode only two players are allowed; any other count shows
                            // the trial notice instead of colour selection.
                            if (Guide.IsTrialMode && NBPlayers!=2)
                                screenManager.ShowScreen(screenManager.GetScreen("Trial_Player_Limit"));
                            else
                                screenManager.ShowScreen("ColorSelect");
                            board.SelectBoard(board.boardName);

                            // Runs on both branches, so the players already exist once the trial
                            // notice is dismissed.
                            CreatePlayers();
                        }

                        //Player Number
                        if (mainController.IsPressed("L_Left") || mainController.IsPressed("D_Left"))
                        { NBPlayers = 2 + (NBPlayers % 3); SetGlowingZoneForNBPlayer(); }
                        // The Left branch maps 2→4, 3→2 and 4→3 through 2 + N % 3. Right or Yellow
                        // maps 2→3, 3→4 and 4→2 through 2 + (N-1) % 3. Both keep NBPlayers within
                        // 2..4 and refresh the highlight.
                        if (mainController.IsPressed("L_Right") || mainController.IsPressed("D_Right") || mainController.IsPressed("Yellow"))
                        { NBPlayers = 2 + (NBPlayers-1) % 3; SetGlowingZoneForNBPlayer(); }
                        break;
                    #endregion

                    #region Trial_Player_Limit
                    case "Trial_Player_Limit":
                        // The notice stays up only while trial mode holds and none of Action, Back
                        // or Cancel is pressed; Blue opens the marketplace for the main pad's
                        // index. In every other case the notice is closed.
                        if (Guide.IsTrialMode && !mainController.IsPressed("Action") && !mainController.IsPressed("Back") && !mainController.IsPressed("Cancel"))
                        {
                            if (mainController.IsPressed("Blue"))
                                if (mainController.PlayerIndex!=null)
                                    Guide.ShowMarketplace((PlayerIndex)mainController.PlayerIndex);
                        }
                        else screenManager.LeaveScreen();
                        break;
                    #endregion

                    #region Board
                    case "Board":
                        if (!mainController.IsConnected) screenManager.ClearScreens("Welcome");
                        Player.LastPlayerInput += gameTime.ElapsedGameTime;

                        // The same idle reminder used during a turn, sent to the main pad while
                        // the board choice waits.
                        if (Player.LastPlayerInput.Seconds % 5 == 4 && (Player.LastPlayerInput.Milliseconds % 500) < gameTime.ElapsedGameTime.Milliseconds)
                            mainController.AddForce(LLF_ItsYourTurn, RHF_ItsYourTurn, ABS_ItsYourTurn);
                        // Going back clears every player's pad, so colour selection reassigns a
                        // pad to each player again.
                        if (mainController.IsPressed("Back") || mainController.IsPressed("Cancel"))
                        {
                            screenManager.LeaveScreen();
                            foreach (Player player in Player.players) player.Controller = null;
                            return;
                        }
                        if (mainController.IsPressed("Action") || mainController.IsPressed("Start"))
                        {
                            // In trial mode only the Small and Block_Cross boards may start a
                            // game.
                            if (Guide.IsTrialMode && board.boardName != Board.BoardNames.Small && board.boardName != Board.BoardNames.Block_Cross)
                            {
                                screenManager.ShowScreen(screenManager.GetScreen("Trial_Board_Limit"));
                            }
                            else StartGame();
                        }

                        // Any player's pad can browse boards. The break stops after the first pad
                        // with a left or right press, so each frame moves at most one board.
                        foreach (Player player in Player.players)
                        {
                            if (player.Controller.IsPressed("L_Left") || player.Controller.IsPressed("D_Left"))
                            {
                                board.PrevBoard();
                                BoardInfo.texture = MySprites.TextureManager.textureManager.GetTexture("Infos_" + board.boardName + "_" + language);
                                break;
                            }
                            if (player.Controller.IsPressed("L_Right") || player.Controller.IsPressed("D_Right"))
                            {
                                board.NextBoard();
                                BoardInfo.texture = MySprites.TextureManager.textureManager.GetTexture("Infos_" + board.boardName + "_" + language);
                                break;
                            }
                            if (player.Controller.IsPressed("Action"))
                                mainController.AddForce(LLF_ItsYourTurn, RHF_ItsYourTurn, ABS_ItsYourTurn);
                        }
                        break;
                    #endregion

                    #region Trial_Board_Limit
                    case "Trial_Board_Limit":
                        if (Guide.IsTrialMode && !mainController.IsPressed("Action") && !mainController.IsPressed("Start") && !mainController.IsPressed("Back") && !mainController.IsPressed("Cancel"))
                        {
                            if (mainController.IsPressed("Blue"))
                                if (mainController.PlayerIndex != null)
                                    Guide.ShowMarketplace((PlayerIndex)mainController.PlayerIndex);
                        }
                        else
                        {
                            screenManager.LeaveScreen();
                            // Leaving the trial notice falls back to Block_Cross, one of the two
                            // boards allowed in trial mode, and refreshes the info texture to
                            // match.
                            board.SelectBoard(Board.BoardNames.Block_Cross);
                            BoardInfo.texture = MySprites.TextureManager.textureManager.GetTexture("Infos_" + board.boardName + "_" + language);
                        }
                        break;
                    #endregion

                    #region ColorSelect
                    case "ColorSelect":
                        // While the current player has no connected pad, the prompt fades in and
                        // then waits for any pad to claim the player.
                        if ( Player.CurrentPlayer.Controller == null || !Player.CurrentPlayer.Controller.IsConnected)
                        {
                            if ( screenManager.ActiveScreen.sprites[ 1 ].tintColor.A < 255 )
                            {
                                float ColorA = screenManager.ActiveScreen.sprites[ 1 ].tintColor.A / 255f;

                                // Alpha rises by elapsed seconds each frame: at about 16.7 ms per
                                // frame it gains 0.0167, so it reaches opaque in roughly one
                                // second.
                                float alpha = ColorA + (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f;
                                screenManager.ActiveScreen.sprites[1].tintColor = new Color(Color.White, alpha);
                                // Places the prompt one pad-icon width to the right of the current
                                // player's icon.
                                screenManager.ActiveScreen.sprites[1].Position = Player.CurrentPlayer.Position + new Vector2(MySprites.TextureManager.textureManager.GetTexture("GamePad_Red").texture2D.Width, 0);
                            }
                            else
                            {
                                screenManager.GetScreen(screenManager.TopScreen).sprites[1].tintColor.A = 255;
                                // Back or Cancel on the main pad returns to Option and clears
                                // every player's pad.
                                if ( mainController.IsPressed("Cancel") || mainController.IsPressed("Back") )
                                {
                                    screenManager.LeaveScreen();
                                    foreach (Player player in Player.players) player.Controller = null;
                                }
                                foreach ( MyController.Controller controller in controllers )
                                    {
                                        if ( controller.IsPressed( "Action" ) || controller.IsPressed( "Start" ))
                                        {
                                            // Any pad pressing Action or Start becomes this
                                            // player's pad, rumbles as confirmation and hides the
                                            // prompt. Each press in a frame overwrites the
                                            // previous one.
                                            Player.CurrentPlayer.Controller = controller;
                                            controller.AddForce(LLF_YouWillBeThisColor, RHF_YouWillBeThisColor, ABS_YouWillBeThisColor);
                                            screenManager.GetScreen(screenManager.TopScreen).sprites[1].tintColor.A = 0;
                                        }
                                    }
                            }
                        }
                        else
                        {
                            // Once the current player has a pad, the prompt fades out by elapsed
                            // seconds per frame; at zero alpha the turn passes to the next player.
                            if ( screenManager.ActiveScreen.sprites[ 1 ].tintColor.A > 0 )
                            {
                                float ColorA = screenManager.ActiveScreen.sprites[1].tintColor.A / 255f;

                                float alpha = ColorA - (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f;
                                screenManager.ActiveScreen.sprites[1].tintColor = new Color(screenManager.ActiveScreen.sprites[1].tintColor, alpha);
                            }
                            else
                            {
                                Player.NextPlayer();
                                // Board is shown only when NextPlayer lands on a player who
                                // already holds a connected pad, which happens once every player
                                // has been assigned one.
                                if (Player.CurrentPlayer.Controller != null && Player.CurrentPlayer.Controller.IsConnected)
                                    screenManager.ShowScreen("Board");
                            }
                        }
                        break;
                    #endregion

                    #region Type of Playing Controller Lost
                    case "ControllerLost":
                        foreach (MyController.Controller controller in controllers)
                        {
                            if (controller.IsPressed("Action") || controller.IsPressed("Start"))
                            { //soit le controller s'est reconnecter, soit on en a branche un autre et on prend sa position en haut a gauche
                                // Either the lost pad reconnected or another pad took over; both
                                // resume the paused music.
                                Player.CurrentPlayer.Controller = controller;
                                controller.AddForce(LLF_YouWillBeThisColor, RHF_YouWillBeThisColor, ABS_YouWillBeThisColor);
                                screenManager.LeaveScreen();
                                soundTrack.StopCue(ref soundTrack.GameOver);
                                soundTrack.GameMusic.Resume();
                            }
                            else if (controller.IsPressed("Cancel") || controller.IsPressed("Back"))
                            { //Ou alors il remet boot sans appuyer sur le bouton central, il a donc perdu, mais c'etait son 1e coup
                                //Fera l'effet de juste clearnup l'ecran
                                Player.CurrentPlayer.score = 0;
                                // Colours are compared through ToVector3, which ignores alpha,
                                // because Draw rewrites each player's alpha every frame.
                                foreach (Electron electron in Electron.allElectrons)
                                    if (electron.color.ToVector3() == Player.CurrentPlayer.Color.ToVector3())
                                        electron.color = GameColors.Neutral;
                                // Marking the turn as played sends the Game case through its
                                // recount on the next frame; with no electrons left this player
                                // counts as lost.
                                Player.PlayerDidPlay = true;
                                screenManager.LeaveScreen();
                                soundTrack.StopCue(ref soundTrack.GameOver);
                                soundTrack.GameMusic.Resume();
                            }
                        }
                        break;
                    #endregion

                    #region Pause
                    case "Pause":
                        playerController = Player.CurrentPlayer.Controller;
                        // The lost-controller screen is pushed without returning, so this frame's
                        // presses are still read below.
                        if (!playerController.IsConnected)
                        {
                            screenManager.ShowScreen("ControllerLost");
                        }
                        // Cancel quits the game back to the title screen.
                        if (playerController.IsPressed("Cancel"))
                        {
                            soundTrack.StopCue(ref soundTrack.GameMusic);
                            EndGame();
                            soundTrack.StopCue(ref soundTrack.GameOver);
                        }
                        // Back, Action or Start resumes the game and its music.
                        if (playerController.IsPressed("Back") || playerController.IsPressed("Action") || playerController.IsPressed("Start"))
                        {
                            soundTrack.GameMusic.Resume();
                            screenManager.LeaveScreen();
                            soundTrack.StopCue(ref soundTrack.GameOver);
                        }
                        break;
                    #endregion

                    #region GameOver
                    case "GameOver":
                        foreach (MyController.Controller controller in controllers)
                        {
                            // Any pad can dismiss the result and becomes the main pad for the next
                            // round.
                            if (controller.IsPressed("Back") || controller.IsPressed("Cancel") || controller.IsPressed("Action") || controller.IsPressed("Start"))
                            {
                                mainController = controller;
                                EndGame();
                            }
                        }
                        break;
                    #endregion
                }
            }
            }catch(Exception) {}
            // Each return above skips this call, so registered components are not updated on those
            // frames.
            base.Update(gameTime);
        }

        /// <summary>
        /// Rebuilds the player list for NBPlayers, with fall-through so each count adds its own
        /// colours.
        /// </summary>
        private void CreatePlayers()
        {
            // Loads the "Player" group, which the pad icon width read below depends on.
            MySprites.TextureManager.textureManager.LoadGroup("Player");
            Rectangle titleSafeArea = GraphicsDevice.Viewport.TitleSafeArea;
            Player.players.Clear();
                // Cases fall through and insert at index 0, so the list always ends up ordered
                // Red, Green, Blue, Gold, trimmed to the player count.
                switch (NBPlayers)
                {
                    case 4:
                        Player.players.Add(new Player(Game, GameColors.Gold));
                        // Player k sits at integer Height / (N+1) × k; for a height of 648 and
                        // four players, 648 / 5 = 129, giving 129, 258, 387 and 516.
                        Player.players[0].Position = new Vector2(titleSafeArea.Left, titleSafeArea.Height / (NBPlayers + 1) * 4);
                        goto case 3;

                    case 3:
                        Player.players.Insert(0, new Player(Game, GameColors.Blue));
                        Player.players[0].Position = new Vector2(titleSafeArea.Left, titleSafeArea.Height / (NBPlayers + 1) * 3);
                        goto case 2;

                    case 2:
                        Player.players.Insert(0, new Player(Game, GameColors.Green));
                        Player.players[0].Position = new Vector2(titleSafeArea.Left, titleSafeArea.Height / (NBPlayers + 1) * 2);

                        Player.players.Insert(0, new Player(Game, GameColors.Red));
                        Player.players[0].Position = new Vector2(titleSafeArea.Left, titleSafeArea.Height / (NBPlayers + 1));
                        break;
                }

            // Colour selection starts with players[0].
            Player.CurrentPlayer = Player.players[0]; //Premier Joueur (First is always players[0]
            int gamePadWidth = MySprites.TextureManager.textureManager.GetTexture("GamePad_Red").texture2D.Width;
                    // Puts the validation prompt beside the first player's icon before the
                    // ColorSelect screen fades it in.
                    screenManager.GetScreen("ColorSelect").sprites[1].Position = new Vector2(Player.players[0].Position.X + gamePadWidth, Player.players[0].Position.Y);

        }

        private void StartGame()
        {
            // Sets the target height from the chosen board, and UpdateCamera eases the actual
            // camera toward it.
            ElectronZ.cameraZ = board.SelectCameraZ - 60;
            // Clears the screen stack down to Game, so the menus no longer show during play.
            screenManager.ClearScreens("Game");
            soundTrack.StopCue(ref soundTrack.Menu);
            soundTrack.PlayCue(ref soundTrack.GameMusic);
        }
        /// <summary>
        /// Stops game sounds, clears the cursor, kills every electron and returns to Welcome with
        /// menu music.
        /// </summary>
        private void EndGame()
        {
            soundTrack.StopCue(ref soundTrack.GameMusic);
            soundTrack.StopCue(ref soundTrack.GameOver);
            Board.SelectedCell = null;
            foreach (Electron electron in Electron.allElectrons)
                electron.IsAlive = false;
            screenManager.ClearScreens("Welcome");
            soundTrack.PlayCue(ref soundTrack.Menu);
        }

        /// <summary>
        /// Callers check the board bounds before calling.
        /// </summary>
        private bool SelectCell(int x, int y)
        {
            Board.SelectedCell = board.cells[x, y];
            return true;
        }

        /// <summary>
        /// Gives the chosen count's sprite the selected effect and the other two the denied effect.
        /// </summary>
        private void SetGlowingZoneForNBPlayer()
        {
            switch (NBPlayers)
            {
                case 2:
                    screenManager.GetScreen("Option").GetSprite("Two").spriteEffect = selectedGlowingEffect;
                    screenManager.GetScreen("Option").GetSprite("Three").spriteEffect = deniedGlowingEffect;
                    screenManager.GetScreen("Option").GetSprite("Four").spriteEffect = deniedGlowingEffect;
                    break;
                case 3:
                    screenManager.GetScreen("Option").GetSprite("Two").spriteEffect = deniedGlowingEffect;
                    screenManager.GetScreen("Option").GetSprite("Three").spriteEffect = selectedGlowingEffect;
                    screenManager.GetScreen("Option").GetSprite("Four").spriteEffect = deniedGlowingEffect;
                    break;
                case 4:
                    screenManager.GetScreen("Option").GetSprite("Two").spriteEffect = deniedGlowingEffect;
                    screenManager.GetScreen("Option").GetSprite("Three").spriteEffect = deniedGlowingEffect;
                    screenManager.GetScreen("Option").GetSprite("Four").spriteEffect = selectedGlowingEffect;
                    break;
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            try
            {
                GraphicsDevice.Clear(Color.Black);

                // Summing the Board and Game screen alphas keeps the board glowing while either
                // screen is visible or fading.
                Board.BoardAlpha = screenManager.GetScreen("Board").Alpha + screenManager.GetScreen("Game").Alpha; //Canal Alpha Of Glowing Board
                board.Visible = screenManager.GetScreen("Board").Alpha > 0 || screenManager.GetScreen("Game").Alpha > 0;
                BoardInfo.ScreenAlpha = screenManager.GetScreen("Board").Alpha;
                // Player alpha follows the Game and ColorSelect screens; this per-frame rewrite is
                // why electron colours are compared without alpha.
                foreach (Player player in Player.players)
                    player.Color = new Color(player.Color, screenManager.GetScreen("Game").Alpha + screenManager.GetScreen("ColorSelect").Alpha);

                // Draws the components, including the board and the screen manager, in DrawOrder.
                base.Draw(gameTime); //Draw Components (i.e. Board)

                // BoardInfo belongs to no screen, so it is drawn here only while Board is active.
                if (screenManager.ActiveScreen != null && screenManager.ActiveScreen.Name == "Board")
                    BoardInfo.Draw(gameTime, spriteBatch);
            }
            catch (Exception e)
            {
                // On a draw failure, the exception message is shown on screen with a request, in
                // the current language, to send it in.
                string message = e.Message;
                if (language == Language.Fr) message = "S.V.P. Envoyez ce message par courriel a info@arcade-support.example\n" + message;
                else  message = "Please E-mail this message to info@arcade-support.example\n" + message;

                // Begin may throw if the failure happened inside an open sprite batch; that
                // exception is ignored so drawing can continue.
                try { spriteBatch.Begin(); }
                catch (Exception) { }
                spriteBatch.DrawString(scoreFont, message, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left, GraphicsDevice.Viewport.TitleSafeArea.Center.Y), Color.DarkRed);
                spriteBatch.End();
                // Presents at once, so the message appears even though the normal frame was not
                // completed.
                GraphicsDevice.Present();
                for (int i = 0; i < 10000; i++) ;
            }
        }

        /// <summary>
        /// Moves the camera in a slow sway plus a gradual approach to cameraZ, in fixed 10 ms
        /// steps.
        /// </summary>
        private void UpdateCamera(GameTime gameTime)
        {
            clock += gameTime.ElapsedGameTime.TotalMilliseconds;

            // At most one step runs per Update, and the leftover time stays in clock for later
            // frames.
            if (clock > 10f)
            {
                clock -= 10f;

                // Offset = XMax × (XValue × XMult / |(XValue, XMult)|) / 10. At the start (0, 100)
                // it is 0; at (50, 50) it is 4 × 35.36 / 10 ≈ 14.1, the peak. It returns to 0 when
                // XMult reaches 0, then mirrors to negative values.
                float newX = XMax * ((Vector2.Normalize(new Vector2(XValue, XMultiplicator)).X * XMultiplicator) / 10);
                // XValue rises while XMult is positive and falls while it is negative, so the pair
                // runs 1000 steps (10 s) from (0, 100) to (0, -100).
                XValue += XMultiplicator > 0 ? 0.2f : XMultiplicator == 0 ? 0 : -0.2f;
                XMultiplicator -= 0.2f;
                if( XMultiplicator <= -100 )
                {
                    XMultiplicator = 100;
                    XValue = 0;
                }

                // Same formula on Y over 1200 steps (12 s), peaking at 2 × 42.4 / 10 ≈ 8.5. The
                // two periods differ, so the path does not repeat every 10 s.
                float newY = YMax * ((Vector2.Normalize(new Vector2(YValue, YMultiplicator)).X * YMultiplicator) / 10);
                YValue += YMultiplicator > 0 ? 0.2f : YMultiplicator == 0 ? 0 : -0.2f;
                YMultiplicator -= 0.2f;
                if( YMultiplicator <= -120 )
                {
                    YMultiplicator = 120;
                    YValue = 0;
                }
                // Clamping moves the camera at most one unit per step toward its target height.
                if (GameCameraZ != cameraZ) GameCameraZ += MathHelper.Clamp(cameraZ - GameCameraZ, -1, 1);
                // Rebuilds the shared View each step, looking from the swaying position at the
                // origin.
                View = Matrix.CreateLookAt(new Vector3(newX, newY, GameCameraZ), Vector3.Zero, Vector3.Up);
            }
        }
    }
}
