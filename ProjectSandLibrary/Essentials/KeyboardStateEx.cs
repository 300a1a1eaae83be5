using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace ProjectSandLibrary.Essentials
{
    /// <summary>
    /// The keyboard this frame and last frame, with the seconds each key has been held.
    /// </summary>
    public class KeyboardStateEx
    {
        private KeyboardState current, previous;
        private Keys[] keys = new Keys[0];
        private Dictionary<Keys, float> secondsHeld = new Dictionary<Keys, float>();

        /// <summary>
        /// Keys down this frame and the seconds each has been held: exactly 0 on the frame it went
        /// down, then growing by the elapsed time each frame.
        /// </summary>
        public void GetKeysAndUsage(out Keys[] keys, out Dictionary<Keys, float> secondsHeld)
        {
            keys = this.keys;
            secondsHeld = this.secondsHeld;
        }

        /// <summary>
        /// True on the frame key went down.
        /// </summary>
        public bool WasKeyPressed(Keys key)
        {
            return current.IsKeyDown(key) && previous.IsKeyUp(key);
        }

        /// <summary>
        /// True while key is down.
        /// </summary>
        public bool IsHoldingKey(Keys key)
        {
            return current.IsKeyDown(key);
        }

        /// <summary>
        /// Takes this frame's keyboard; seconds is the frame's elapsed time.
        /// </summary>
        internal void Update(KeyboardState state, float seconds)
        {
            previous = current;
            current = state;
            keys = state.GetPressedKeys();
            Dictionary<Keys, float> held = new Dictionary<Keys, float>();
            float time;
            foreach (Keys key in keys)
                held[key] = secondsHeld.TryGetValue(key, out time) ? time + seconds : 0f;
            secondsHeld = held;
        }
    }
}
