// Stand-in for the XNA Framework 3.1's pads and keyboard: their state comes from the commands that
// Game.Run reads ("One A", "Keys Space", "One off"); a rumble that rises prints "rumble <pad> <l> <r>".
using System;

namespace Microsoft.Xna.Framework.Input {
    [Flags]
    public enum Buttons {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32, LeftStick = 64,
        RightStick = 128, LeftShoulder = 256, RightShoulder = 512, BigButton = 2048, A = 4096, B = 8192,
        X = 16384, Y = 32768, LeftThumbstickLeft = 2097152, RightTrigger = 4194304, LeftTrigger = 8388608,
        RightThumbstickUp = 16777216, RightThumbstickDown = 33554432, RightThumbstickRight = 67108864,
        RightThumbstickLeft = 134217728, LeftThumbstickUp = 268435456, LeftThumbstickDown = 536870912,
        LeftThumbstickRight = 1073741824
    }

    /// <summary>
    /// This holds only some of XNA's keys, with the same values.
    /// </summary>
    public enum Keys {
        Back = 8, Tab = 9, Enter = 13, Escape = 27, Space = 32, Left = 37, Up = 38, Right = 39, Down = 40,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        NumPad0 = 96, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9
    }

    public struct GamePadThumbSticks {
        public Vector2 Left, Right;
    }

    public struct GamePadTriggers {
        public float Left, Right;
    }

    public struct GamePadState {
        internal Buttons buttons;
        internal bool connected;
        public bool IsConnected { get { return connected; } }
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
        public bool IsButtonDown(Buttons button) { return connected && (buttons & button) == button; }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
    }

    public static class GamePad {
        private static readonly GamePadState[] states = new GamePadState[4];
        private static readonly float[,] motors = new float[4, 2];

        public static GamePadState GetState(PlayerIndex playerIndex) {
            GamePadState state = states[(int)playerIndex];
            return state.connected ? state : new GamePadState();
        }

        /// <summary>Motor speeds are 0 to 1; a rise above the last value is printed.</summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) {
            int pad = (int)playerIndex;
            if (!states[pad].connected) return false;
            float left = MathHelper.Clamp(leftMotor, 0, 1), right = MathHelper.Clamp(rightMotor, 0, 1);
            if (left > motors[pad, 0] || right > motors[pad, 1])
                Console.WriteLine("rumble " + playerIndex + " " + Graphics.Display.Number(left) + " " + Graphics.Display.Number(right));
            motors[pad, 0] = left;
            motors[pad, 1] = right;
            return true;
        }

        /// <summary>
        /// Every pad starts connected whatever hardware is present, unlike XNA, which reports the
        /// real pads.
        /// </summary>
        internal static void Reset() {
            for (int pad = 0; pad < 4; pad++) {
                states[pad] = new GamePadState { connected = true };
                motors[pad, 0] = motors[pad, 1] = 0;
            }
        }

        internal static void Plug(PlayerIndex playerIndex, bool connected) { states[(int)playerIndex].connected = connected; }

        /// <summary>Holds one button down (null: none); a stick direction or a trigger goes all the way.</summary>
        internal static void Press(PlayerIndex playerIndex, Buttons? button) {
            GamePadState state = new GamePadState { connected = states[(int)playerIndex].connected, buttons = button ?? 0 };
            string name = button.ToString();
            Vector2 push = name.EndsWith("Up") ? new Vector2(0, 1) : name.EndsWith("Down") ? new Vector2(0, -1)
                         : name.EndsWith("Left") ? new Vector2(-1, 0) : new Vector2(1, 0);
            if (name.StartsWith("LeftThumbstick")) state.ThumbSticks.Left = push;
            if (name.StartsWith("RightThumbstick")) state.ThumbSticks.Right = push;
            if (name == "LeftTrigger") state.Triggers.Left = 1;
            if (name == "RightTrigger") state.Triggers.Right = 1;
            states[(int)playerIndex] = state;
        }
    }

    public struct KeyboardState {
        /// <summary>
        /// At most one key is down at a time, unlike XNA's keyboard state, which reports every key
        /// held.
        /// </summary>
        internal Keys? down;
        public bool IsKeyDown(Keys key) { return down == key; }
        public bool IsKeyUp(Keys key) { return down != key; }
    }

    public static class Keyboard {
        private static Keys? down;
        public static KeyboardState GetState() { return new KeyboardState { down = down }; }
        internal static void Reset() { down = null; }
        internal static void Press(Keys? key) { down = key; }
    }
}
