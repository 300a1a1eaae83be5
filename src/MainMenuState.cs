/*
 * Runs the main menu bar: eight controls slide in from above with the state's animation and lead
 * the player through connect, menu, join or host, and then play. Each button handler records a
 * step in menuState and pushes a sub-state (connect, dropdown, join, host or exit dialog). When
 * this state is back on top, StateChanged calls OnMenuStateChanged, which reads that sub-state's
 * result and reshapes the bar. Leaving for play pops this state. Layout depends on
 * Settings.AspectRatio and is rebuilt on graphics device reset.
 */
#region Using
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectSandLibrary;
using ProjectSandLibrary.Controls;
using ProjectSandGame.Controls;
#endregion

namespace ProjectSandGame
{
    public sealed class MainMenuState : BaseGameState, IMainMenuState
    {
        #region Fields

        /// <summary>
        /// Bar height in screen fractions, scaled by the aspect ratio. It sizes the panel, places
        /// the buttons and sets how far the controls slide.
        /// </summary>
        private float verticalPath;

        /// <summary>
        /// Name returned by the connect menu; an empty string means no one is connected.
        /// </summary>
        private string user;
        /// <summary>
        /// Step of the menu flow that OnMenuStateChanged reads when a pushed sub-state closes.
        /// </summary>
        MenuState menuState;

        /// <summary>
        /// Remembers which dialog was opened last, so StateChanged knows whether the dialog's
        /// answer means quitting.
        /// </summary>
        LatestDialogType latestDialogType;
        #endregion
        #region Enums
        /// <summary>
        /// Flow is Start, then Connected, then JoinGame or HostGame, then Playing.
        /// </summary>
        private enum MenuState
        {
            Start, Connected, JoinGame, HostGame, Playing
        }
        private enum AnimationType
        {
            none, Show, Hide
        }
        private enum LatestDialogType
        {
            none, Exit
        }
        /// <summary>
        /// Each member is an index into controls; the array size of 8 must match these eight
        /// members.
        /// </summary>
        private enum Controls
        {
            DownButton, DownButton2, DownButton3, ExitButton, UpPanel, UpButtonText, DownButtonText, DownButtonText2
        }
        #endregion
        #region Initialisation
        public MainMenuState(Game game) : base(game) 
        {
            // Registered as the IMainMenuState service so other code can look this state up.
            game.Services.AddService(typeof(IMainMenuState), this);
            menuState = MenuState.Start;
            latestDialogType = LatestDialogType.none;

            // Positions and sizes depend on the aspect ratio, so they are recomputed when the
            // device resets.
            game.GraphicsDevice.DeviceReset += GraphicsDevice_DeviceReset;
            this.verticalPath = 0.05028125f * Settings.AspectRatio;

            controls = new Control[8];

            // Leftmost button; it starts the connect flow.
            controls[(int)Controls.DownButton] = new PictureButton(game, new Vector2(0.2f, verticalPath * 0.9f), new Vector2(0.1f / Settings.AspectRatio, 0.025f), "DownButton");
            controls[(int)Controls.DownButton].clickedEvents = Down_ConnectClicked;

            controls[(int)Controls.DownButton2] = new PictureButton(game, new Vector2(0.4f, verticalPath * 0.9f), new Vector2(0.1f / Settings.AspectRatio, 0.025f), "DownButton");
            // Hide(0f) hides at once; the button appears only after a user connects.
            controls[(int)Controls.DownButton2].Hide(0f);

            controls[(int)Controls.DownButton3] = new PictureButton(game, new Vector2(0.6f, verticalPath * 0.9f), new Vector2(0.1f / Settings.AspectRatio, 0.025f), "DownButton");
            controls[(int)Controls.DownButton3].Hide(0f);

            controls[(int)Controls.ExitButton] = new PictureButton(game, new Vector2(0.809100f, -verticalPath * 0.03f), new Vector2(1.06f * verticalPath / Settings.AspectRatio, 1.06f * verticalPath), "ExitButton");
            controls[(int)Controls.ExitButton].clickedEvents = ExitClicked;

            controls[(int)Controls.UpPanel] = new PictureBox(game, new Vector2(0.1f, 0.0f), new Vector2((verticalPath * 16) / Settings.AspectRatio, verticalPath), "UpPanel");


            // Labels sit 0.05/AspectRatio to the right of their buttons, which is half the
            // 0.1/AspectRatio button width, so each label lines up with its button's middle.
            controls[(int)Controls.UpButtonText] = new Label(game, new Vector2((0.2f + 0.05f / Settings.AspectRatio), verticalPath * 0.6f), "Connect", 0.6f, true);
            controls[(int)Controls.DownButtonText] = new Label(game, new Vector2((0.4f + 0.05f / Settings.AspectRatio), verticalPath * 0.6f), "?", 0.6f, true);
            controls[(int)Controls.DownButtonText].Hide(0f);
            controls[(int)Controls.DownButtonText2] = new Label(game, new Vector2((0.6f + 0.05f / Settings.AspectRatio), verticalPath * 0.6f), "?", 0.6f, true);
            controls[(int)Controls.DownButtonText2].Hide(0f);

            // Controls are registered with the base state and start disabled.
            AddAllControls();
            DisableAllControls();
        }
        #endregion

        public override void Update(GameTime gameTime)
        {
            // Escape is handled only while this state is on top. Outside of play it opens the exit
            // dialog; during play it closes this state.
            if (gameManager.State == Value && input.WasPressed(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                if (menuState != MenuState.Playing) ExitClicked(null, null); else CloseState();
            }
            // Each control sits verticalPath above its original Y at fraction 0 and reaches it at
            // 1. With verticalPath 0.09 and fraction 0.5, it is drawn 0.045 higher than its
            // original Y.
            for (int i = 0; i < controls.Length; i++)
                controls[i].Position = new Vector2(controls[i].OriginalPosition.X, controls[i].OriginalPosition.Y - verticalPath + verticalPath * AnimationProperties.AnimationFraction);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < controls.Length; i++)
                controls[i].Draw(ourGame.SpriteBatch);

            base.Draw(gameTime);
        }


        /// <summary>
        /// Runs on each transition, but acts only when this state is on top again, that is, after a
        /// pushed sub-state has closed.
        /// </summary>
        protected override void StateChanged(TransitionType type)
        {
            base.StateChanged(type);
            if (gameManager.State == Value)
            {
                input.FixateMouse = false;
                this.Game.IsMouseVisible = true;
                // A Yes in the exit dialog quits the game; any other return clears the marker so a
                // later dialog answer is not read as an exit.
                if (latestDialogType == LatestDialogType.Exit && ourGame.DialogMenuState.LastSelectedOption == DialogOptions.Yes)
                {
                    ourGame.Exit();
                }
                else latestDialogType = LatestDialogType.none;
                // OnMenuStateChanged still runs after Exit is requested.
                OnMenuStateChanged();
            }
        }

        /// <summary>
        /// Uses the same formulas as the constructor; both must change together. OriginalPosition
        /// is reset too, because Update derives Position from it every frame.
        /// </summary>
        void GraphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            this.verticalPath = 0.05028125f * Settings.AspectRatio;

            controls[(int)Controls.DownButton].OriginalPosition = controls[(int)Controls.DownButton].Position = new Vector2(0.2f, verticalPath * 0.9f);
            controls[(int)Controls.DownButton].Size = new Vector2(0.1f / Settings.AspectRatio, 0.025f);

            controls[(int)Controls.DownButton2].OriginalPosition = controls[(int)Controls.DownButton2].Position = new Vector2(0.4f, verticalPath * 0.9f);
            controls[(int)Controls.DownButton2].Size = new Vector2(0.1f / Settings.AspectRatio, 0.025f);

            controls[(int)Controls.DownButton3].OriginalPosition = controls[(int)Controls.DownButton3].Position = new Vector2(0.6f, verticalPath * 0.9f);
            controls[(int)Controls.DownButton3].Size = new Vector2(0.1f / Settings.AspectRatio, 0.025f);

            controls[(int)Controls.ExitButton].OriginalPosition = controls[(int)Controls.ExitButton].Position = new Vector2(0.809100f, -verticalPath * 0.03f);
            controls[(int)Controls.ExitButton].Size = new Vector2(1.06f * verticalPath / Settings.AspectRatio, 1.06f * verticalPath);

            controls[(int)Controls.UpPanel].OriginalPosition = controls[(int)Controls.UpPanel].Position = new Vector2(0.1f, 0.0f);
            controls[(int)Controls.UpPanel].Size = new Vector2((verticalPath * 16) / Settings.AspectRatio, verticalPath);

            controls[(int)Controls.UpButtonText].OriginalPosition = controls[(int)Controls.UpButtonText].Position = new Vector2((0.2f + 0.05f / Settings.AspectRatio), verticalPath * 0.6f);
            controls[(int)Controls.DownButtonText].OriginalPosition = controls[(int)Controls.DownButtonText].Position = new Vector2((0.4f + 0.05f / Settings.AspectRatio), verticalPath * 0.6f);
            controls[(int)Controls.DownButtonText2].OriginalPosition = controls[(int)Controls.DownButtonText2].Position = new Vector2((0.6f + 0.05f / Settings.AspectRatio), verticalPath * 0.6f);
        }

        /// <summary>
        /// Reads the result of the sub-state that just closed and moves the menu to its next step,
        /// or leaves it unchanged if nothing was chosen.
        /// </summary>
        private void OnMenuStateChanged()
        {
            switch (menuState)
            {
                // After the connect menu, a non-empty user moves the flow to Connected and shows
                // the "Menu" button. An empty user hides every button past the first and restores
                // the "Connect" caption.
                case MenuState.Start:

                    user = ourGame.ConnectMenuState.GetUser();
                    if (user != string.Empty)
                    {
                        menuState = MenuState.Connected;
                        ((Label)controls[(int)Controls.UpButtonText]).Text = user;

                        controls[(int)Controls.DownButton2].Show(AnimationProperties.TotalAnimationLength);
                        controls[(int)Controls.DownButton2].clickedEvents = Down_MenuClicked;
                        controls[(int)Controls.DownButtonText].Show(AnimationProperties.TotalAnimationLength);
                        ((Label)controls[(int)Controls.DownButtonText]).Text = "Menu";
                    }
                    else
                    {
                        controls[(int)Controls.DownButton2].Hide(AnimationProperties.TotalAnimationLength);
                        controls[(int)Controls.DownButton3].Hide(AnimationProperties.TotalAnimationLength);
                        ((Label)controls[(int)Controls.UpButtonText]).Text = "Connect";
                        controls[(int)Controls.DownButtonText].Hide(AnimationProperties.TotalAnimationLength);
                        controls[(int)Controls.DownButtonText2].Hide(AnimationProperties.TotalAnimationLength);
                    }
                    break;
                case MenuState.Connected:
                    // Indexes follow the dropdown list built in Down_MenuClicked: 0 is "Join Game"
                    // and 1 is "Host Game". Any other index, including -1 when nothing was picked,
                    // hides the third button.
                    if (ourGame.DropdownMenuState.LastSelectedIndex == 0)
                    {
                        menuState = MenuState.JoinGame;

                        controls[(int)Controls.DownButton3].Show(AnimationProperties.TotalAnimationLength);
                        controls[(int)Controls.DownButton3].clickedEvents = Down_JoinGameClicked;

                        // The second button's label keeps its position but now shows the chosen
                        // action.
                        controls[(int)Controls.DownButtonText2].Show(AnimationProperties.TotalAnimationLength);
                        ((Label)controls[(int)Controls.DownButtonText]).Text = "Join Game";
                        ((Label)controls[(int)Controls.DownButtonText2]).Text = "Options";

                    }
                    else if (ourGame.DropdownMenuState.LastSelectedIndex == 1)
                    {
                        menuState = MenuState.HostGame;

                        controls[(int)Controls.DownButton3].Show(AnimationProperties.TotalAnimationLength);
                        controls[(int)Controls.DownButton3].clickedEvents = Down_HostGameClicked;

                        controls[(int)Controls.DownButtonText2].Show(AnimationProperties.TotalAnimationLength);
                        ((Label)controls[(int)Controls.DownButtonText]).Text = "Host Game";
                        ((Label)controls[(int)Controls.DownButtonText2]).Text = "Options";
                    }
                    else
                    {
                        //choose "Options"
                        controls[(int)Controls.DownButton3].Hide(AnimationProperties.TotalAnimationLength);
                        controls[(int)Controls.DownButtonText2].Hide(AnimationProperties.TotalAnimationLength);
                    }
                    break;

                case MenuState.HostGame:
                    // Once a match is hosted, the renderer gets the selected arena and this menu
                    // is popped so play can begin.
                    if (ourGame.HostGameMenuState.IsHostingMatch)
                    {
                        menuState = MenuState.Playing;
                        ourGame.RendererState.SetValues(ourGame.HostGameMenuState.SelectedArena, true);

                        gameManager.PopState();
                    }
                    break;

                case MenuState.JoinGame:
                    // The same hand-off as hosting, with the arena taken from the chosen host.
                    if (ourGame.JoinGameMenuState.IsJoining)
                    {
                        menuState = MenuState.Playing;
                        ourGame.RendererState.SetValues(ourGame.JoinGameMenuState.ChosenHost.ArenaName, true);

                        gameManager.PopState();
                    }
                    break;

                // Playing needs no change here.
                default:
                    return;
            }
        }

        private void ExitClicked(object sender, EventArgs e)
        {
            // Cleared so that, when the dialog closes and OnMenuStateChanged runs in the Connected
            // step, an old dropdown choice is not acted on again.
            ourGame.DropdownMenuState.LastSelectedIndex = -1; //reset this

            ourGame.DialogMenuState.SetValues(new Vector2(0.25f, 0.25f), "Exit to Windows?", "Exit", DialogMenuTypes.YesNo);
            latestDialogType = LatestDialogType.Exit;
            gameManager.PushState(ourGame.DialogMenuState.Value);
        }
        /// <summary>
        /// Resets the flow to Start and hides everything past the first button, so the bar is
        /// rebuilt from the connect menu's result.
        /// </summary>
        private void Down_ConnectClicked(object sender, EventArgs e)
        {
            menuState = MenuState.Start;
            controls[(int)Controls.DownButton2].Hide(AnimationProperties.TotalAnimationLength);
            controls[(int)Controls.DownButton3].Hide(AnimationProperties.TotalAnimationLength);
            controls[(int)Controls.DownButtonText].Hide(AnimationProperties.TotalAnimationLength);
            controls[(int)Controls.DownButtonText2].Hide(AnimationProperties.TotalAnimationLength);

            ourGame.ConnectMenuState.SetValues(new Vector2(0.19f, verticalPath * 0.85f));
            gameManager.PushState(ourGame.ConnectMenuState.Value);
        }
        /// <summary>
        /// Setting Connected first makes the dropdown's selection be read when it closes. The item
        /// order must match the indexes checked in OnMenuStateChanged, and -1 is passed as the last
        /// argument.
        /// </summary>
        private void Down_MenuClicked(object sender, EventArgs e)
        {
            menuState = MenuState.Connected;
            controls[(int)Controls.DownButton3].Hide(AnimationProperties.TotalAnimationLength);
            ((Label)controls[(int)Controls.DownButtonText]).Text = "Menu";
            controls[(int)Controls.DownButtonText2].Hide(AnimationProperties.TotalAnimationLength);

            ourGame.DropdownMenuState.SetValues(new Vector2(0.395f, verticalPath * 0.9f), new Vector2(0.2f / Settings.AspectRatio, 0.15f),
                new string[] { "Join Game", "Host Game", "Visual", "Audio" }, 0.6f, -1);
            gameManager.PushState(ourGame.DropdownMenuState.Value);

        }
        /// <summary>
        /// Marks the JoinGame step so that IsJoining is checked when the join menu closes.
        /// </summary>
        private void Down_JoinGameClicked(object sender, EventArgs e)
        {
            menuState = MenuState.JoinGame;

            ourGame.JoinGameMenuState.SetValues(new Vector2(0.595f, verticalPath * 0.8f));
            gameManager.PushState(ourGame.JoinGameMenuState.Value);
        }
        /// <summary>
        /// Marks the HostGame step so that IsHostingMatch is checked when the host menu closes.
        /// </summary>
        private void Down_HostGameClicked(object sender, EventArgs e)
        {
            menuState = MenuState.HostGame;

            ourGame.HostGameMenuState.SetValues(new Vector2(0.595f, verticalPath * 0.9f));
            gameManager.PushState(ourGame.HostGameMenuState.Value);
        }

    }
}
