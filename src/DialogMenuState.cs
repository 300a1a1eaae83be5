/*
 * Modal message dialog run as a game state and published as the IDialogMenuState service.
 * SetValues wraps the message and rebuilds a panel, a title, the text and either an OK button or
 * Yes and No buttons. A button handler stores the choice in LastSelectedOption and starts the
 * closing fade, after which BaseGameState pops the state. While the dialog is open, Update lets
 * the left mouse button drag the panel and pushes it back inside the window. The three controls
 * built in the constructor are placeholders until SetValues runs.
 */
using ProjectSandGame.Controls;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace ProjectSandGame
{
    public sealed class DialogMenuState : BaseGameState, IDialogMenuState
    {
        private DialogOptions dialogOption;
        private bool drifting;

        /// <summary>
        /// Reads DialogOptions.none until a button is clicked, and SetValues resets it, so it only
        /// reflects the dialog shown since the last SetValues call.
        /// </summary>
        public DialogOptions LastSelectedOption
        {
            get { return dialogOption; }
            set { this.dialogOption = value; }
        }

        public DialogMenuState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IDialogMenuState), this);
            dialogOption = DialogOptions.none;
            drifting = false;

            controls = new Control[3];
            controls[0] = new PictureBox(game, new Vector2(-0.25f + 0.5f, -0.25f + 0.5f), new Vector2(0.5f, 0.5f), "MessageBox");
            controls[1] = new Label(game, new Vector2(0.5f, 0.5f), "NOT SET, CALL SETVALUES", 1);
            controls[2] = new Label(game, new Vector2(0.5f, 0.7f), "NOT SET, CALL SETVALUES", 1);
            
            base.AddAllControls();
            base.DisableAllControls();
        }

        /// <summary>
        /// Sets the values of the dialog, if the text is too long, automatically wraps the text to the next line
        /// </summary>
        /// <param name="position">The Vector2 of where you want the dialog menu</param>
        /// <param name="text">The message of the text</param>
        /// <param name="title">The title of the dialog</param>
        /// <param name="type">The type of dialog you want</param>
        public void SetValues(Vector2 position, string text, string title, DialogMenuTypes type)
        {
            dialogOption = DialogOptions.none;
            drifting = false;
            base.RemoveAllControls();
            float textSize = 0.5f;

            // Lines are capped at 26% of the window width in pixels. In a 1000-pixel window that
            // is 260, and since widths are scaled by textSize 0.5, a line may measure up to 520
            // unscaled pixels.
            float maxLength = 0.26f * Settings.WindowWidth;

            int temp = 0;
            string tempString = "";

            // Breaks after the line's last space once the measured width, scaled by textSize,
            // passes maxLength; a line with no space breaks before the character that overflowed.
            // A newline in the message starts a new line too. The characters moved to the new line
            // start its measure, and the loop index steps over the inserted newline.
            for (int i = 0; i < text.Length; i++)
            {
                tempString += text[i];
                if (text[i] == ' ')
                    temp = i+1;
                if (text[i] == '\n')
                    tempString = "";

                if (Control.Font.MeasureString(tempString).X * textSize> maxLength)
                {
                    // temp points past the last space anywhere in the text. It only counts when it
                    // lies after the first character of the current line, which is at i + 1 -
                    // tempString.Length.
                    if (temp <= i + 1 - tempString.Length)
                        temp = i;
                    // For "ab cd" overflowing at i = 4 ('d'), temp is 3 and the text becomes "ab
                    // \ncd". tempString becomes "cd", and i moves to 5 so the loop resumes after
                    // the shifted 'd'. The space stays at the end of the first line.
                    text = text.Insert(temp, "\n");
                    tempString = text.Substring(temp + 1, i + 1 - temp);
                    i++;
                }
            }

            // Any other type leaves the previous controls array in place, so the controls just
            // removed are added back unchanged.
            switch (type)
            {
                case DialogMenuTypes.OK:
                    controls = new Control[4];
                    controls[0] = new PictureBox(base.Game, position, new Vector2(0.4f, 0.35f), "MessageBox");
                    controls[1] = new Label(base.Game, position + new Vector2(0.04f, 0.017f), title, textSize * 2f);
                    controls[2] = new Label(base.Game, position + new Vector2(0.04f, 0.09f), text, textSize);
                    // Offsets are relative to position in the same units as the panel size. The OK
                    // button starts 0.34 across a 0.4-wide panel and is one eighth of the panel's
                    // width.
                    controls[3] = new TextButton(base.Game, position + new Vector2(0.34f, 0.015f),
                        new Vector2(controls[0].Size.X / 8f, 0.038f), "OK", textSize);
                    controls[3].clickedEvents += new EventHandler(OnOKClicked);
                    break;
                case DialogMenuTypes.YesNo:
                    controls = new Control[5];
                    controls[0] = new PictureBox(base.Game, position, new Vector2(0.4f, 0.35f), "MessageBox");
                    controls[1] = new Label(base.Game, position + new Vector2(0.04f, 0.017f), title, textSize * 2f);
                    controls[2] = new Label(base.Game, position + new Vector2(0.04f, 0.09f), text, textSize);
                    controls[3] = new TextButton(base.Game, position + new Vector2(0.29f, 0.015f),
                        new Vector2(controls[0].Size.X / 8f, 0.038f), "Yes", textSize);
                    controls[3].clickedEvents += new EventHandler(OnYesClicked);
                    // No takes the spot OK uses, and Yes sits 0.05 to its left.
                    controls[4] = new TextButton(base.Game, position + new Vector2(0.34f, 0.015f),
                        new Vector2(controls[0].Size.X / 8f, 0.038f), "No", textSize);
                    controls[4].clickedEvents += new EventHandler(OnNoClicked);
                    break;
            }
            base.AddAllControls();
        }

        public override void Update(GameTime gameTime)
        {
            MouseState mouseState = base.input.MouseState;
            // Dragging starts only when the press lands on the panel and stays on while the button
            // is held, even if the cursor leaves the panel. It is cancelled while any TextButton
            // is held, so clicking a button does not move the dialog.
            if (mouseState.LeftButton == ButtonState.Pressed)
            {
                if (controls[0].IsHovering)
                    drifting = true;
                for (int i = 0; i < base.controls.Length; i++)
                {
                    if (base.controls[i].GetType() == typeof(TextButton) && base.controls[i].IsMouseDown)
                        drifting = false;
                }
            }
            else
                drifting = false;

            MouseState previousMouseState = base.input.PreviousMouseState;
            // Mouse positions become fractions of the window, the same units as the correction
            // below. Moving 100 pixels in a 1000-pixel-wide window gives 0.1.
            Vector2 mousePosition = new Vector2((float)mouseState.X / Settings.WindowWidth, (float)mouseState.Y / Settings.WindowHeight);
            Vector2 previousMousePosition = new Vector2((float)previousMouseState.X / Settings.WindowWidth, (float)previousMouseState.Y / Settings.WindowHeight);
            Vector2 mouseDelta = mousePosition - previousMousePosition;

            if (drifting)
                base.DriftAllControls(mouseDelta);

            // Only the panel, controls[0], bounds the clamp. Its TempSpace is compared with the
            // window size in pixels, and each overflow is turned back into a fraction. A panel at
            // X = -50 in a 1000-wide window gets +0.05, moving all controls back together.
            Vector2 correction = Vector2.Zero;

            if (controls[0].TempSpace.X < 0)
                correction += new Vector2((float)(-controls[0].TempSpace.X) / Settings.WindowWidth, 0);
            if (controls[0].TempSpace.Y < 0)
                correction += new Vector2(0, (float)(-controls[0].TempSpace.Y) / Settings.WindowHeight);
            if (controls[0].TempSpace.X + controls[0].TempSpace.Width > Settings.WindowWidth)
                correction += new Vector2((float)(Settings.WindowWidth - (controls[0].TempSpace.X + controls[0].TempSpace.Width)) / Settings.WindowWidth, 0);
            if (controls[0].TempSpace.Y + controls[0].TempSpace.Height > Settings.WindowHeight)
                correction += new Vector2(0, (float)(Settings.WindowHeight - (controls[0].TempSpace.Y + controls[0].TempSpace.Height)) / Settings.WindowHeight);

            // This runs every frame even without a drag, so a panel that SetValues placed partly
            // off-screen is pulled inside on the next update.
            base.DriftAllControls(correction);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Controls are drawn in array order with the game's shared SpriteBatch, panel first.
            for (int i = 0; i < controls.Length; i++)
            {
                controls[i].Draw(ourGame.SpriteBatch);
            }

            base.Draw(gameTime);
        }

        protected override void StateChanged(ProjectSandLibrary.TransitionType type)
        {
            base.StateChanged(type);
        }

        #region Event Listners

        private void OnOKClicked(object sender, EventArgs e)
        {
            // Disabling the controls before the fade keeps further clicks from changing the stored
            // choice while the dialog closes.
            dialogOption = DialogOptions.OK;
            base.DisableAllControls();
            CloseState();
        }

        private void OnYesClicked(object sender, EventArgs e)
        {
            dialogOption = DialogOptions.Yes;
            base.DisableAllControls();
            CloseState();
        }

        private void OnNoClicked(object sender, EventArgs e)
        {
            dialogOption = DialogOptions.No;
            base.DisableAllControls();
            CloseState();
        }
        #endregion
    }
}
