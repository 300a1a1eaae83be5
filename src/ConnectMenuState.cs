using System;
using Microsoft.Xna.Framework;
using ProjectSandGame.Controls;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;

namespace ProjectSandGame {
    public interface IConnectMenuState : IGameState {
        /// <summary>
        /// Sets up where this state will be shown
        /// </summary>
        /// <param name="position">Visual location</param>
        void SetValues(Vector2 position);

        /// <summary>
        /// Retrieve the username the user has selected
        /// </summary>
        /// <returns>User username</returns>
        string GetUser();
    }

    /// <summary>
    /// This is a game component which handles the connectmenu state of the game.
    /// </summary>
    public sealed class ConnectMenuState : BaseGameState, IConnectMenuState {

        // FIELDS //
        private Vector2 position;

        // CONSTRUCTORS //
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="game">The game that this state belongs to</param>
        public ConnectMenuState(Game game) : base(game) {
            // Registered as a service so other states can look this one up through its interface
            // rather than hold a direct reference.
            Game.Services.AddService(typeof(IConnectMenuState), this);

            // assign the position
            position = new Vector2(0.145f, 0.04228125f * Settings.AspectRatio);
            // On a device reset the panel clears the typed name and closes, so stale input never
            // survives the reset.
            Game.GraphicsDevice.DeviceReset += GraphicsDevice_DeviceReset;

            // create all the controls
            controls = new Control[7];
            // Index order is relied on elsewhere: 0 detects click-away, 2 holds the user name, 5
            // is the remember box and 6 the connect button.
            controls[0] = new PictureBox(Game, new Vector2(0.0f, 0.0f), new Vector2(0.27f, 0.375f), "ConnectPanelBox");
            controls[1] = new Label(Game, new Vector2(0.03f, 0.04f), "Username:", 0.5f);
            controls[2] = new TextBox(Game, new Vector2(0.03f, 0.07f),
                new Vector2(0.21f, 0.03f), false, "", 0.6f, 20);
            controls[3] = new Label(Game, new Vector2(0.03f, 0.13f), "Password:", 0.5f);
            // Second text box is the masked one for the password; both boxes cap input at 20
            // characters.
            controls[4] = new TextBox(Game, new Vector2(0.03f, 0.16f),
                new Vector2(0.21f, 0.03f), true, "", 0.6f, 20);
            controls[5] = new CheckBox(Game, new Vector2(0.03f, 0.24f),
                0.035f, true, "Remember Username", 0.5f);
            controls[6] = new TextButton(Game, new Vector2(0.03f, 0.317f),
                new Vector2(0.1f, 0.04f), "Connect", 0.6f);

            // assign the control events
            controls[6].clickedEvents += OnConnectClicked;

            // automagically add and disable all the controls
            AddAllControls();
            // Controls start disabled, so the panel stays inert until it is shown.
            DisableAllControls();
        }

        /// <summary>
        /// Update the loaded state of this state
        /// </summary>
        /// <param name="gameTime">Snapshot of the games timing values</param>
        public override void Update(GameTime gameTime) {
            // close this state when the first control clicks away
            if (controls[0].ClickedAway == true && isClosing == false) CloseState();
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the state
        /// </summary>
        /// <param name="gameTime">Snapshot of the games timing values</param>
        public override void Draw(GameTime gameTime) {
            // draw all the controls
            for (int i = 0; i < controls.Length; i++) controls[i].Draw(ourGame.SpriteBatch);

            base.Draw(gameTime);
        }

        // METHODS //
        /// <summary>
        /// Assigns position values to the state
        /// </summary>
        /// <param name="position">Position of the state</param>
        public void SetValues(Vector2 position) {
            // set the place of the controls
            for (int i = 0; i < controls.Length; i++)
                controls[i].Position = controls[i].OriginalPosition + position;

            // A stored "?" means no remembered name, so the box is left empty instead of showing
            // it.
            if (Settings.Username != "?") ((TextBox)controls[2]).Text = Settings.Username;
            else ((TextBox)controls[2]).Text = string.Empty;
        }

        /// <summary>
        /// Retrieve the username the user has selected
        /// </summary>
        /// <returns>User username</returns>
        public string GetUser() {
            // Returns whatever is in the box, which may be empty if nothing was typed.
            return ((TextBox)controls[2]).Text;
        }

        protected override void StateChanged(TransitionType type) {
            base.StateChanged(type);
        }

        // EVENTS //
        /// <summary>
        /// The device has drasticlly changed so we need to close any open states
        /// </summary>
        private void GraphicsDevice_DeviceReset(object sender, EventArgs e) {
            ((TextBox)controls[2]).Text = ""; // clear out any data
            isClosing = true;
            // Resetting the animation at once avoids playing out a closing transition on the reset
            // device.
            AnimationProperties.Reset(true);
        }

        /// <summary>
        /// The connect button has been clicked
        /// </summary>
        private void OnConnectClicked(object sender, EventArgs e) {
            // A name is saved only when remember is checked and the text is neither "?" nor empty,
            // since "?" is read back as no name.
            if ((((CheckBox)controls[5]).isChecked == true && ((TextBox)controls[2]).Text != "?") &&
                ((TextBox)controls[2]).Text != string.Empty) {
                Settings.Username = ((TextBox)controls[2]).Text;
                Settings.SaveSettings();
            }
            // The panel closes on connect whether or not the name was saved.
            CloseState();
        }
    }
}
