using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using ProjectSandLibrary;
using ProjectSandLibrary.Controls;
using ProjectSandGame.Controls;

using System.Net.PeerToPeer;
using ProjectSandGame.Connections;
using ProjectSandGame.Arenas;

namespace ProjectSandGame
{
    /// <summary>
    /// this GameState represents the Host Game 
    /// </summary>
    public sealed class HostGameMenuState : BaseGameState, IHostGameMenuState
    {
        /// <summary>
        /// an enum for the different menu states
        /// </summary>
        enum MenuState
        {
            Start,
            ArenaName,
            GameType
        }
        /// <summary>
        /// an enum for the different dialog types
        /// </summary>
        enum LatestDialogType
        {
            none,
            Warning,
        }

        /// <summary>
        /// the position
        /// </summary>
        private Vector2 position;

        /// <summary>
        /// an array of GameTypes to filter
        /// </summary>
        private string[] gameTypeFilter;
        /// <summary>
        /// an aray of ArenaNames
        /// </summary>
        private string[] arenaNames;

        /// <summary>
        /// the current menu state
        /// </summary>
        private MenuState menuState;
        /// <summary>
        /// the latest dialog type
        /// </summary>
        private LatestDialogType latestDialogType;

        /// <summary>
        /// the current PeerNameRegistration
        /// </summary>
        private PeerNameRegistration _Registration;
        /// <summary>
        /// true if this instance is hosting match, false otherwise
        /// </summary>
        private bool _IsHostingMatch;
        /// <summary>
        /// the SelectedArena name
        /// </summary>
        private string _SelectedArena;
        /// <summary>
        /// the selected game type
        /// </summary>
        private string _SelectedGameType;

        /// <summary>
        /// Gets the registration.
        /// </summary>
        /// <value>
        /// The registration.
        /// </value>
        public PeerNameRegistration Registration
        {
            get { return _Registration; }
            private set { if (value != _Registration) _Registration = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is hosting match.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hosting match; otherwise, <c>false</c>.
        /// </value>
        public bool IsHostingMatch
        {
            get { return _IsHostingMatch; }
            private set { if (value != _IsHostingMatch) _IsHostingMatch = value; }
        }
        /// <summary>
        /// Gets the name of the selected arena.
        /// </summary>
        /// <value>
        /// The name of the selected arena.
        /// </value>
        public string SelectedArena
        {
            get { return _SelectedArena; }
            private set { if (value != _SelectedArena) _SelectedArena = value; }
        }
        /// <summary>
        /// Gets the selected type of the game.
        /// </summary>
        /// <value>
        /// The type of the selected game.
        /// </value>
        public string SelectedGameType
        {
            get { return _SelectedGameType; }
            private set { if (value != _SelectedGameType) _SelectedGameType = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostGameMenuState" /> class.
        /// </summary>
        /// <param name="game">Reference to a Microsoft.Xna.Framework.Game.</param>
        public HostGameMenuState(Game game)
            : base(game)
        {
            // GameServiceContainer throws when the type is already registered, so only one
            // instance can exist per Game.
            game.Services.AddService(typeof(IHostGameMenuState), this);

            menuState = MenuState.Start;
            latestDialogType = LatestDialogType.none;
            Registration = null;
            IsHostingMatch = false;

            // BaseArena.ArenaNames and GameTypes must each hold at least one entry, because index
            // 0 is read throughout this constructor.
            SelectedArena = BaseArena.ArenaNames[0];
            SelectedGameType = BaseArena.GameTypes[0];

            position = new Vector2(0.145f, 0.04228125f * Settings.AspectRatio);

            // A device reset closes this menu.
            game.GraphicsDevice.DeviceReset += GraphicsDevice_DeviceReset;

            // StateChanged casts controls[2], [4], [6] and [7] by position, so these indices must
            // stay as they are.
            controls = new Control[8];
            controls[0] = new PictureBox(Game, new Vector2(0, 0), new Vector2(0.28f, 0.35f), "HostGame");

            controls[1] = new Label(Game, new Vector2(0.03f, 0.04f), "Arena Name:", 0.5f);
            controls[2] = new TextButton(Game, new Vector2(0.12f, 0.04f), new Vector2(0.13f, 0.03f), BaseArena.ArenaNames[0], 0.6f);
            controls[2].clickedEvents += OnArenaNameClicked;
            controls[3] = new Label(Game, new Vector2(0.03f, 0.07f), "Game Type:", 0.5f);
            controls[4] = new TextButton(Game, new Vector2(0.12f, 0.07f), new Vector2(0.13f, 0.03f), BaseArena.GameTypes[0], 0.6f);
            controls[4].clickedEvents += OnGameTypeClicked;

            controls[5] = new TextButton(Game, new Vector2(0.16f, 0.27f), new Vector2(0.1f, 0.05f), "Start Hosting", 0.6f);
            controls[5].clickedEvents += OnStartHostingClicked;

            // The content path repeats the arena name. For example, "Desert" loads
            // Models\StaticModels\Desert\DesertPoster.
            controls[6] = new PictureBox(Game, new Vector2(0.017f, 0.15f), new Vector2(0.13f, 0.169f), game.Content.Load<Texture2D>(@"Models\StaticModels\" + BaseArena.ArenaNames[0] + "\\" + BaseArena.ArenaNames[0] + "Poster"));

            // The info file is read straight from disk under the content root, not through the
            // content pipeline, so it must exist as a plain file.
            string infoFile = base.Game.Content.RootDirectory + "/Models/StaticModels/" + BaseArena.ArenaNames[0] + "/" + BaseArena.ArenaNames[0] + "Info.ainfo";
            System.IO.StreamReader reader = new System.IO.StreamReader(infoFile);
            string info = reader.ReadToEnd();
            reader.Close();
            controls[7] = new Label(Game, new Vector2(0.16f, 0.15f), info, 0.5f);

            AddAllControls();

            DisableAllControls();

            // The dropdowns receive these arrays, and the indices they return are looked up in the
            // same arrays, so both must keep the same order.
            gameTypeFilter = BaseArena.GameTypes;
            arenaNames = BaseArena.ArenaNames;
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // A click outside the background picture closes the menu. isClosing stops the close
            // from being started again on later frames.
            if (controls[0].ClickedAway && !isClosing)
                CloseState();

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < controls.Length; i++)
                controls[i].Draw(ourGame.SpriteBatch);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Sets the values.
        /// </summary>
        /// <param name="position">The position.</param>
        public void SetValues(Vector2 position)
        {
            for (int i = 0; i < controls.Length; i++)
            {
                // Offsets are applied to the original positions, so repeated calls do not
                // accumulate.
                controls[i].Position = controls[i].OriginalPosition + position;
            }

            menuState = MenuState.Start;
            latestDialogType = LatestDialogType.none;
            Registration = null;
            IsHostingMatch = false;
        }

        /// <summary>
        /// Called when [state changed].
        /// </summary>
        /// <param name="type">The type.</param>
        protected override void StateChanged(TransitionType type)
        {
            base.StateChanged(type);

            // A selection is applied only when this state is back on top, a dropdown entry was
            // chosen (-1 means none) and the last dialog was not the warning. menuState tells
            // which dropdown produced the index.
            if (gameManager.State == this.Value && ourGame.DropdownMenuState.LastSelectedIndex != -1 && latestDialogType == LatestDialogType.none)
            {
                switch (menuState)
                {
                    case MenuState.ArenaName:
                        TextButton arenaButton = (TextButton)controls[2];
                        // The index is taken from arenaNames, the same array given to the dropdown
                        // in OnArenaNameClicked.
                        arenaButton.text = SelectedArena = arenaNames[ourGame.DropdownMenuState.LastSelectedIndex];
                        // Posters come from a preloaded dictionary keyed by arena name.
                        controls[6].Colormap = ourGame.arenaPosters[arenaNames[ourGame.DropdownMenuState.LastSelectedIndex]];

                        string infoFile = base.Game.Content.RootDirectory + "/Models/StaticModels/" + arenaNames[ourGame.DropdownMenuState.LastSelectedIndex] + "/" + arenaNames[ourGame.DropdownMenuState.LastSelectedIndex] + "Info.ainfo";
                        System.IO.StreamReader reader = new System.IO.StreamReader(infoFile);
                        string info = reader.ReadToEnd();
                        reader.Close();
                        ((Label)controls[7]).Text = info;
                        break;
                    case MenuState.GameType:
                        TextButton gameTypeButton = (TextButton)controls[4];
                        gameTypeButton.text = SelectedGameType = gameTypeFilter[ourGame.DropdownMenuState.LastSelectedIndex];
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the DeviceReset event of the GraphicsDevice control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        void GraphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            CloseState();
        }

        /// <summary>
        /// Called when the ArenaName button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnArenaNameClicked(object sender, EventArgs e)
        {
            // The dropdown opens directly below the button. Its width is divided by the aspect
            // ratio to keep its on-screen proportion.
            ourGame.DropdownMenuState.SetValues(new Vector2(controls[2].Position.X, controls[2].Position.Y + controls[2].Size.Y), new Vector2(0.2f / Settings.AspectRatio, 0.15f), arenaNames, 0.6f, 0);
            gameManager.PushState(ourGame.DropdownMenuState.Value);
            // This clears any earlier warning so that StateChanged accepts the next selection.
            latestDialogType = LatestDialogType.none;
            menuState = MenuState.ArenaName;
        }

        /// <summary>
        /// Called when the GameType button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnGameTypeClicked(object sender, EventArgs e)
        {
            ourGame.DropdownMenuState.SetValues(new Vector2(controls[4].Position.X, controls[4].Position.Y + controls[4].Size.Y), new Vector2(0.2f / Settings.AspectRatio, 0.15f), gameTypeFilter, 0.6f, 0);
            gameManager.PushState(ourGame.DropdownMenuState.Value);
            latestDialogType = LatestDialogType.none;
            menuState = MenuState.GameType;
        }

        /// <summary>
        /// Called when the StartHosting button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnStartHostingClicked(object sender, EventArgs e)
        {
            // The peer name is published in the global PNRP cloud. The Comment carries the game
            // version.
            Registration = new PeerNameRegistration(ourGame.ConnectionManager.MyPeerName, ConnectionManager.MyFreePort, Cloud.Global);
            Registration.Comment = ProjectSandGame.GameVersion;

            // For example: "HostUsername:host1;ArenaName:Desert;GameType:Deathmatch;". Values
            // containing ':' or ';' would break this key:value; layout.
            string myData = string.Format("HostUsername:{0};ArenaName:{1};GameType:{2};", ourGame.ConnectMenuState.GetUser(), SelectedArena, SelectedGameType);

            // UTF-16 uses 2 bytes per character. PeerNameRegistration.Data accepts at most 4096
            // bytes, so the string must stay under 2048 characters.
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] myDataByteArray = encoding.GetBytes(myData);
            Registration.Data = myDataByteArray;

            try
            {
                Registration.Start();
                // IsHostingMatch becomes true only after Start succeeds.
                IsHostingMatch = true;

                CloseState();
            }
            catch (PeerToPeerException exception)
            {
                // Clearing the last dropdown index makes StateChanged ignore a stale selection
                // when the dialog closes.
                ourGame.DropdownMenuState.LastSelectedIndex = -1;
                ourGame.DialogMenuState.SetValues(new Vector2(0.25f, 0.25f), string.Format("{0}\n{1}", exception.Message, exception.InnerException?.Message), "Warning!", DialogMenuTypes.OK);
                latestDialogType = LatestDialogType.Warning;
                gameManager.PushState(ourGame.DialogMenuState.Value);
            }

            // This runs after both success and failure.
            menuState = MenuState.Start;
        }
    }
}
