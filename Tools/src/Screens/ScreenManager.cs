/*
 * Keeps a stack of screens, moves one screen through its fade each update, and draws every screen
 * with nonzero alpha from the bottom of the stack to the top. Screens are registered by name in
 * Screens and placed with StackScreen, ShowScreen, SwitchScreens, ClearScreens, LeaveScreen or
 * Exit, which only set fade states. Update then picks a single fading screen and UpdateFade
 * changes its alpha, its state, and the stack. The sprite batch and hiding pixel are static, so
 * all managers share them. When ExitGameWhenEmpty is true, a screen must be stacked before the
 * first Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tools.Inputs;
using Tools.Sprites;

namespace Tools.Screens
{
	/// <summary>
	/// This is a game component that implements Microsoft.Xna.Framework.IUpdateable.
	/// </summary>
	public class ScreenManager : DrawableGameComponent
	{
        /// <summary>
        /// Created once in Initialize as a 1x1 texture of HidingColor, so changing HidingColor
        /// afterwards does not recolor it.
        /// </summary>
        protected static Texture2D HidingPixel;
        public static Color HidingColor = Color.Black;
        protected static SpriteBatch spriteBatch;
        /// <summary>
        /// The lowest alpha a covered screen keeps when a splash screen sits directly above it.
        /// </summary>
        public float MinAlphaDefault = .1f;
        /// <summary>
        /// When true, an empty stack exits the game, and a stack that was never created throws.
        /// </summary>
        public bool ExitGameWhenEmpty = true;

        /// <summary>
        /// Registry searched by GetScreen; only screens placed in ScreenStack are updated or drawn.
        /// </summary>
        public List<Screen> Screens = new List<Screen>();
        /// <summary>
        /// Ordered bottom to top, so Last() is the screen on top; stays null until something is
        /// stacked.
        /// </summary>
        private List<Screen> ScreenStack;

        public ScreenManager(Game game)
			: base(game)
		{
            // The manager registers itself with the game, so the caller does not add it to
            // Components.
            Game.Components.Add(this);
            if (TextureManager.textureManager==null)
            {
                // The new TextureManager is not kept here, so its constructor must make itself
                // reachable through the static textureManager.
                new TextureManager(Game);
            }
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Undoes the registration done in the constructor.
                Game.Components.Remove(this);
            }
            base.Dispose(disposing);
        }

        public override void Initialize()
        {
            base.Initialize();

            // renderer init.
            if (spriteBatch == null)
            {
                // Checked for null because the batch is static and shared with any other manager.
                spriteBatch = new SpriteBatch(GraphicsDevice);
            }

            if (HidingPixel == null)
            {
                HidingPixel = new Texture2D(GraphicsDevice, 1, 1);
                HidingPixel.SetData<Color>(new Color[] { HidingColor });
            }


        }

        public override void Update(GameTime gameTime)
        {
            if (ScreenStack == null || ScreenStack.Count == 0)
            {
                if (ExitGameWhenEmpty)
                {
                    if (ScreenStack == null)
                    {
                        throw new Exception("Hey Buddy ! Add some Screen before running this ScreenManager ! Use StackScreen() or ShowScreen");
                    }
                    else
                        Game.Exit();
                }
                else if (ScreenStack == null)
                {
                    ScreenStack = new List<Screen>();
                }
            }
            // Fading
            int fadingIndex = -1;
            // Searches by priority, Leaving first, then FadeOut, Covering and FadeIn, and within
            // each state from the top of the stack down, stopping at the first match. Only one
            // screen fades per frame. Example: after ShowScreen the stack holds [A Covering, B
            // FadeIn], so A dims until it reaches Covered before B starts to appear.
            for (int i = 0; i < 4 && fadingIndex < 0; i++)
            {
                for (int j = ScreenStack.Count - 1; j >= 0 && fadingIndex < 0; j--)
                {
                    switch (i)
                    {
                        case 0:
                            fadingIndex = ScreenStack[j].fadingEffect == FadeEffect.Leaving ? j : fadingIndex;
                            break;
                        case 1:
                            fadingIndex = ScreenStack[j].fadingEffect == FadeEffect.FadeOut ? j : fadingIndex;
                            break;
                        case 2:
                            fadingIndex = ScreenStack[j].fadingEffect == FadeEffect.Covering ? j : fadingIndex;
                            break;
                        case 3:
                            fadingIndex = ScreenStack[j].fadingEffect == FadeEffect.FadeIn ? j : fadingIndex;
                            break;
                    }
                }
            }
            if (fadingIndex >= 0)
            {
                // MinAlpha only matters in the Covering case. Example: a screen under a splash
                // screen dims to 0.1 and stays drawn; otherwise it dims to 0 and Draw skips it.
                float MinAlpha = fadingIndex != ScreenStack.Count - 1 && ScreenStack[fadingIndex + 1].IsSplashScreen ? MinAlphaDefault : 0;
                UpdateFade(gameTime, fadingIndex, MinAlpha);
            }
            base.Update(gameTime);
        }

        private void UpdateFade(GameTime gameTime,int fadingIndex, float MinAlpha)
        {
            Screen aboutToFade = ScreenStack[fadingIndex];
            switch (aboutToFade.fadingEffect)
            {
                case FadeEffect.FadeOut:
                case FadeEffect.Leaving:
                    // Alpha moves by elapsed milliseconds divided by effectRatio. With effectRatio
                    // 500 and 16 ms frames, that is 0.032 per frame, so a full fade takes about
                    // half a second. The clamp makes the alpha land exactly on 0 or 1, which the
                    // equality checks below rely on.
                    aboutToFade.Alpha = MathHelper.Clamp(aboutToFade.Alpha-(float)gameTime.ElapsedGameTime.TotalMilliseconds/aboutToFade.effectRatio,0,1);
                    if (aboutToFade.Alpha==0)
                    {
                        if (aboutToFade.fadingEffect == FadeEffect.Leaving)
                        {
                            // When the top screen leaves, the screen below is revived with FadeIn
                            // unless it is leaving too, so a cleared stack keeps emptying top-down
                            // without reviving anything, and a screen under a switched one stays
                            // covered.
                            if (fadingIndex > 0 && fadingIndex == ScreenStack.Count - 1 && ScreenStack[fadingIndex - 1].fadingEffect != FadeEffect.Leaving)
                            {
                                ScreenStack[fadingIndex - 1].fadingEffect = FadeEffect.FadeIn;
                            }
                            ScreenStack.RemoveAt(fadingIndex);
                        }
                        else
                        {
                            // A faded-out screen is removed only when it is on top. A lower one
                            // stays in the stack, invisible and not drawn.
                            aboutToFade.fadingEffect = FadeEffect.Invisible;
                            if (ScreenStack.Last() == aboutToFade)
                            {
                                ScreenStack.RemoveAt(fadingIndex);
                            }
                            if (fadingIndex > 0)
                            {
                                // Revives whatever is now on top, which may differ from the screen
                                // directly below.
                                ScreenStack.Last().fadingEffect = FadeEffect.FadeIn;
                            }
                        }
                    }
                    break;
                case FadeEffect.Covering:
                    // The clamp stops at MinAlpha exactly, so the equality test ends the covering.
                    aboutToFade.Alpha = MathHelper.Clamp(aboutToFade.Alpha - (float)gameTime.ElapsedGameTime.TotalMilliseconds / aboutToFade.effectRatio, MinAlpha, 1);
                    if (aboutToFade.Alpha == MinAlpha)
                    {
                        aboutToFade.fadingEffect = FadeEffect.Covered;
                    }
                    break;
                case FadeEffect.FadeIn:
                    aboutToFade.Alpha = MathHelper.Clamp(aboutToFade.Alpha + (float)gameTime.ElapsedGameTime.TotalMilliseconds/aboutToFade.effectRatio, 0, 1);
                    if (aboutToFade.Alpha==1)
                    {
                        aboutToFade.fadingEffect = FadeEffect.Visible;
                    }
                    break;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (Screen screen in ScreenStack)
            {
                // Fully transparent screens are skipped, including covered ones dimmed to 0.
                if (screen.Alpha!=0)
                {
                    screen.Draw(gameTime,spriteBatch);
                }
            }
            base.Draw(gameTime);
        }


        public string TopScreen
        {
            // Returns an empty string rather than null when nothing is stacked.
            get { return ScreenStack != null && ScreenStack.Count > 0 ? ScreenStack.Last().Name : ""; }
        }

        public void StackScreen(Screen[] screens)
        {
            // Screens are stacked in array order, so the last one ends on top.
            foreach (Screen screen in screens)
            {
                StackScreen(screen);
            }
        }

        public void StackScreen(Screen screen)
        {
            if (screen==null)
            {
                return;
            }
            if (ScreenStack == null)
            {
                ScreenStack = new List<Screen>();
            }
            // Removing before adding keeps each screen in the stack at most once and moves a
            // repeated screen to the top. Its alpha and fade state are left unchanged.
            ScreenStack.Remove(screen);
            ScreenStack.Add(screen);
        }

        public void ShowScreen(Screen screen)
        {
            if (screen==null)
            {
                return;
            }
            if (ScreenStack != null && ScreenStack.Count > 0)
            {
                // A leaving top screen keeps leaving instead of being switched to covering.
                if (ScreenStack.Last().fadingEffect != FadeEffect.Leaving)
                {
                    ScreenStack.Last().fadingEffect = FadeEffect.Covering;
                }
            }
            // Starts fully transparent so the FadeIn climbs from 0.
            screen.Alpha = 0;
            screen.fadingEffect = FadeEffect.FadeIn;

            StackScreen(screen);
        }

        public void ShowScreen(string screenName)
        {
            ShowScreen(GetScreen(screenName));
        }

        public void SwitchScreens(string screenName)
        {
            SwitchScreens(GetScreen(screenName));
        }

        public void SwitchScreens(Screen screen)
        {
            if (screen==null)
            {
                return;
            }
            // LeaveScreen marks the top screen only when it is fully Visible, so switching during
            // a transition just stacks the new screen over the old one.
            LeaveScreen();
            ShowScreen(screen);
        }

        public void LeaveScreen()
        {
            // ActiveScreen is null while the top screen is in any transition.
            if (ActiveScreen!=null)
            {
                ActiveScreen.fadingEffect = FadeEffect.Leaving;
            }
        }

        public Screen GetScreen(string ScreenName)
        {
            // Returns null for an unknown name, and every caller then does nothing.
            return Screens.Find(s => s.Name == ScreenName);
        }

        public Screen ActiveScreen
        {
            // The top screen counts only once its fade-in has finished.
            get { return ScreenStack!=null && ScreenStack.Count > 0 && ScreenStack.Last().fadingEffect == FadeEffect.Visible ? ScreenStack.Last() : null; }
        }

        public void ClearScreens(Screen screen)
        {
            if (screen==null)
            {
                return;
            }
            foreach (Screen oldScreen in ScreenStack)
            {
                // Every old screen leaves, and since Leaving has the highest priority, they are
                // removed one by one before the new screen fades in.
                oldScreen.fadingEffect = FadeEffect.Leaving;
            }
            ShowScreen(screen);
        }

        public void ClearScreens(string screenName)
        {
            ClearScreens(GetScreen(screenName));
        }

        public void Exit()
        {
            // Once all screens have left, Update sees an empty stack and exits the game when
            // ExitGameWhenEmpty is set.
            foreach (Screen oldScreen in ScreenStack)
            {
                oldScreen.fadingEffect = FadeEffect.Leaving;
            }
        }
	}
}
