using Microsoft.Xna.Framework.Input;

namespace ProjectSandLibrary.Essentials
{
    /// <summary>
    /// The keyboard and mouse as read once per frame, found through the game's services.
    /// </summary>
    public interface IInputHandler
    {
        /// <summary>
        /// Keys down this frame and how long each has been held.
        /// </summary>
        KeyboardStateEx KeyboardState { get; }

        /// <summary>
        /// The mouse this frame.
        /// </summary>
        MouseState MouseState { get; }

        /// <summary>
        /// The mouse last frame (at the window centre while FixateMouse is set).
        /// </summary>
        MouseState PreviousMouseState { get; }

        /// <summary>
        /// When set, the mouse is put back at the window centre every frame, so PreviousMouseState
        /// and MouseState give its movement.
        /// </summary>
        bool FixateMouse { get; set; }

        /// <summary>
        /// True on the frame key went down.
        /// </summary>
        bool WasPressed(Keys key);

        /// <summary>
        /// Puts the mouse at the window centre with no movement read.
        /// </summary>
        void ResetMouse();
    }
}
