/*
 * A single-line text field control that turns mouse clicks and drags into a cursor or a
 * highlighted range, and turns keyboard state into edits of the stored text. Update runs the mouse
 * state machine, then KeyboardUpdate, then re-measures the text to place it. Draw renders the
 * background, the highlight, the blinking cursor and the text, in that order. Every caret is a gap
 * index between characters plus its screen x, found by GetClosestMiddlespace and set through
 * OnClicked, the only code that enters the Cursor state. Typed input is limited by maxCharacters
 * and by the box width.
 */
namespace ProjectSandGame.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using ProjectSandLibrary;
    using ProjectSandLibrary.Controls;
    using ProjectSandLibrary.Helpers.TextureOperations;

    /// <summary>
    /// <para>Summary description for TextBox.</para>
    /// </summary>
    public class TextBox : Control
    {
        /// <summary>
        /// Text of the textbox, or its hidden version (for fields which must be secret, i.e. password, secret key) when ShowHidden is set
        /// </summary>
        public string Text
        {
            get
            {
                // Callers that index into the text get the same length either way, since the
                // masked copy has one asterisk per character.
                return this.ShowHidden == true ? this.textHidden : this.text;
            }
            set
            {
                // The masked copy is rebuilt on every assignment so it always matches the raw
                // text's length; the value must not be null.
                this.text = value;
                var buffer = this.text.ToArray();
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = '*';
                }

                textHidden = new string(buffer);
            }
        }

        /// <summary>
        /// Determines whether the hidden version of the text is shown
        /// </summary>
        public bool ShowHidden { get; set; }

        /// <summary>
        /// A 2x2 solid blue texture that Draw stretches over the selected range.
        /// </summary>
        private Texture2D selectionTexture;
        /// <summary>
        /// Screen point of the cursor, or of the selection start; Draw uses only its X.
        /// </summary>
        private Vector2 selectionOrigin;
        /// <summary>
        /// Gap indices from 0 to the text length; once a drag ends they are ordered so the first is
        /// not above the second, and in the Cursor state the first is the cursor index.
        /// </summary>
        private int selectionFirstIndex, selectionSecondIndex;

        /// <summary>
        /// Screen point of the drag's far end; the highlight runs from selectionOrigin.X to its X.
        /// </summary>
        private Vector2 currentSelection;

        /// <summary>
        /// Seconds into the current one-second blink cycle; the cursor shows while this is under
        /// 0.5.
        /// </summary>
        private float cursorTime;

        private SelectionState selectionState;

        private Vector2 offset;
        private Vector2 textDimensions;
        /// <summary>
        /// Checked only when typing; the constructor and the Text setter accept longer text.
        /// </summary>
        private int maxCharacters;
        private Vector2 tempPosition;
        private Vector2 tempOrigin;
        /// <summary>
        /// Font scale seen at the last Update; a change clears the selection because stored
        /// positions were measured at the old scale.
        /// </summary>
        private float previousFontSize;
        private float textSize;
        private string text;
        private string textHidden;

        private enum SelectionState
        {
            None,
            Selecting,
            Selected,
            Cursor
        }

        /// <summary>
        /// Initializes a new instance of the TextBox class.
        /// </summary>
        /// <param name="game">Parent game</param>
        /// <param name="position">Tuple defines position in 0.0 - 1.0 range where (0.0, 0.0) is top-left corner and (1.0, 1.0) is bottom-right corner of screen</param>
        /// <param name="size">Size is a relative value defined with 0.0 - 1.0 range where 0.0 denotes no size and 1.0 is size of screen</param>
        /// <param name="showHidden">Determines whether to reveal true text (i.e. "HELLO NICE TO SEE YOU") or hidden version (i.e. "************* ** *** *** ***")</param>
        /// <param name="text">Text to be display on textbox</param>
        /// <param name="textSize">Factor of size of text</param> 
        /// <param name="maxCharacters">Maximum number of characters</param> 
        public TextBox(Game game, Vector2 position, Vector2 size, bool showHidden, string text, float textSize, int maxCharacters) : base (game, position, size, ControlType.TextBox, ((ProjectSandGame)game).guiTextures["TextBox"], ControlShape.Rectangle)
        {
            this.ShowHidden = showHidden;
            this.textSize = textSize;
            this.maxCharacters = maxCharacters;
            // Goes through the property so textHidden is built alongside text.
            this.Text = text;
            this.selectionState = SelectionState.None;
            this.selectionOrigin = Vector2.Zero;

            this.selectionTexture = Texture2DOperations.CreateTexture(game.GraphicsDevice, 2, 2, Color.Blue);
            this.cursorTime = 0f;
        }

        /// <summary>
        /// Update invoked by 'ScreenManager'
        /// </summary>
        /// <param name="gameTime">Time passed since last call</param>
        public override void Update(GameTime gameTime)
        {
            if(this.ControlEnabled)
            {
                // Converts elapsed ticks to seconds; at 60 frames per second this adds about
                // 0.0167.
                this.cursorTime += gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
                // Wrapping after one second, with the 0.5 test in Draw, shows the cursor for half
                // a second and hides it for half.
                if (this.cursorTime > 1f)
                    this.cursorTime = 0f;

                if (this.IsHovering)
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.IBeam;
                }

                // Determine cursor position.
                if (this.HasBeenClicked && this.selectionFirstIndex == this.selectionSecondIndex)
                {
                    // If mouse just clicked the following method sets led
                    // a cursor (or new selection origin) appear
                    this.OnClicked(this.MousePosition);
                } 
                else
                {
                    // if mouse is clicked for more than one frame,
                    // we could set up a selection on the text
                    if (this.IsMouseDown && this.selectionState != SelectionState.Selecting)
                    {                        
                        // On the first frame of a held press, the selection is anchored at the gap
                        // nearest the pointer.
                        this.selectionState = SelectionState.Selecting;
                        this.GetClosestMiddlespace(this.MousePosition, this.Text, out this.selectionOrigin, out selectionFirstIndex);
                    }

                    // Mouse could be clicked and moved at the same time
                    // which allows user to create a selection over and over again
                    // at different intervals
                    if (this.IsMouseDown && this.selectionState == SelectionState.Selecting)
                    {
                        // Each frame of the drag moves the far end to the gap nearest the pointer,
                        // so the highlight follows the mouse.
                        this.GetClosestMiddlespace(this.MousePosition, this.Text, out this.currentSelection, out selectionSecondIndex);
                    }

                    // After mouse is released if we are in Selecting mode
                    // we should set te selection at last chosen position
                    if (this.selectionState == SelectionState.Selecting && !this.IsMouseDown)
                    {
                        // Releasing the mouse freezes the range; the Selected state is what lets
                        // KeyboardUpdate delete or overwrite it.
                        this.selectionState = SelectionState.Selected;

                        // prevent "backwards" selection, which would result into negative width
                        if(this.selectionFirstIndex > this.selectionSecondIndex)
                        {
                            // Swap values
                            var buffer = this.currentSelection;
                            this.currentSelection = this.selectionOrigin;
                            this.selectionOrigin = buffer;

                            // The indices are swapped along with the points so Remove in
                            // KeyboardUpdate gets the lower index as its start. E.g. a drag from
                            // gap 5 back to gap 2 leaves first 2 and second 5, and three
                            // characters are removed from index 2.
                            int intbuffer = this.selectionFirstIndex;
                            this.selectionFirstIndex = this.selectionSecondIndex;
                            this.selectionSecondIndex = intbuffer;
                        }
                    }
                }

                // If another element is clicked or the font size has changed - clear current selection
                if (this.ClickedAway || this.previousFontSize != Control.FontSize)
                {
                    // Drops the cursor or highlight; previousFontSize is updated here too, so a
                    // font change clears the selection only once.
                    this.selectionState = SelectionState.None;
                    this.previousFontSize = Control.FontSize;
                }

                // Runs before the offset is recomputed below, so this frame's edits are measured
                // against the previous frame's offset and tempPosition.
                this.KeyboardUpdate(gameTime);

                #region Offset Update
                // An empty text still needs a line height for vertical centring, so a single
                // letter is measured instead.
                if (this.text == string.Empty)
                    this.textDimensions = font.MeasureString("O");
                else
                    this.textDimensions = font.MeasureString(this.text);

                // Scaled by the per-box factor and the shared font scale, the same product used
                // when drawing.
                this.textDimensions *= textSize;
                this.textDimensions *= FontSize;

                // Left padding is 0.06 times the width divided by the aspect ratio; the vertical
                // part centres the line, e.g. a 40-pixel box with 20-pixel text gives 10.
                this.offset = new Vector2(0.06f / Settings.AspectRatio * this.tempSpace.Width,
                    (this.tempSpace.Height - this.textDimensions.Y) / 2f);

                // Top-left where the text is drawn and from which every gap x is measured.
                this.tempPosition = new Vector2(this.tempSpace.X, this.tempSpace.Y) + this.offset;
                this.tempOrigin = new Vector2(0, 0);
                #endregion
            }          
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw control
        /// </summary>
        /// <param name="spriteBatch">Used to Draw texture</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // The box background is drawn first, with the shader technique given this control's
            // size, position and opacity.
            this.effect.CurrentTechnique = this.effect.Techniques["ShadedControlsPictureBox"];
            this.effect.Parameters["xScale"].SetValue(this.Size);
            this.effect.Parameters["xPosition"].SetValue(this.Position);
            this.effect.Parameters["xOpacity"].SetValue(this.Opacity);
            this.effect.Parameters["colorMapTexture"].SetValue(this.colormap);
            foreach (var pass in this.effect.CurrentTechnique.Passes)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, effect);
                pass.Apply();
                spriteBatch.Draw(this.colormap, this.tempSpace, Color.White);
                spriteBatch.End();
            }

            // The highlight goes over the background and under the text, as tall as the measured
            // text and starting at tempPosition.Y.
            if (this.selectionState == SelectionState.Selecting || this.selectionState == SelectionState.Selected)
            {
                this.effect.CurrentTechnique = this.effect.Techniques["ShadedControlsPictureBox"];
                this.effect.Parameters["xScale"].SetValue(this.Size);
                this.effect.Parameters["xPosition"].SetValue(this.Position);
                this.effect.Parameters["xOpacity"].SetValue(this.Opacity);
                this.effect.Parameters["colorMapTexture"].SetValue(this.selectionTexture);
                foreach (var pass in this.effect.CurrentTechnique.Passes)
                {
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, effect);
                    pass.Apply();
                    spriteBatch.Draw(this.selectionTexture, new Rectangle((int)this.selectionOrigin.X, (int)this.tempPosition.Y, (int)(this.currentSelection.X - this.selectionOrigin.X), (int)this.textDimensions.Y), Color.White);
                    spriteBatch.End();
                }
            }

            // The cursor shows only in the Cursor state and during the first half of each blink
            // cycle, as a '|' glyph scaled like the text.
            if (this.selectionState == SelectionState.Cursor && this.cursorTime < 0.5f)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                spriteBatch.DrawString(font, "|", new Vector2(this.selectionOrigin.X, this.tempPosition.Y), Color.White * this.Opacity, 0, this.tempOrigin, textSize * FontSize, SpriteEffects.None, 0);
                spriteBatch.End();
            }            

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // Draws Text, so a hidden box shows asterisks, and the caret positions are measured
            // from that same string.
            spriteBatch.DrawString(font, this.Text, tempPosition, Color.White * this.Opacity, 0, this.tempOrigin, textSize * FontSize, SpriteEffects.None, 0);
            spriteBatch.End();

            base.Draw(spriteBatch);
        }
        
        /// <summary>
        /// Applies one frame of keyboard input: deleting or replacing a selected range, Backspace
        /// and Delete at the cursor, arrow movement, then inserting typed characters. The blocks
        /// after the Selected branch are separate ifs. Once OnClicked has switched the state to
        /// Cursor, arrows are still handled in the same call.
        /// </summary>
        private void KeyboardUpdate(GameTime gameTime)
        {
            Keys[] keys;
            Dictionary<Keys, float> keysUsage;
            // keys holds the keys down this frame and keysUsage gives a value per key; throughout
            // this method a key acts only when its value is exactly 0 or above 0.5.
            this.input.KeyboardState.GetKeysAndUsage(out keys, out keysUsage);

            string result;
            // Typed characters are collected once up front, so the Selected and Cursor branches
            // insert the same string.
            bool containsValue = this.GetStringFromKeys(keys, keysUsage, out result);

            string candidateText;

            if (this.selectionState == SelectionState.Selected)
            {
                if (this.input.KeyboardState.WasKeyPressed(Keys.Back) || this.input.KeyboardState.WasKeyPressed(Keys.Delete))
                {
                    // Removes the selected characters from the raw text, then puts the cursor at
                    // the range's start x. E.g. "hello" with gaps 1 to 4 selected becomes "ho".
                    this.Text = this.text.Remove(this.selectionFirstIndex, Math.Abs(this.selectionFirstIndex - this.selectionSecondIndex));
                    this.OnClicked(this.selectionOrigin);
                }
                else if (containsValue)
                {
                    // The range is removed even when the replacement below is rejected for width
                    // or length.
                    this.Text = this.text.Remove(this.selectionFirstIndex, Math.Abs(this.selectionFirstIndex - this.selectionSecondIndex));
                    this.OnClicked(this.selectionOrigin);

                    // Typing over a selection replaces the range, within the width and length limits
                    // checked below.
                    candidateText = this.text.Insert(this.selectionFirstIndex, result);
                    // The width test measures the raw candidate, scaled like the drawn text,
                    // against the box width less the left padding on both sides.
                    if (font.MeasureString(candidateText).X * textSize * FontSize < this.tempSpace.Width - (this.offset.X * 2) && candidateText.Length <= this.maxCharacters)
                    {
                        this.Text = candidateText;

                        // Cursor moves past the inserted characters.
                        this.OnClicked(new Vector2(this.GetXCoordinateFromIndex((this.selectionFirstIndex + result.Length)), this.selectionOrigin.Y));
                    }
                    // Cleared so that the Cursor-state insertion later in this call does not
                    // insert result a second time; that block now runs because OnClicked switched
                    // the state.
                    containsValue = false;
                }
            }
            else if (this.selectionState == SelectionState.Cursor)
            {
                // Backspace
                if (keys.Contains(Keys.Back))
                {
                    // Needs a character before the cursor; besides the press itself, it also acts
                    // while the usage value stays above 0.5.
                    if(this.selectionFirstIndex > 0 && ( (keysUsage[Keys.Back] == 0) || (keysUsage[Keys.Back] > 0.5f) ))
                    {
                        this.Text = this.text.Remove(this.selectionFirstIndex - 1, 1);
                        // Moves the cursor one gap left by its x; OnClicked snaps that x back to
                        // the nearest gap and index.
                        this.OnClicked(new Vector2(this.GetXCoordinateFromIndex((this.selectionFirstIndex - 1)), this.selectionOrigin.Y));
                    }
                }

                // Delete
                if (keys.Contains(Keys.Delete))
                {
                    // Compares with Text's length, which equals the raw length because the masked
                    // copy keeps it.
                    if (this.selectionFirstIndex < this.Text.Length && ( (keysUsage[Keys.Delete] == 0) || (keysUsage[Keys.Delete] > 0.5f) ))
                    {
                        // Deletes the character after the cursor; the prefix is unchanged, so
                        // keeping the cursor x leaves it at the same gap.
                        this.Text = this.text.Remove(this.selectionFirstIndex, 1);      
                        this.OnClicked(this.selectionOrigin);
                    }                    
                }
            }

            if (this.selectionState == SelectionState.Cursor)
            {
                // Left and Right each step one gap, bounded by 0 and the text length; both can act
                // in one call, each re-snapping through OnClicked.
                if (keys.Contains(Keys.Left) && this.selectionFirstIndex > 0 && ((keysUsage[Keys.Left] == 0) || (keysUsage[Keys.Left] > 0.5f)))
                    this.OnClicked(new Vector2(this.GetXCoordinateFromIndex((this.selectionFirstIndex - 1)), this.selectionOrigin.Y));

                if (keys.Contains(Keys.Right) && this.selectionFirstIndex < this.Text.Length && ((keysUsage[Keys.Right] == 0) || (keysUsage[Keys.Right] > 0.5f)))
                    this.OnClicked(new Vector2(this.GetXCoordinateFromIndex((this.selectionFirstIndex + 1)), this.selectionOrigin.Y));
            }

            if (this.selectionState == SelectionState.Cursor)
            {
                if (keys.Length > 0)
                {
                    if (containsValue)
                    {
                        // Splits the raw text at the cursor and puts the typed string in between,
                        // e.g. "ac" with the cursor at 1 and "b" typed gives "abc".
                        candidateText = this.text.Substring(0, this.selectionFirstIndex) + result +
                            text.Substring(this.selectionFirstIndex, text.Length - this.selectionFirstIndex);

                        // The whole string is rejected if it would exceed maxCharacters or the
                        // width, and nothing is truncated. E.g. with a limit of 10, two letters
                        // typed into a 9-character text are dropped.
                        if (font.MeasureString(candidateText).X * textSize * FontSize < this.tempSpace.Width - (this.offset.X * 2) && candidateText.Length <= this.maxCharacters)
                        {
                            this.Text = candidateText;
                            // The cursor ends after the inserted characters.
                            this.OnClicked(new Vector2(this.GetXCoordinateFromIndex((this.selectionFirstIndex + result.Length)), this.selectionOrigin.Y));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the gap whose x lies nearest position.X by measuring each prefix of text in turn,
        /// from the empty prefix up to the whole string. Prefix widths grow, so the distance falls
        /// and then rises, and the loop stops at the first rise. The first pass always stores a
        /// result, so charIndex ends between 0 and text.Length and the starting -1 is always
        /// overwritten.
        /// </summary>
        private void GetClosestMiddlespace(Vector2 position, string text, out Vector2 middlespace, out int charIndex)
        {
            charIndex = -1;
            middlespace = Vector2.Zero;
            float width = float.MaxValue;

            for (int i = 0; i < text.Length + 1; i++)
            {
                // Because i runs up to text.Length, the gap after the last character is included.
                var buffer = text.Substring(0, i);

                var xcoord = this.tempPosition.X + font.MeasureString(buffer).X * textSize * FontSize;
                float measure = Math.Abs(xcoord - position.X);

                // On a tie the later gap wins, since an equal distance passes both checks. E.g.
                // gaps at x 100, 110 and 120 with a click at 113 give distances 13, 3 and 7; the
                // loop returns at the third gap, leaving index 1 and x 110.
                if (width > measure)
                    width = measure;

                if (width < measure)
                    return;

                // Only the x is snapped; Y is copied from the query point.
                middlespace = new Vector2(xcoord, position.Y);
                charIndex = i;
            }
        }

        /// <summary>
        /// Measures the text as drawn, masked when ShowHidden is set; the index must be between 0
        /// and the text length.
        /// </summary>
        private float GetXCoordinateFromIndex(int index)
        {
            string text = this.Text.Substring(0, index);
            var xcoord = this.tempPosition.X + font.MeasureString(text).X * textSize * FontSize;
            return xcoord;
        }

        /// <summary>
        /// Turns the keys held this frame into the characters they type, appended in the order of
        /// keys, and reports whether any were produced. Letters take either Shift, while digits,
        /// numpad keys and the shifted symbols check only LeftShift.
        /// </summary>
        private bool GetStringFromKeys(Keys[] keys, Dictionary<Keys, float> keysUsage, out string result)
        {
            bool containsValue = false;
            result = "";

            for (int i = 0; i < keys.Length; i++)
            {
                // Alphabetical Characters
                if(keys[i].ToString().Length == 1)
                {
                    // A one-character key name is a letter key; either Shift gives upper case.
                    if ((keys.Contains(Keys.LeftShift) || keys.Contains(Keys.RightShift))
                        && char.IsLetter(keys[i].ToString()[0]) && ( (keysUsage[keys[i]] == 0) || (keysUsage[keys[i]] > 0.5f)))
                    {
                        result += char.ToUpper(keys[i].ToString()[0]);
                        containsValue = true;
                    }
                    else if (char.IsLetter(keys[i].ToString()[0]) && ((keysUsage[keys[i]] == 0) || (keysUsage[keys[i]] > 0.5f)))
                    {
                        result += char.ToLower(keys[i].ToString()[0]);
                        containsValue = true;
                    }
                }
                else
                {
                    // Numbers [0, 9]
                    if(keys[i].ToString()[0] == 'D' && char.IsDigit(keys[i].ToString()[1]) && !keys.Contains(Keys.LeftShift))
                    {
                        if((keysUsage[keys[i]] == 0) || (keysUsage[keys[i]] > 0.5f))
                        {
                            // The second character of a name like D5 is the digit itself; names
                            // such as Delete or Down fail the digit test.
                            result += keys[i].ToString()[1];
                            containsValue = true;
                        }
                    }

                    // NumPad
                    if (keys[i].ToString().Contains("NumPad") && !keys.Contains(Keys.LeftShift))
                    {
                        if ((keysUsage[keys[i]] == 0) || (keysUsage[keys[i]] > 0.5f))
                        {
                            // Index 6 is the character after the NumPad prefix, e.g. 7 from
                            // NumPad7.
                            result += keys[i].ToString()[6];
                            containsValue = true;
                        }
                    }

                    // Space
                    if (keys[i] == Keys.Space && ((keysUsage[keys[i]] == 0) || keysUsage[keys[i]] > 0.5f))
                    {
                        result += ' ';
                        containsValue = true;
                    }

                    // Colon :
                    if (keys[i] == Keys.OemPeriod && keys.Contains(Keys.LeftShift) && ((keysUsage[keys[i]] == 0) || (keysUsage[keys[i]] > 0.5f)))
                    {
                        // OemPeriod gives ':' with LeftShift and '.' without it.
                        result += ':';
                        containsValue = true;
                    }

                    // Dot .
                    if (keys[i] == Keys.OemPeriod && !keys.Contains(Keys.LeftShift) && ((keysUsage[keys[i]] == 0) || (keysUsage[keys[i]] > 0.5f)))
                    {
                        result += '.';
                        containsValue = true;
                    }

                    // Question mark ?
                    if (keys[i] == Keys.OemQuestion && keys.Contains(Keys.LeftShift) && ((keysUsage[keys[i]] == 0) || (keysUsage[keys[i]] > 0.5f)))
                    {
                        result += '?';
                        containsValue = true;
                    }

                    // Exclamation mark !
                    if (keys[i] == Keys.D1 && keys.Contains(Keys.LeftShift) && ((keysUsage[keys[i]] == 0) || (keysUsage[keys[i]] > 0.5f)))
                    {
                        // The digit branch rejects LeftShift, so D1 with LeftShift adds only '!'.
                        result += '!';
                        containsValue = true;
                    }
                }
            }

            return containsValue;
        }

        /// <summary>
        /// Puts the cursor at the gap nearest position, storing its x in selectionOrigin and its
        /// index in selectionFirstIndex, and leaves selectionSecondIndex unchanged. Resetting
        /// cursorTime makes the cursor visible at once after every move or edit.
        /// </summary>
        private void OnClicked(Vector2 position)
        {
            this.selectionState = SelectionState.Cursor;
            this.GetClosestMiddlespace(position, this.Text, out this.selectionOrigin, out this.selectionFirstIndex);
            this.cursorTime = 0f;
        }
    }
}
