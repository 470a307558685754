/*
 * Holds one named binding to a gamepad button, a key or both, plus the per-frame state and timers
 * that Controller rewrites on every update.
 */
using Microsoft.Xna.Framework.Input;
using System;

namespace Tools.Inputs{
    public class ControllerAction {
        public string Name;
        public Buttons? button;
        public Keys? key;
        public bool IsPressed, IsHold, IsReleased;

        public float PressPower, PressTime, IdleTime;

        public ControllerAction(string name, Buttons? gamePadButton, Keys? key) {
            // An action needs at least one input; passing neither throws ArgumentException.
            if (!gamePadButton.HasValue && !key.HasValue) throw new ArgumentException("At least a gamePadButton OR a key is required !");
            Name = name;
            button = gamePadButton;
            this.key = key;
            IsPressed = IsHold = IsReleased = false;
            PressPower = PressTime = IdleTime = 0f;
        }
    }
}
