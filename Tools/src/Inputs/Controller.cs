/*
 * Polls the keyboard, and the gamepad when a player index is set, once per game update. It turns
 * each bound ControllerAction into pressed, held and released flags, timers and a press power from
 * 0 to 1. The constructor adds the component to the game, and Dispose removes it, so Update runs
 * each frame without manual calls. Callers read results by action name, and queue rumble with
 * AddForce, which Update applies and then decays.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace Tools.Inputs {

    public class Controller : GameComponent {
        // Variables
        public static float DigitalButtonFadeDelay = 750;

        protected KeyboardState prevKeybState, curKeybState;
        protected GamePadState prevGamePadState, curGamePadState;
        private PlayerIndex? playerIndex;

        #region Accessors
        /// <summary>
        /// Clearing the player index forces keyboard use, so some input stays active; setting one
        /// re-snapshots both devices, so the first Update sees no false press.
        /// </summary>
        public PlayerIndex? PlayerIndex {
            get { return this.playerIndex; }
            set {
                playerIndex = value;
                if (!playerIndex.HasValue) useKeyboard = true;
                else Initialize();
            }
        }

        private bool useKeyboard;
        public bool UseKeyboard {
            get { return useKeyboard; }
            set {
                // Keyboard input cannot be turned off without a gamepad index: without one, the
                // value is forced to true.
                useKeyboard = playerIndex.HasValue ? value : true;
                if (useKeyboard) Initialize();
            }
        }
        #endregion

        public Controller(Game game, List<ControllerAction> actionsList) : this(game, actionsList, null, true) { }
        public Controller(Game game, List<ControllerAction> actionsList, PlayerIndex playerIndex) : this(
            game, actionsList, playerIndex, false) { }
        public Controller(Game game, List<ControllerAction> actionsList, PlayerIndex? playerIndex, bool useKeyboard) : 
            base(game) {
            base.Game.Components.Add(this);
            this.actionsList = actionsList;
            // PlayerIndex is set before UseKeyboard because the UseKeyboard setter reads
            // playerIndex to decide whether false is allowed.
            PlayerIndex = playerIndex;
            UseKeyboard = useKeyboard;
            // Each controller copies the static default decay rate at construction, so changing
            // ABSORBTION_RATE later affects only new controllers.
            Abs_Rate = ABSORBTION_RATE;
        }
        protected override void Dispose(bool disposing) {
            if (disposing) base.Game.Components.Remove(this);
            base.Dispose(disposing);
        }

        public override void Initialize() {
            prevKeybState = curKeybState = Keyboard.GetState();
            if (playerIndex.HasValue)
                prevGamePadState = curGamePadState = GamePad.GetState((PlayerIndex)playerIndex);
            base.Initialize();
        }

        public override void Update(GameTime gameTime) {
            #region Fetch Inputs
            if (playerIndex.HasValue) {
                prevGamePadState = curGamePadState;
                curGamePadState = GamePad.GetState((PlayerIndex)playerIndex);
            }

            // While keyboard use is off, its states stay frozen and the key checks below are
            // skipped.
            if (UseKeyboard) {
                prevKeybState = curKeybState;
                curKeybState = Keyboard.GetState();
            }
            #endregion

            #region Process Actions
            foreach (ControllerAction action in actionsList) {
                string buttonName = action.button.ToString();
                bool PressedInput, HoldInput, ReleaseInput;
                PressedInput = HoldInput = ReleaseInput = false;
                
                #region Input Acting
                // Gamepad results are computed only while the pad is connected; thumbstick and
                // trigger directions also count as digital buttons here through IsButtonDown.
                if (PlayerIndex.HasValue && curGamePadState.IsConnected && action.button.HasValue) {
                    PressedInput |= (prevGamePadState.IsButtonUp((Buttons)action.button)
                                        && curGamePadState.IsButtonDown((Buttons)action.button));
                    HoldInput |= (curGamePadState.IsButtonDown((Buttons)action.button));
                    ReleaseInput = (prevGamePadState.IsButtonDown((Buttons)action.button) && curGamePadState.IsButtonUp((Buttons)action.button));

                    /*Stick or Trigger Handling*/
                    if (buttonName.Contains("Thumbstick")) {
                        GamePadThumbSticks curStick = curGamePadState.ThumbSticks;
                        Vector2 thumbstick;
                        if (buttonName.StartsWith("Left")) thumbstick = curStick.Left;
                        else thumbstick = curStick.Right;
                        // Stick directions are told apart by the last two letters of the button
                        // name, such as LeftThumbstickDown ending in wn or RightThumbstickLeft
                        // ending in ft. The axis is clamped to 0..1 so that only the named
                        // direction gives power.
                        switch (buttonName.Substring(buttonName.Length - 2)) {
                            case "Up":
                                action.PressPower = MathHelper.Clamp(thumbstick.Y, 0, 1);
                                break;
                            case "wn":
                                action.PressPower = MathHelper.Clamp(-thumbstick.Y, 0, 1);
                                break;
                            case "ht":
                                action.PressPower = MathHelper.Clamp(thumbstick.X, 0, 1);
                                break;
                            case "ft":
                                action.PressPower = MathHelper.Clamp(-thumbstick.X, 0, 1);
                                break;
                            default: break;
                        }
                    } else if (buttonName.Contains("Trigger")) {
                        action.PressPower = buttonName.StartsWith("Left") ? 
                                curGamePadState.Triggers.Left : curGamePadState.Triggers.Right;
                    }

                }
                #endregion
                if (UseKeyboard && action.key.HasValue) {
                    PressedInput |= (prevKeybState.IsKeyUp((Keys)action.key) && curKeybState.IsKeyDown((Keys)action.key));
                    HoldInput |= (curKeybState.IsKeyDown((Keys)action.key));
                    ReleaseInput |= (prevKeybState.IsKeyDown((Keys)action.key) && curKeybState.IsKeyUp((Keys)action.key));
                }

                // IsPressed reads IsHold from the previous update, so a press counts only on the
                // first frame the action goes down. IsReleased reads the new IsHold, so it stays
                // false while the other bound input still holds.
                action.IsPressed = (!action.IsHold) && PressedInput;
                action.IsHold = HoldInput;
                action.IsReleased = (!action.IsHold) && ReleaseInput;

                // Only one timer moves per update: a press zeroes PressTime, a release zeroes
                // IdleTime, and otherwise the held or idle timer grows by the elapsed game time.
                if (action.IsPressed) {
                    action.PressTime = 0;
                }
                else if (action.IsReleased) {
                    action.IdleTime = 0;
                }
                else if (action.IsHold) {
                    action.PressTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                }
                else action.IdleTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // Power ramps instead of jumping for digital inputs, and for sticks or triggers
                // when no pad is connected. With 16 ms frames and the 750 ms fade delay it changes
                // by about 0.021 per frame, reaching 1 after 750 ms of holding.
                if ((!playerIndex.HasValue || !curGamePadState.IsConnected)
                    || (!buttonName.Contains("Thumbstick") && !buttonName.Contains("Trigger"))
                   ) {
                    if (HoldInput) action.PressPower += (float)gameTime.ElapsedGameTime.TotalMilliseconds / DigitalButtonFadeDelay;
                    else action.PressPower -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / DigitalButtonFadeDelay;
                    action.PressPower = MathHelper.Clamp(action.PressPower, 0, 1);
                }
            }
            #endregion

            // Apply the vibration force
            if (playerIndex.HasValue && curGamePadState.IsConnected) {
                // The current force is sent before it decays, so a force of 1 with rate 0.25 is
                // felt as 1, then 0.75, then 0.5625.
                GamePad.SetVibration((PlayerIndex)playerIndex, leftLow, rightHigh);
                leftLow *= 1f - Abs_Rate;
                rightHigh *= 1f - Abs_Rate;
            }
            base.Update(gameTime);
        }

        public List<ControllerAction> actionsList = new List<ControllerAction>();
        public static float ABSORBTION_RATE = 0.25f;
        private float leftLow, rightHigh;
        public float Abs_Rate;

        //Public methods

        public bool IsConnected { get { return (playerIndex.HasValue && curGamePadState.IsConnected); } }

        /// <summary>
        /// Returns the first action with that name, or null when none matches, in which case the
        /// accessors below throw.
        /// </summary>
        public ControllerAction GetAction(string actionName) {
            return actionsList.Find(a => a.Name == actionName);
        }

        #region PublicAccessors
        public float PressPower(string actionName) { return GetAction(actionName).PressPower; }
        public float PressTime(string actionName) { return GetAction(actionName).PressTime; }
        public float IdleTime(string actionName) { return GetAction(actionName).IdleTime; }

        public bool IsPressed(string actionName) { return GetAction(actionName).IsPressed; }
        public bool IsHold(string actionName) { return GetAction(actionName).IsHold; }
        public bool IsReleased(string actionName) { return GetAction(actionName).IsReleased; }
        #endregion
        
        /// <summary>
        /// Adds to any rumble still decaying, so repeated hits stack.
        /// </summary>
        public void AddForce(float leftLowFrequency, float rightHighFrequency) {
            leftLow += leftLowFrequency;
            rightHigh += rightHighFrequency;
        }
        /// <summary>
        /// Replaces the current rumble instead of adding to it, and sets the decay rate used from
        /// then on.
        /// </summary>
        public void AddForce(float leftLowFrequency, float rightHighFrequency, float Abs_Rate) {
            this.Abs_Rate = Abs_Rate;
            leftLow = leftLowFrequency;
            rightHigh = rightHighFrequency;
        }
    }
}
