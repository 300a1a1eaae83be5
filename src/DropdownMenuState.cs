/*
 * Popup list run as a game state and published as the IDropdownMenuState service. SetValues swaps
 * in a ListBox with the given items and selection. Choosing an item by click or Enter sets
 * HasClicked and pops the state at once, while clicking outside the list starts the closing fade
 * instead. LastSelectedIndex then gives the caller the picked item, or -1 when the list was
 * dismissed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;
using ProjectSandGame.Controls;

namespace ProjectSandGame
{
    public sealed class DropdownMenuState : BaseGameState, IDropdownMenuState
    {
        private bool HasClicked;

        /// <summary>
        /// Returns -1 unless an item was chosen since the last SetValues, so closing the list by
        /// clicking away reads as no choice. The setter writes straight to the ListBox and does not
        /// set HasClicked.
        /// </summary>
        public int LastSelectedIndex
        {
            get
            {
                if (HasClicked)
                    return (controls[0] as ListBox).SelectedIndex;
                else
                    return -1;
            }
            set
            {
                (controls[0] as ListBox).SelectedIndex = value;
            }
        }

        public DropdownMenuState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IDropdownMenuState), this);
            HasClicked = false; 

            controls = new Control[1];
            controls[0] = new ListBox(game, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new string[] { "NOT IMPLEMENTED", "CALL SETVALUES" }, 1, 1f);
            controls[0].clickedEvents += new EventHandler(OnClicked);

            base.AddAllControls();
            base.DisableAllControls();
        }

        public void SetValues(Vector2 position, Vector2 size, string[] values, float textSize, int selectedIndex)
        {
            HasClicked = false;
            base.RemoveAllControls();
            controls[0] = new ListBox(ourGame, position, size, values, selectedIndex, textSize);
            controls[0].clickedEvents += new EventHandler(OnClicked);
            base.AddAllControls();
        }

        public override void Update(GameTime gameTime)
        {
            // The isClosing check stops a click-away during the fade from restarting it. Enter
            // skips the fade and pops right away.
            if (controls[0].ClickedAway && !isClosing)
                CloseState();
            if (input.WasPressed(Keys.Enter))
                OnClicked(null, null);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < controls.Length; i++)
                controls[i].Draw(ourGame.SpriteBatch);

            base.Draw(gameTime);
        }

        protected override void StateChanged(ProjectSandLibrary.TransitionType type)
        {
            base.StateChanged(type);

            if (gameManager.State != Value)
            {
                Visible = true;
                DisableAllControls();
            }
            if (gameManager.State == Value)
            {
                Visible = true;
                EnableAllControls();
            }
        }

        #region Event Listners

        private void OnClicked(object sender, EventArgs e)
        {
            HasClicked = true;
            gameManager.PopState();
        }

        #endregion
    }
}
