/*
 * Runs the in-game state. It holds three controls: the 3D render control, a full-screen picture
 * shown while nothing is loaded, and a loading animation. SetValues marks the world unloaded,
 * lists the arena and player models, and starts SetUpGame on a background thread. That thread adds
 * the world, the local player unit and the arena, then fades the 3D view in and the picture and
 * animation out. Update and Draw touch the world and Units only once the world reports loaded and
 * the loader thread has ended. While this state is on top, the mouse is fixed and hidden.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;
using ProjectSandLibrary.Controls.RenderControl;
using ProjectSandLibrary.Essentials;
using ProjectSandGame.Units;
using ProjectSandGame.Controls;
using ProjectSandGame.Arenas;
using System.Threading;

namespace ProjectSandGame
{
    public sealed class RendererState : BaseGameState, IRendererState
    {
        #region fields
        ICamera camera;
        private BaseArena arena;
        private Thread loader;
        #endregion

        #region properties

        /// <summary>
        /// Units[0] is the local ThisMachinePlayerUnit added by SetUpGame; Update relies on that
        /// position.
        /// </summary>
        public bool GameHasStarted { get; private set; }
        public List<PlayerUnit> Units { get; private set; } 
        #endregion

        public RendererState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IRendererState), this);
            GameHasStarted = false;
            Units = new List<PlayerUnit>();
            //controls
            controls = new Control[3];
            // If the 3D render control throws ArgumentException, the exception text is shown in a
            // message box and construction goes on.
            try { controls[0] = new _3DRender(game, 960, 540) { UseFullDeferredShading = Settings.UseFullDeferredShading }; controls[0].Hide(0); }
            catch(ArgumentException e) { System.Windows.Forms.MessageBox.Show(e.ToString()); }
            float loadingWidth = .1f;
            // With loadingWidth .1 and AspectRatio 16/9, the height is about .178. On 1280×720
            // that is 128 by 128 pixels, and a y of .88 − .178 puts its bottom edge at .88 of the
            // screen.
            float loadingHeight = loadingWidth * Settings.AspectRatio;
            controls[1] = new PictureBox(Game, new Vector2(0), new Vector2(1), "MainMenuPicture-768x1280"); controls[1].Hide(0);
            // The animation box's height is its width times the aspect ratio, so it stays square
            // in pixels under the window's aspect ratio.
            controls[2] = new AnimationBox(Game, new Vector2(0.8f,0.88f - loadingHeight), new Vector2(loadingWidth,loadingHeight),8,1,20,"LoadingCircle", BlendState.Additive); controls[2].Hide(0);

            camera = (ICamera)game.Services.GetService(typeof(ICamera));

            // The splash picture fades in over four animation lengths when the state is built.
            controls[1].Show(AnimationProperties.TotalAnimationLength * 4);

            AddAllControls();
            DisableAllControls();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Units keep updating even when a menu is pushed on top, so play goes on behind menus.
            if(((_3DRender)controls[0]).WorldSettings.IsLoaded && !loader.IsAlive)
                foreach (PlayerUnit pl in Units)
                    pl.Update(gameTime);
            if (gameManager.State == Value)
            {
                // Only the current state reads the local player's input and the Escape and Tab
                // keys.
                if (((_3DRender)controls[0]).WorldSettings.IsLoaded && !loader.IsAlive)
                    ((ThisMachinePlayerUnit)Units[0]).InputUpdate(gameTime);
                if (input.WasPressed(Keys.Escape))
                    gameManager.PushState(ourGame.MainMenuState.Value);
                if (input.WasPressed(Keys.Tab))
                    gameManager.PushState(ourGame.LeaderboardMenuState.Value);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (((_3DRender)controls[0]).WorldSettings.IsLoaded && !loader.IsAlive)
            {
                controls[0].Draw(ourGame.SpriteBatch);
                // Unit GUIs are drawn only after the 3D view has fully faded in.
                if (controls[0].Opacity == 1)
                    foreach (PlayerUnit pl in Units)
                        pl.DrawGUI(gameTime, ourGame.SpriteBatch, Game.GraphicsDevice.PresentationParameters);
            }
            // The picture and the loading animation are drawn every frame; their Show and Hide
            // calls decide whether they appear.
            controls[1].Draw(ourGame.SpriteBatch);
            controls[2].Draw(ourGame.SpriteBatch);

            base.Draw(gameTime);
        }

        public void SetValues(string arenaName, bool isHost)
        {
            ((_3DRender)controls[0]).WorldSettings.IsLoaded = false;
            ((_3DRender)controls[0]).WorldSettings.ModelSettings.loadedModels = new string[] { arenaName, "PlayerUnit" };
            // IsBackground lets the process exit without waiting for this thread to finish.
            loader = new Thread(SetUpGame);
            loader.IsBackground = true;
            loader.Start();
        }

        protected override void StateChanged(TransitionType type)
        {
            base.StateChanged(type);
            // Entering play fixes and hides the mouse. Any other current state releases it and
            // shows the cursor.
            if (gameManager.State == Value)
            {
                input.FixateMouse = true;
                input.ResetMouse();
                Game.IsMouseVisible = false;
            }
            if (gameManager.State != Value)
            {
                input.FixateMouse = false;
                Game.IsMouseVisible = true;
            }
        }

        /// <summary>
        /// Runs on the loader thread, so Update and Draw wait until loader.IsAlive is false before
        /// using Units or the world.
        /// </summary>
        private void SetUpGame()
        {
            controls[2].Show(AnimationProperties.TotalAnimationLength * 2);
            ((_3DRender)controls[0]).AddWorld();
            Units.Add(new ThisMachinePlayerUnit(Game));
            // The arena is always constructed as Reactor here.
            arena = new Reactor(Game);
            controls[0].Show(AnimationProperties.TotalAnimationLength * 2);
            controls[1].Hide(AnimationProperties.TotalAnimationLength * 2);
            controls[2].Hide(AnimationProperties.TotalAnimationLength * 2);
        }
    }
}
