/*
 * Shows the leaderboard overlay: a panel, a checkbox for letting new players join, a start button
 * and three column headers. The constructor registers the state as the ILeaderboardMenuState
 * service. Clicking the start button, or clicking away from the panel, closes the state. Draw
 * renders 20 rows of rank numbers and the fixed texts "Name" and "Points", placed as fractions of
 * the back buffer.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectSandGame.Controls;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectSandGame
{
    public sealed class LeaderboardMenuState : BaseGameState, ILeaderboardMenuState
    {
        public LeaderboardMenuState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(ILeaderboardMenuState), this);
            this.controls = new Control[]
            {
                new PictureBox(Game, new Vector2(.2f,.1f), new Vector2(.6f,.8f), "BigPanel"),
                new CheckBox(Game, new Vector2(.23f, .835f), .035f, true, "Allow new players to join",.5f),
                new TextButton(Game, new Vector2(.645f, .835f), new Vector2(.12f, .04f), "Start the Game", .6f),
                new Label(Game, new Vector2(.23f, .13f), "#", .6f),
                new Label(Game, new Vector2(.33f, .13f), "Name", .6f),
                new Label(Game, new Vector2(.53f, .13f), "Points", .6f)
            };
            // Index 2 is the "Start the Game" TextButton, so this wiring depends on the order of
            // the array above.
            controls[2].clickedEvents += OnStartTheGameClicked;
            AddAllControls();
            DisableAllControls();
        }

        public override void Update(GameTime gameTime)
        {
            // isClosing keeps CloseState from being called again on each frame while the close is
            // in progress.
            if (controls[0].ClickedAway && !isClosing)
                CloseState();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < controls.Length; i++)
                controls[i].Draw(ourGame.SpriteBatch);

            ourGame.SpriteBatch.Begin();
            {
                // Row i is drawn at (.19 + i*.03) of the back-buffer height. i=3 gives .28, and
                // the last row (i=19) lands at .76, above the checkbox and button at .835.
                for (int i = 0; i < 20; i++)
                    ourGame.SpriteBatch.DrawString(Control.Font, (i + 1).ToString(), new Vector2(.23f * Game.GraphicsDevice.PresentationParameters.BackBufferWidth, (.19f + i * .03f) * Game.GraphicsDevice.PresentationParameters.BackBufferHeight), Color.White,0, Vector2.Zero, .5f * Control.FontSize, SpriteEffects.None, 0);
                for (int i = 0; i < 20; i++)
                    ourGame.SpriteBatch.DrawString(Control.Font, "Name", new Vector2(.33f * Game.GraphicsDevice.PresentationParameters.BackBufferWidth, (.19f + i * .03f) * Game.GraphicsDevice.PresentationParameters.BackBufferHeight), Color.White, 0, Vector2.Zero, .5f * Control.FontSize, SpriteEffects.None, 0);
                for (int i = 0; i < 20; i++)
                    ourGame.SpriteBatch.DrawString(Control.Font, "Points", new Vector2(.53f * Game.GraphicsDevice.PresentationParameters.BackBufferWidth, (.19f + i * .03f) * Game.GraphicsDevice.PresentationParameters.BackBufferHeight), Color.White, 0, Vector2.Zero, .5f * Control.FontSize, SpriteEffects.None, 0);
            }
            ourGame.SpriteBatch.End();
            base.Draw(gameTime);
        }

        protected override void StateChanged(TransitionType type)
        {
            base.StateChanged(type);
            // The mouse is released and shown only when this state is the current one. This undoes
            // the fixed, hidden mouse that RendererState sets during play.
            if (gameManager.State == Value)
            {
                input.FixateMouse = false;
                input.ResetMouse();
                Game.IsMouseVisible = true;
            }
        }

        #region event_methods

        void OnStartTheGameClicked(object sender, EventArgs e)
        {
            CloseState();
        }

        #endregion
    }
}
