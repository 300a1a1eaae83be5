using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectSandLibrary.Essentials;

namespace ProjectSandLibrary.Controls
{
    /// <summary>
    /// Base of the on-screen controls. Position and size are fractions of the back buffer; the
    /// control takes the left mouse button while enabled and shown, and its state draws it.
    /// </summary>
    public class Control : GameComponent
    {
        #region Fields

        /// <summary>
        /// The controls' font ("Fonts/ControlFont"), loaded once per game.
        /// </summary>
        public static SpriteFont font;
        private static Game fontGame;

        /// <summary>
        /// Raised on the frame a press that began on the control is released over it.
        /// </summary>
        public EventHandler clickedEvents;

        /// <summary>
        /// The game's input.
        /// </summary>
        protected IInputHandler input;

        /// <summary>
        /// The controls' shared effect ("Effects/ShadedControls").
        /// </summary>
        protected Effect effect;

        /// <summary>
        /// The control's texture.
        /// </summary>
        protected Texture2D colormap;

        /// <summary>
        /// The control's rectangle in pixels.
        /// </summary>
        protected Rectangle tempSpace;

        private const float HoveringLength = 0.15f;
        private readonly ControlShape shape;
        private Vector2 position, size;
        private bool shown = true;
        private float ownOpacity = 1f, ownTarget = 1f, ownRate;
        private bool pressBeganHere, isMouseDown, hasBeenClicked, clickedAway;

        #endregion

        #region Properties

        /// <summary>
        /// The controls' font.
        /// </summary>
        public static SpriteFont Font { get { return font; } }

        /// <summary>
        /// Scale of the font to the window: back buffer height / 720.
        /// </summary>
        public static float FontSize { get; private set; }

        /// <summary>
        /// Top-left corner, in fractions of the back buffer.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; UpdateTempSpace(); }
        }

        /// <summary>
        /// Size, in fractions of the back buffer.
        /// </summary>
        public Vector2 Size
        {
            get { return size; }
            set { size = value; UpdateTempSpace(); }
        }

        /// <summary>
        /// The position given at creation; states place and slide controls relative to it.
        /// </summary>
        public Vector2 OriginalPosition { get; set; }

        /// <summary>
        /// The control's rectangle in pixels.
        /// </summary>
        public Rectangle TempSpace { get { return tempSpace; } }

        /// <summary>
        /// The control's texture.
        /// </summary>
        public Texture2D Colormap
        {
            get { return colormap; }
            set { colormap = value; }
        }

        /// <summary>
        /// The state's fade times the control's own Show/Hide fade.
        /// </summary>
        public float Opacity { get { return StateOpacity * ownOpacity; } }

        /// <summary>
        /// The fade of the control's state (GameState.ChangeControlOpacity).
        /// </summary>
        internal float StateOpacity { get; set; }

        /// <summary>
        /// When false the control takes no mouse input: no hover, press, click or click-away.
        /// </summary>
        public bool ControlEnabled { get; set; }

        /// <summary>
        /// 0..1: rises while the mouse is over the control, falls otherwise.
        /// </summary>
        public float HoveringFraction { get; private set; }

        /// <summary>
        /// The mouse, in pixels.
        /// </summary>
        public Vector2 MousePosition
        {
            get { return new Vector2(input.MouseState.X, input.MouseState.Y); }
        }

        /// <summary>
        /// True while the mouse is over the control's shape.
        /// </summary>
        public bool IsHovering
        {
            get { return Reacts && HitTest(MousePosition); }
        }

        /// <summary>
        /// True while the left button is held after a press that began on the control.
        /// </summary>
        public bool IsMouseDown { get { return Reacts && isMouseDown; } }

        /// <summary>
        /// True for the frame a press that began on the control is released over it.
        /// </summary>
        public bool HasBeenClicked
        {
            get { return hasBeenClicked; }
            set { hasBeenClicked = value; }
        }

        /// <summary>
        /// True for the frame a press begins outside the control.
        /// </summary>
        public bool ClickedAway { get { return Reacts && clickedAway; } }

        /// <summary>
        /// Enabled and not hidden.
        /// </summary>
        private bool Reacts { get { return ControlEnabled && shown; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an enabled, shown control.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="position">Top-left corner in fractions of the back buffer.</param>
        /// <param name="size">Size in fractions of the back buffer.</param>
        /// <param name="type">The kind of control.</param>
        /// <param name="colormap">The control's texture.</param>
        /// <param name="shape">The area the mouse hits.</param>
        public Control(Game game, Vector2 position, Vector2 size, ControlType type, Texture2D colormap, ControlShape shape)
            : base(game)
        {
            if (font == null || fontGame != game)
            {
                font = game.Content.Load<SpriteFont>("Fonts/ControlFont");
                fontGame = game;
            }
            effect = game.Content.Load<Effect>("Effects/ShadedControls");
            input = (IInputHandler)game.Services.GetService(typeof(IInputHandler));
            this.colormap = colormap;
            this.shape = shape;
            StateOpacity = 1f;
            ControlEnabled = true;
            this.size = size;
            OriginalPosition = Position = position;
        }

        /// <summary>
        /// Creates an enabled, shown control without a texture.
        /// </summary>
        public Control(Game game, Vector2 position, Vector2 size, ControlType type, ControlShape shape)
            : this(game, position, size, type, null, shape)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fades the control in over seconds (0: at once); it reacts again from now.
        /// </summary>
        public void Show(float seconds)
        {
            shown = true;
            FadeTo(1f, seconds);
        }

        /// <summary>
        /// Fades the control out over seconds (0: at once); it stops reacting from now.
        /// </summary>
        public void Hide(float seconds)
        {
            shown = false;
            FadeTo(0f, seconds);
        }

        /// <summary>
        /// Advances the fades and reads the left mouse button; raises clickedEvents on a click.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            UpdateTempSpace();

            ownOpacity = ownOpacity < ownTarget ? Math.Min(ownTarget, ownOpacity + ownRate * seconds) : Math.Max(ownTarget, ownOpacity - ownRate * seconds);

            bool pressed = input.MouseState.LeftButton == ButtonState.Pressed;
            bool pressBegan = pressed && input.PreviousMouseState.LeftButton == ButtonState.Released;
            bool hovering = IsHovering;
            hasBeenClicked = clickedAway = false;
            if (!Reacts)
                pressBeganHere = false;
            else if (pressBegan)
            {
                pressBeganHere = hovering;
                clickedAway = !hovering;
            }
            else if (!pressed)
            {
                hasBeenClicked = pressBeganHere && hovering;
                pressBeganHere = false;
            }
            isMouseDown = pressed && pressBeganHere;

            HoveringFraction = MathHelper.Clamp(HoveringFraction + (hovering ? seconds : -seconds) / HoveringLength, 0f, 1f);

            base.Update(gameTime);

            if (hasBeenClicked && clickedEvents != null)
                clickedEvents(this, EventArgs.Empty);
        }

        /// <summary>
        /// Draws the control; the base draws nothing.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        private void FadeTo(float target, float seconds)
        {
            ownTarget = target;
            if (seconds <= 0f)
                ownOpacity = target;
            else
                ownRate = 1f / seconds;
        }

        /// <summary>
        /// Recomputes the pixel rectangle (and FontSize) from the back buffer.
        /// </summary>
        private void UpdateTempSpace()
        {
            PresentationParameters pp = Game.GraphicsDevice.PresentationParameters;
            FontSize = pp.BackBufferHeight / 720f;
            tempSpace = new Rectangle((int)(position.X * pp.BackBufferWidth), (int)(position.Y * pp.BackBufferHeight),
                (int)(size.X * pp.BackBufferWidth), (int)(size.Y * pp.BackBufferHeight));
        }

        private bool HitTest(Vector2 point)
        {
            if (shape == ControlShape.Circular || shape == ControlShape.Oval)
            {
                float radiusX = tempSpace.Width / 2f, radiusY = tempSpace.Height / 2f;
                if (radiusX <= 0f || radiusY <= 0f)
                    return false;
                float dx = (point.X - (tempSpace.X + radiusX)) / radiusX;
                float dy = (point.Y - (tempSpace.Y + radiusY)) / radiusY;
                return dx * dx + dy * dy <= 1f;
            }
            return tempSpace.Contains(point);
        }

        #endregion
    }
}
