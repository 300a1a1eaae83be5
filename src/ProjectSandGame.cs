/*
 * Runs the game root. The constructor applies Settings to the graphics device, allows window
 * resizing and adds the InputHandler component. Initialize adds the GameStateManager, creates the
 * ConnectionManager, loads every GUI texture and arena poster into dictionaries that controls read
 * by name, then builds all game states. It makes the renderer the base state with the main menu
 * pushed on top. Window resizes keep the saved aspect ratio, reset the device, save the new size
 * and rebuild the SpriteBatch.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectSandGame.Connections;
using ProjectSandLibrary;
using ProjectSandLibrary.Essentials;
using ProjectSandGame.Arenas;

namespace ProjectSandGame
{
    public class ProjectSandGame : Microsoft.Xna.Framework.Game
    {
        #region fields
        /// <summary>
        /// GameName and GameVersion are joined into the window title in Initialize.
        /// </summary>
        public static string GameName = "ProjectSandGame";
        public static string GameVersion = "v0.0.0";
 
        private InputHandler input;
        private GameStateManager gameManager;
        public IDropdownMenuState DropdownMenuState;
        public IMainMenuState MainMenuState;
        public IHostGameMenuState HostGameMenuState;
        public IJoinGameMenuState JoinGameMenuState;
        public IRendererState RendererState;
        public IDialogMenuState DialogMenuState;
        public IConnectMenuState ConnectMenuState;
        public ILeaderboardMenuState LeaderboardMenuState;

        #region properties

        private GraphicsDeviceManager graphicsDeviceManager;
        public GraphicsDeviceManager GraphicsDeviceManager { get { return this.graphicsDeviceManager; } private set { this.graphicsDeviceManager = value; } }         //Used to set up resolution and full-screen mode

        private SpriteBatch spriteBatch;
        public SpriteBatch SpriteBatch { get { return this.spriteBatch; } private set { this.spriteBatch = value; } }                                                   //Used for 2D work

        public ConnectionManager ConnectionManager { get; private set; }

        #endregion

        #region collections for loaded content

        /// <summary>
        /// Keys are GUI file names without directory or extension. PictureButton reads name, name +
        /// "_H" and name + "_C" from here.
        /// </summary>
        public Dictionary<string, Texture2D> guiTextures = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Keyed by each entry of BaseArena.ArenaNames.
        /// </summary>
        public Dictionary<string, Texture2D> arenaPosters = new Dictionary<string, Texture2D>();

        #endregion

        #endregion

        #region constructor
        public ProjectSandGame()
        {
            //Set up the screen
            Settings.Initialize();
            GraphicsDeviceManager = new GraphicsDeviceManager(this);
            GraphicsDeviceManager.GraphicsProfile = Settings.GraphicsProfile;
            GraphicsDeviceManager.PreferredBackBufferWidth = Settings.WindowWidth;
            GraphicsDeviceManager.PreferredBackBufferHeight = Settings.WindowHeight;
            GraphicsDeviceManager.IsFullScreen = Settings.fullScreen;
            // Allowing resizing is what makes Window_ClientSizeChanged fire; it restores the
            // aspect ratio after the user drags the window.
            Window.AllowUserResizing = true;
            Window.ClientSizeChanged += new System.EventHandler<System.EventArgs>(Window_ClientSizeChanged);

            Content.RootDirectory = "Content";  //taka folder, w którym będziemy przechowywać wszystkie modele/tekstury (całą zawartość)

            //input Initialize
            input = new InputHandler(this);
            // As a game component, the input handler is updated by base.Update each frame.
            Components.Add(input);
        }
        #endregion

        #region window resize method

        /// <summary>
        /// Picks a new back-buffer size. The size is clamped to at least 100×100. When the width
        /// equals the primary screen's working-area width and the game is windowed, the size is
        /// kept as is. Otherwise one side is derived from the other through Settings.AspectRatio.
        /// </summary>
        void Window_ClientSizeChanged(object sender, System.EventArgs e)
        {
            int width = Window.ClientBounds.Width;
            int height = Window.ClientBounds.Height;
            width = width >= 100 ? width : 100;
            height = height >= 100 ? height : 100;
            if (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Size.Width == width && !Settings.fullScreen)
            {
                GraphicsDevice.PresentationParameters.BackBufferWidth = GraphicsDeviceManager.PreferredBackBufferWidth = Settings.WindowWidth = width;
                GraphicsDevice.PresentationParameters.BackBufferHeight = GraphicsDeviceManager.PreferredBackBufferHeight = Settings.WindowHeight = height;
            }
            else if (Window.ClientBounds.Width == Settings.WindowWidth)
            {
                // The width did not change, so the user changed the height and the width follows
                // it. Height 600 with AspectRatio 16/9 gives (int)1066.67 = 1066.
                GraphicsDevice.PresentationParameters.BackBufferWidth = GraphicsDeviceManager.PreferredBackBufferWidth = Settings.WindowWidth = (int)(height * Settings.AspectRatio);
                GraphicsDevice.PresentationParameters.BackBufferHeight = GraphicsDeviceManager.PreferredBackBufferHeight = Settings.WindowHeight = height;
            }
            else if (Window.ClientBounds.Height == Settings.WindowHeight)
            {
                GraphicsDevice.PresentationParameters.BackBufferWidth = GraphicsDeviceManager.PreferredBackBufferWidth = Settings.WindowWidth = width;
                // The height did not change, so the height follows the width. Width 1280 with 16/9
                // gives 720.
                GraphicsDevice.PresentationParameters.BackBufferHeight = GraphicsDeviceManager.PreferredBackBufferHeight = Settings.WindowHeight = (int)(width / Settings.AspectRatio);
            }
            else
            {
                // Both sides changed, so the width wins and the height is derived, as in the
                // branch above.
                GraphicsDevice.PresentationParameters.BackBufferWidth = GraphicsDeviceManager.PreferredBackBufferWidth = Settings.WindowWidth = width;
                GraphicsDevice.PresentationParameters.BackBufferHeight = GraphicsDeviceManager.PreferredBackBufferHeight = Settings.WindowHeight = (int)(width / Settings.AspectRatio);
            }
            try
            {
                GraphicsDevice.Reset();
            }
            catch (System.InvalidOperationException exc)
            {
                // A failed reset only shows a message. ApplyChanges, saving and the SpriteBatch
                // rebuild below still run.
                System.Windows.Forms.MessageBox.Show(exc.Message, exc.Source);
            }
            GraphicsDeviceManager.ApplyChanges();
            // The size now stored in Settings is passed on to be saved.
            Settings.SaveSettings();
            // A new SpriteBatch is bound to the reset device; the old one is released.
            SpriteBatch.Dispose();
            SpriteBatch = new SpriteBatch(GraphicsDevice);
        }

        #endregion

        #region game methods

        protected override void Initialize()
        {
            // The XNA base Initialize calls LoadContent, so the SpriteBatch exists before the
            // states below, which draw with it, are created.
            base.Initialize();

            #region everything else

            Window.Title = GameName + " " + GameVersion;                                 //changes the window title

            gameManager = new GameStateManager(this);
            Components.Add(gameManager);

            ConnectionManager = new ConnectionManager(this);

            #endregion

            #region loading all stuff

            //gui textures
            string[] guiTextureFileNames = System.IO.Directory.GetFiles(System.IO.Path.Combine(Content.RootDirectory, "Textures", "GUI"));
            for (int i = 0; i < guiTextureFileNames.Length; i++)
            {
                string newFileName = guiTextureFileNames[i];
                // Strips ".xnb" and the directory, so "Content/Textures/GUI/BigPanel.xnb" becomes
                // key "BigPanel", the name the controls use; a file without ".xnb" makes IndexOf
                // return -1 and Remove throws.
                newFileName = newFileName.Remove(guiTextureFileNames[i].IndexOf(".xnb"));
                // Both indices come from the original path. This works because the separator lies
                // before the removed ".xnb" suffix. For "Content/Textures/GUI/BigPanel.xnb",
                // removing everything up to the last separator leaves "BigPanel".
                newFileName = newFileName.Remove(0, guiTextureFileNames[i].LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
                // Dictionary.Add throws ArgumentException if two files reduce to the same key.
                guiTextures.Add(newFileName, Content.Load<Texture2D>("Textures\\GUI\\" + newFileName));
            }

            string[] arenaNames = Arenas.BaseArena.ArenaNames;
            for (int i = 0; i < arenaNames.Length; i++)
            {
                string arenaName = arenaNames[i];
                // A poster for arena "X" is loaded from Models\StaticModels\X\XPoster.
                this.arenaPosters.Add(arenaName, Content.Load<Texture2D>("Models\\StaticModels\\" + arenaName + "\\" + arenaName + "Poster"));
            }

            #endregion

            #region creates game states

            // Each state is kept in a field so other states can reach it through the game.
            // RendererState pushes MainMenuState.Value and LeaderboardMenuState.Value this way.
            this.DropdownMenuState = new DropdownMenuState(this);
            this.DialogMenuState = new DialogMenuState(this);
            this.ConnectMenuState = new ConnectMenuState(this);
            this.HostGameMenuState = new HostGameMenuState(this);
            this.JoinGameMenuState = new JoinGameMenuState(this);
            this.LeaderboardMenuState = new LeaderboardMenuState(this);
            this.MainMenuState = new MainMenuState(this);
            this.RendererState = new RendererState(this);

            IsMouseVisible = true;
            // The renderer is the bottom state and the main menu sits on top of it, so the game
            // opens at the menu. Escape in the renderer pushes the menu again.
            gameManager.ChangeState(this.RendererState.Value);
            gameManager.PushState(this.MainMenuState.Value);

            #endregion
        }

        protected override void LoadContent()
        {
            //Create a new SpriteBatch to which we can render 2D images
            SpriteBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void UnloadContent()
        {
            //Unloaders
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clears the screen each frame before the components draw over it.
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
        #endregion
    }
}
