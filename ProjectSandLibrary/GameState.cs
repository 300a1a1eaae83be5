using Microsoft.Xna.Framework;
using ProjectSandLibrary.Controls;
using ProjectSandLibrary.Essentials;

namespace ProjectSandLibrary
{
    /// <summary>
    /// A screen of the game run by the GameStateManager. It holds its controls, which it adds to the
    /// game's components so they update every frame and which it draws itself, and a fade that
    /// starts at 0 and runs to 1 each time the state is pushed.
    /// </summary>
    public class GameState : DrawableGameComponent, IGameState
    {
        #region Fields

        /// <summary>
        /// The game's state manager, found through the services.
        /// </summary>
        protected GameStateManager gameManager;

        /// <summary>
        /// The game's input, found through the services.
        /// </summary>
        protected IInputHandler input;

        /// <summary>
        /// The state's controls.
        /// </summary>
        protected Control[] controls;

        /// <summary>
        /// Set while the state fades out before popping itself; cleared on every push.
        /// </summary>
        protected bool isClosing;

        #endregion

        #region Properties

        /// <summary>
        /// The state's fade, 0.4 seconds long.
        /// </summary>
        protected AnimationProperties AnimationProperties { get; private set; }

        /// <summary>
        /// This state.
        /// </summary>
        public GameState Value { get { return this; } }

        #endregion

        /// <summary>
        /// Creates a state; the GameStateManager and the IInputHandler must already be services.
        /// </summary>
        public GameState(Game game)
            : base(game)
        {
            gameManager = (GameStateManager)game.Services.GetService(typeof(GameStateManager));
            input = (IInputHandler)game.Services.GetService(typeof(IInputHandler));
            controls = new Control[0];
            AnimationProperties = new AnimationProperties(0.4f);
        }

        /// <summary>
        /// Advances the fade by the elapsed time.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            AnimationProperties.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            base.Update(gameTime);
        }

        #region Controls

        /// <summary>
        /// Adds the controls to the game's components, so they update every frame.
        /// </summary>
        protected void AddAllControls()
        {
            for (int i = 0; i < controls.Length; i++)
                if (!Game.Components.Contains(controls[i]))
                    Game.Components.Add(controls[i]);
        }

        /// <summary>
        /// Takes the controls out of the game's components.
        /// </summary>
        protected void RemoveAllControls()
        {
            for (int i = 0; i < controls.Length; i++)
                Game.Components.Remove(controls[i]);
        }

        /// <summary>
        /// Lets the controls take mouse input.
        /// </summary>
        protected void EnableAllControls()
        {
            for (int i = 0; i < controls.Length; i++)
                controls[i].ControlEnabled = true;
        }

        /// <summary>
        /// Makes the controls ignore mouse input; they keep updating.
        /// </summary>
        protected void DisableAllControls()
        {
            for (int i = 0; i < controls.Length; i++)
                controls[i].ControlEnabled = false;
        }

        /// <summary>
        /// Moves every control, and its original position, by delta (fractions of the screen).
        /// </summary>
        protected void DriftAllControls(Vector2 delta)
        {
            for (int i = 0; i < controls.Length; i++)
            {
                controls[i].Position += delta;
                controls[i].OriginalPosition += delta;
            }
        }

        /// <summary>
        /// Sets the state's fade that every control multiplies into its Opacity.
        /// </summary>
        protected void ChangeControlOpacity(float opacity)
        {
            for (int i = 0; i < controls.Length; i++)
                controls[i].StateOpacity = opacity;
        }

        #endregion

        #region Transitions

        /// <summary>
        /// Called on every state still on the stack after each change of the stack.
        /// </summary>
        protected virtual void StateChanged(TransitionType type)
        {
        }

        internal void NotifyStateChanged(TransitionType type)
        {
            StateChanged(type);
        }

        /// <summary>
        /// Readies a pushed state: not closing, fading in from 0, updating and drawing above the
        /// states below it.
        /// </summary>
        internal void OnPushed(int drawOrder)
        {
            isClosing = false;
            AnimationProperties.Restart();
            ChangeControlOpacity(0f);
            if (!Game.Components.Contains(this))
                Game.Components.Add(this);
            Enabled = true;
            Visible = true;
            DrawOrder = drawOrder;
        }

        /// <summary>
        /// Stops a popped state: no updates, no drawing, no input.
        /// </summary>
        internal void OnPopped()
        {
            Enabled = false;
            Visible = false;
            DisableAllControls();
            Game.Components.Remove(this);
        }

        #endregion
    }
}
