using System;

namespace ProjectSandLibrary
{
    /// <summary>
    /// A state's fade: AnimationFraction runs between 0 (gone) and 1 (shown) at a steady rate, a
    /// whole run taking TotalAnimationLength seconds.
    /// </summary>
    public class AnimationProperties
    {
        private bool closing;

        /// <summary>
        /// Current fraction, 0..1; exactly 0 once a closing run ends.
        /// </summary>
        public float AnimationFraction { get; private set; }

        /// <summary>
        /// Seconds a run from 0 to 1 (or back) takes.
        /// </summary>
        public float TotalAnimationLength { get; private set; }

        /// <summary>
        /// Creates a fade at 0, running toward 1.
        /// </summary>
        public AnimationProperties(float totalAnimationLength)
        {
            TotalAnimationLength = totalAnimationLength;
        }

        /// <summary>
        /// Runs on from the current fraction: toward 0 when closing, toward 1 otherwise.
        /// </summary>
        public void Reset(bool closing)
        {
            this.closing = closing;
        }

        /// <summary>
        /// Starts again from 0 toward 1 (a pushed state fades in anew).
        /// </summary>
        internal void Restart()
        {
            AnimationFraction = 0f;
            closing = false;
        }

        /// <summary>
        /// Advances the fraction by the elapsed seconds.
        /// </summary>
        internal void Update(float seconds)
        {
            float step = seconds / TotalAnimationLength;
            AnimationFraction = closing ? Math.Max(0f, AnimationFraction - step) : Math.Min(1f, AnimationFraction + step);
        }
    }
}
