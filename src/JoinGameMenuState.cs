/*
 * Lists game hosts found by peer name resolution in pages of four cells, and lets the player
 * filter, sort and join one of them. The search button clears the cells, starts
 * PeerResolver.Resolve and shows a loading animation. OnResolved then builds Hosts from the
 * records using the arena and game type filters, sorts it by the chosen mode, works out the paging
 * and fills the cells. Each filter or sort button pushes the shared dropdown state and records in
 * menuState which button opened it, so StateChanged can copy the picked entry into that button's
 * text when this state is current again. A Join button picks its host, sends a join request and
 * closes the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ProjectSandGame.Controls;
using ProjectSandLibrary.Controls;
using ProjectSandGame.Arenas;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using ProjectSandLibrary;
using Microsoft.Xna.Framework.Input;
using ProjectSandGame.Connections;

namespace ProjectSandGame
{
    public sealed class JoinGameMenuState : BaseGameState, IJoinGameMenuState
    {
        /// <summary>
        /// Result of the last successful resolve, already filtered and sorted. It is null until the
        /// first resolve without error.
        /// </summary>
        private Host[] hosts;
        public Host[] Hosts { get { return hosts; } private set { hosts = value; } }

        private Vector2 position;

        /// <summary>
        /// All three stay -1 until the first successful resolve, so the page arrows do nothing
        /// before then because totalPages &gt; 1 fails.
        /// </summary>
        private int currentPage = -1,
            lastPageCells = -1,
            totalPages = -1;

        private Host chosenHost;
        public Host ChosenHost { get { return chosenHost; } private set { chosenHost = value; } }

        private bool isJoining;
        public bool IsJoining { get { return isJoining; } private set { isJoining = value; } }

        /// <summary>
        /// Option lists handed to the dropdown. The dropdown's LastSelectedIndex indexes the same
        /// array in StateChanged, so each array's order must match what the dropdown showed.
        /// </summary>
        private string[] gameTypeFilter, arenaFilter, sortMode;

        private PeerResolver peerResolver;

        /// <summary>
        /// Records which button opened the dropdown, so StateChanged knows which button text to
        /// update.
        /// </summary>
        private enum MenuState
        {
            Start,
            FilterArena,
            FilterGameType,
            SortMode
        }

        /// <summary>
        /// Warning is set when an error dialog is pushed, and it stops StateChanged from treating
        /// the return from that dialog as a dropdown pick. Opening a dropdown or calling SetValues
        /// sets it back to none.
        /// </summary>
        private enum LatestDialogType
        {
            none,
            Warning
        }

        private MenuState menuState;
        private LatestDialogType latestDialogType;

        public JoinGameMenuState(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            // Other states can find this one through the game services as IJoinGameMenuState.
            game.Services.AddService(typeof(IJoinGameMenuState), this);

            // OnResolved receives each resolve result, or its error message.
            peerResolver = new PeerResolver(ConnectionManager.Classifier, OnResolved);
            menuState = MenuState.Start;
            latestDialogType = LatestDialogType.none;

            position = new Vector2(0.145f, 0.04228125f * Settings.AspectRatio);

            // A graphics device reset closes this menu.
            game.GraphicsDevice.DeviceReset += new EventHandler<EventArgs>(GraphicsDevice_DeviceReset);

            // Layout by index: 0 and 1 are the page arrows, 2 the background, 3 to 8 the filter
            // and sort labels and buttons, 9 search, 10 the loading animation, 11 to 34 four host
            // cells of six controls each, and 35 the page label.
            controls = new Control[36];

            // Both arrows reuse the DownButton picture, rotated by π/2 here and by -π/2 for the
            // right arrow.
            controls[0] = new PictureButton(ourGame, new Vector2(-0.0196f,0.204f), new Vector2(0.056f, 0.052f),
                (float)(Math.PI / 2), ControlShape.Circular, "DownButton");
            controls[0].clickedEvents += new EventHandler(OnLeftClicked);

            controls[1] = new PictureButton(ourGame, new Vector2(0.245f, 0.204f), new Vector2(0.056f, 0.052f),
                (float)(-Math.PI / 2), ControlShape.Circular, "DownButton");
            controls[1].clickedEvents += new EventHandler(OnRightClicked);

            controls[2] = new PictureBox(ourGame, new Vector2(0, 0), new Vector2(0.28f, 0.875f),
                "JoinGame");

            controls[3] = new Label(ourGame, new Vector2(0.03f, 0.04f), "Filter Arena:", 0.5f);
            controls[4] = new TextButton(ourGame, new Vector2(0.12f, 0.04f), new Vector2(0.13f, 0.03f) ,
                "Any", 0.6f);
            controls[4].clickedEvents += new EventHandler(OnFilterArenaClicked);

            controls[5] = new Label(ourGame, new Vector2(0.03f, 0.07f), "Filter Game Type:", 0.5f);
            controls[6] = new TextButton(ourGame, new Vector2(0.12f, 0.07f), new Vector2(0.13f, 0.03f),
                "Any", 0.6f);
            controls[6].clickedEvents += new EventHandler(OnFilterGameType);

            controls[7] = new Label(ourGame, new Vector2(0.03f, 0.10f), "Sort Mode:", 0.5f);
            controls[8] = new TextButton(ourGame, new Vector2(0.12f, 0.10f), new Vector2(0.13f, 0.03f),
                "Arena Name", 0.6f);
            controls[8].clickedEvents += new EventHandler(OnSortMode);

            float searchDiameter = 0.1f;
            // The button height is scaled by the aspect ratio, 0.05 × AspectRatio. Subtracting it
            // from 0.28 puts the button's bottom edge at y 0.28.
            float searchDiameter_y = searchDiameter * 0.5f * Settings.AspectRatio;

            controls[9] = new PictureButton(ourGame, new Vector2(0.09f, 0.28f - searchDiameter_y),
                new Vector2(searchDiameter, searchDiameter_y), 0, ControlShape.Oval, "SearchButton");
            controls[9].clickedEvents += new EventHandler(OnSearchClicked);

            float loadingX = 0.1f, loadingY = loadingX * Settings.AspectRatio;
            controls[10] = new AnimationBox(ourGame, new Vector2(0.09f, 0.58f - loadingY), new Vector2(loadingX, loadingY), 8, 1, 20, "LoadingCircle", BlendState.Additive);
            // Hidden until a search starts.
            controls[10].Hide(0);

            // Cell i uses controls 11+6i to 16+6i: a background panel that stays visible, the
            // arena poster, three labels and a Join button. Cells are stacked 0.133 apart, so cell
            // 2 is offset by 0.266.
            for (int i = 0; i < 4; i++)
            {
                float sizeY = 0.128f;

                Vector2 panelPos = new Vector2(0, i * (sizeY + 0.005f));

                controls[11 + i * 6] = new PictureBox(ourGame, panelPos + new Vector2(0.01f, 0.3f) , new Vector2(1f * 0.259f, sizeY), "BlankPanel");
                controls[12 + i * 6] = new PictureBox(ourGame, panelPos + new Vector2(0.017f, 0.309f), new Vector2(.084f, .11f), "BlankPanel");
                controls[12 + i * 6].Hide(0);
                controls[13 + i * 6] = new Label(ourGame, panelPos + new Vector2(0.105f, 0.32f), "Host Username:", 0.5f);
                controls[13 + i * 6].Hide(0);
                controls[14 + i * 6] = new Label(ourGame, panelPos + new Vector2(0.105f, 0.34f), "Arena Name:", 0.5f);
                controls[14 + i * 6].Hide(0);
                controls[15 + i * 6] = new Label(ourGame, panelPos + new Vector2(0.105f, 0.36f), "Game Type:", 0.5f);
                controls[15 + i * 6].Hide(0);
                controls[16 + i * 6] = new TextButton(ourGame, panelPos + new Vector2(0.2f, 0.39f), new Vector2(0.06f, 0.03f),
                    "Join", 0.6f);
            }

            // The Join buttons are the sixth control of each cell, at 16, 22, 28 and 34.
            controls[16].clickedEvents += new EventHandler(OnFirstClicked);
            controls[22].clickedEvents += new EventHandler(OnSecondClicked);
            controls[28].clickedEvents += new EventHandler(OnThirdClicked);
            controls[34].clickedEvents += new EventHandler(OnFourthClicked);

            controls[35] = new Label(ourGame, new Vector2(0.115f, 0.83f),"Pages 1/1",
                0.5f);

            base.AddAllControls();
            DisableAllControls();

            // Index 0 is "Any" and index i holds GameTypes[i - 1], so dropdown index 2 gives the
            // second game type. arenaFilter below follows the same layout.
            gameTypeFilter = new string[BaseArena.GameTypes.Length + 1];
            gameTypeFilter[0] = "Any";

            for (int i = 0; i < BaseArena.GameTypes.Length; i++)
                gameTypeFilter[i + 1] = BaseArena.GameTypes[i];

            arenaFilter = new string[BaseArena.ArenaNames.Length + 1];
            arenaFilter[0] = "Any";

            for (int i = 0; i < BaseArena.ArenaNames.Length; i++)
                arenaFilter[i + 1] = BaseArena.ArenaNames[i];

            sortMode = new string[] { "Arena Name", "Host Username", "Game Type" };
        }


        public override void Update(GameTime gameTime)
        {
            // Clicking outside the background closes the menu. The isClosing check stops
            // CloseState from being called again while the state is already closing.
            if (controls[2].ClickedAway && !isClosing)
                CloseState();
            
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < controls.Length; i++)
                controls[i].Draw(ourGame.SpriteBatch);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Positions are rebuilt from OriginalPosition each time, so repeated calls don't add up
        /// offsets. Resetting the dropdown tracking keeps an old LastSelectedIndex from being
        /// applied later.
        /// </summary>
        public void SetValues(Vector2 position)
        {
            for (int i = 0; i < controls.Length; i++)
                controls[i].Position = controls[i].OriginalPosition + position;

            this.menuState = MenuState.Start;
            latestDialogType = LatestDialogType.none;
        }

        protected override void StateChanged(ProjectSandLibrary.TransitionType type)
        {
            base.StateChanged(type);

            // Runs when this state is current again, for example after the dropdown or dialog is
            // popped. The cells are cleared each time, so after picking a filter the player has to
            // search again to see hosts.
            if (gameManager.State == Value)
            {
                ClearCells();

                // -1 means the dropdown returned no pick. Otherwise the index goes into the same
                // array that was passed to the dropdown: picking index 0 on the arena list sets
                // the text to "Any".
                if (ourGame.DropdownMenuState.LastSelectedIndex != -1 && latestDialogType == LatestDialogType.none)
                {
                    switch (menuState)
                    {
                        case MenuState.FilterArena:
                            ((TextButton)controls[4]).text = arenaFilter[ourGame.DropdownMenuState.LastSelectedIndex];
                            break;
                        case MenuState.FilterGameType:
                            ((TextButton)controls[6]).text = gameTypeFilter[ourGame.DropdownMenuState.LastSelectedIndex];
                            break;
                        case MenuState.SortMode:
                            ((TextButton)controls[8]).text = sortMode[ourGame.DropdownMenuState.LastSelectedIndex];
                            break;
                    }
                }
            }
        }

        private void GraphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            CloseState();
        }

        private void OnFilterArenaClicked(object sender, EventArgs e)
        {
            // The dropdown opens directly under the button, at the button's x and its bottom edge
            // y. Its width is divided by the aspect ratio.
            ourGame.DropdownMenuState.SetValues(new Vector2(controls[4].Position.X, controls[4].Position.Y + controls[4].Size.Y),
                new Vector2(0.2f / Settings.AspectRatio, 0.15f), arenaFilter, 0.6f, 0);
            gameManager.PushState(ourGame.DropdownMenuState.Value);

            // Set after the push. StateChanged reads it only when this state is current again.
            menuState = MenuState.FilterArena;
            latestDialogType = LatestDialogType.none;
        }

        private void OnFilterGameType(object sender, EventArgs e)
        {
            ourGame.DropdownMenuState.SetValues(new Vector2(controls[6].Position.X, controls[6].Position.Y + controls[6].Size.Y),
                new Vector2(0.2f / Settings.AspectRatio, 0.15f), gameTypeFilter, 0.6f, 0);
            gameManager.PushState(ourGame.DropdownMenuState.Value);

            menuState = MenuState.FilterGameType;
            latestDialogType = LatestDialogType.none;
        }

        private void OnSortMode(object sender, EventArgs e)
        {
            ourGame.DropdownMenuState.SetValues(new Vector2(controls[8].Position.X, controls[8].Position.Y + controls[8].Size.Y),
                new Vector2(0.2f / Settings.AspectRatio, 0.15f), sortMode, 0.6f, 0);
            gameManager.PushState(ourGame.DropdownMenuState.Value);

            menuState = MenuState.SortMode;
            latestDialogType = LatestDialogType.none;
        }

        private void OnSearchClicked(object sender, EventArgs e)
        {
            ClearCells();

            peerResolver.Resolve();
            
            // Stays visible until OnResolved hides it.
            controls[10].Show(AnimationProperties.TotalAnimationLength);
        }

        private void OnResolved(PeerNameRecordCollectionEventArgs e)
        {
            // On error a warning dialog is shown, but only if this state is current; otherwise the
            // error is dropped. In both cases Hosts and the paging are left unchanged.
            if (e.errorMessage != string.Empty)
            {
                if (gameManager.State == Value)
                {
                    ourGame.DialogMenuState.SetValues(new Vector2(0.25f, 0.25f),
                        e.errorMessage, "Warning!", DialogMenuTypes.OK);
                    latestDialogType = LatestDialogType.Warning;

                    gameManager.PushState(ourGame.DialogMenuState.Value);
                }
            }
            else
            {
                // Filters still at "Any" are skipped, so the array can be empty. Arena and game
                // type filters go together in one array.
                List<string> filtering = new List<string>();

                if (((TextButton)controls[4]).text != "Any")
                    filtering.Add(((TextButton)controls[4]).text);

                if (((TextButton)controls[6]).text != "Any")
                    filtering.Add(((TextButton)controls[6]).text);

                Hosts = Host.GetFromPeerNameRecordCollection(e.Records, filtering.ToArray());

                // The sort button's text always comes from sortMode, so one of these three cases
                // matches.
                switch (((TextButton)controls[8]).text)
                {
                    case ("Game Type"):
                        Hosts = Host.SortAccordingToGameType(Hosts);
                        break;
                    case ("Host Username"):
                        Hosts = Host.SortAccordingToHostUsername(Hosts);
                        break;
                    case ("Arena Name"):
                        Hosts = Host.SortAccordingToArenaName(Hosts);
                        break;
                }

                // The paging math gives 9 hosts 3 pages with 1 cell on the last page: (8 % 4) + 1
                // = 1 and 8 / 4 + 1 = 3. With 0 hosts, C# gives -1 % 4 = -1 and -1 / 4 = 0, so
                // that is 1 page with 0 cells and the label reads "Pages 1/1".
                currentPage = 1;
                lastPageCells = ((Hosts.Length - 1) % 4) + 1;
                totalPages = ((Hosts.Length - 1) / 4) + 1;

                ((Label)controls[35]).Text = "Pages " + currentPage + "/" + totalPages;

                PopulateCells();
            }

            // Runs on both the error path and the success path.
            controls[10].Hide(AnimationProperties.TotalAnimationLength);
        }

        /// <summary>
        /// Moves forward and wraps from the last page to page 1. It does nothing with one page or
        /// before any resolve.
        /// </summary>
        private void OnRightClicked(object sender, EventArgs e)
        {
            if (totalPages > 1)
            {
                ClearCells();
                currentPage = (currentPage == totalPages ? 1 : currentPage + 1);
                ((Label)controls[35]).Text = "Pages " + currentPage + "/" + totalPages;
                PopulateCells();
            }
        }

        /// <summary>
        /// Moves back and wraps from page 1 to the last page.
        /// </summary>
        private void OnLeftClicked(object sender, EventArgs e)
        {
            if (totalPages > 1)
            {
                ClearCells();
                currentPage = (currentPage == 1 ? totalPages : currentPage - 1);
                ((Label)controls[35]).Text = "Pages " + currentPage + "/" + totalPages;
                PopulateCells();
            }
        }

        private void OnFirstClicked(object sender, EventArgs e)
        {
            JoinCell(0);
        }

        private void JoinCell(int cell)
        {
            // Cell n on the current page maps to hosts[n + (currentPage - 1) * 4]. Every cell's
            // handler comes here, so each sends the join request before closing.
            ChosenHost = hosts[cell + ((currentPage - 1) * 4)];
            // The client's address is built from this machine's peer host name and
            // ConnectionManager.MyFreePort.
            Client clientData = Client.CreateNew(ourGame.ConnectMenuState.GetUser(),
                string.Format("net.p2p://{0}:{1}/ProjectSandSevice", ourGame.ConnectionManager.MyPeerName.PeerHostName,
                ConnectionManager.MyFreePort));
            ourGame.ConnectionManager.HelloCanIJoin(ChosenHost,clientData);

            // Nothing in this class sets IsJoining back to false after the state closes.
            isJoining = true;
            CloseState();
        }

        private void OnSecondClicked(object sender, EventArgs e)
        {
            JoinCell(1);
        }

        private void OnThirdClicked(object sender, EventArgs e)
        {
            JoinCell(2);
        }

        private void OnFourthClicked(object sender, EventArgs e)
        {
            JoinCell(3);
        }

        private void PopulateCells()
        {
            // Only the last page uses lastPageCells: with 9 hosts, page 3 shows 1 cell and pages 1
            // and 2 show 4. Cells beyond that count keep the hidden state ClearCells gave them.
            int cells = (currentPage == totalPages ? lastPageCells : 4);

            for (int i = 0; i < cells; i++)
            {
                ((PictureBox)controls[12 + i * 6]).Colormap = ourGame.arenaPosters[hosts[i + (currentPage - 1) * 4].ArenaName];
                controls[12 + i * 6].Show(AnimationProperties.TotalAnimationLength);
                ((Label)controls[13 + i * 6]).Text ="Host Username: " + hosts[i + (currentPage - 1) * 4].HostUsername;
                controls[13 + i * 6].Show(AnimationProperties.TotalAnimationLength);
                ((Label)controls[14 + i * 6]).Text ="Arena Name: " + hosts[i + (currentPage - 1) * 4].ArenaName;
                controls[14 + i * 6].Show(AnimationProperties.TotalAnimationLength);
                ((Label)controls[15 + i * 6]).Text ="Game Type: " + hosts[i + (currentPage - 1) * 4].GameType;
                controls[15 + i * 6].Show(AnimationProperties.TotalAnimationLength);
                controls[16 + i * 6].Show(AnimationProperties.TotalAnimationLength);
            }
        }

        /// <summary>
        /// Hides the poster, labels and Join button of all four cells, but not the background panel
        /// at 11+6i.
        /// </summary>
        private void ClearCells()
        {
            for (int i = 0; i < 4; i++)
            {
                controls[12 + i * 6].Hide(AnimationProperties.TotalAnimationLength);
                controls[13 + i * 6].Hide(AnimationProperties.TotalAnimationLength);
                controls[14 + i * 6].Hide(AnimationProperties.TotalAnimationLength);
                controls[15 + i * 6].Hide(AnimationProperties.TotalAnimationLength);
                controls[16 + i * 6].Hide(AnimationProperties.TotalAnimationLength);
            }
        }
    }
}
