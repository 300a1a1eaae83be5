using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ProjectSandLibrary.Essentials
{
    /// <summary>
    /// Reads the keyboard and mouse once per frame; registers itself as the IInputHandler service.
    /// Add it to the game's components first, so the others read this frame's input.
    /// </summary>
    public class InputHandler : GameComponent, IInputHandler
    {
        private readonly KeyboardStateEx keyboardState = new KeyboardStateEx();
        private MouseState mouseState, previousMouseState;

        /// <summary>
        /// Keys down this frame and how long each has been held.
        /// </summary>
        public KeyboardStateEx KeyboardState { get { return keyboardState; } }

        /// <summary>
        /// The mouse this frame.
        /// </summary>
        public MouseState MouseState { get { return mouseState; } }

        /// <summary>
        /// The mouse last frame (at the window centre while FixateMouse is set).
        /// </summary>
        public MouseState PreviousMouseState { get { return previousMouseState; } }

        /// <summary>
        /// When set, the mouse is put back at the window centre every frame, so PreviousMouseState
        /// and MouseState give its movement.
        /// </summary>
        public bool FixateMouse { get; set; }

        /// <summary>
        /// Creates the handler and registers it as the IInputHandler service.
        /// </summary>
        public InputHandler(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IInputHandler), this);
        }

        /// <summary>
        /// True on the frame key went down.
        /// </summary>
        public bool WasPressed(Keys key)
        {
            return keyboardState.WasKeyPressed(key);
        }

        /// <summary>
        /// Reads the keyboard and mouse.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            Update(gameTime, Keyboard.GetState(), Mouse.GetState());
            base.Update(gameTime);
        }

        /// <summary>
        /// Takes this frame's keyboard and mouse (Update passes the real ones).
        /// </summary>
        public void Update(GameTime gameTime, KeyboardState keyboard, MouseState mouse)
        {
            keyboardState.Update(keyboard, (float)gameTime.ElapsedGameTime.TotalSeconds);
            // While fixated the mouse was put at the centre after the last read.
            previousMouseState = FixateMouse ? AtPosition(mouseState, Centre) : mouseState;
            mouseState = mouse;
            if (FixateMouse)
                Mouse.SetPosition(Centre.X, Centre.Y);
        }

        /// <summary>
        /// Puts the mouse at the window centre and makes the previous state equal the current one,
        /// so no movement is read.
        /// </summary>
        public void ResetMouse()
        {
            Point centre = Centre;
            Mouse.SetPosition(centre.X, centre.Y);
            mouseState = previousMouseState = AtPosition(mouseState, centre);
        }

        private Point Centre
        {
            get { return new Point(Game.Window.ClientBounds.Width / 2, Game.Window.ClientBounds.Height / 2); }
        }

        private static MouseState AtPosition(MouseState state, Point position)
        {
            return new MouseState(position.X, position.Y, state.ScrollWheelValue, state.LeftButton, state.MiddleButton,
                state.RightButton, state.XButton1, state.XButton2, state.HorizontalScrollWheelValue);
        }
    }
}
