using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ProjectSandLibrary.Controls;

namespace ProjectSandGame.Controls
{
    /// <summary>
    /// This class represents a Listbox
    /// </summary>
    public class ListBox : Control
    {
        /// <summary>
        /// the border thickness
        /// </summary>
        public Vector2 borderThickness;

        /// <summary>
        /// the selected window rectangle
        /// </summary>
        private Rectangle selectedRectangle;
        /// <summary>
        /// the selected texture
        /// </summary>
        private Texture2D selectedTexture;
        /// <summary>
        /// the clicked texture
        /// </summary>
        private Texture2D clickedTexture;

        /// <summary>
        /// the text to use
        /// </summary>
        public string[] text;
        /// <summary>
        /// the text size to use
        /// </summary>
        private float textSize;
        /// <summary>
        /// the number of text strings to draw
        /// </summary>
        private int numberOfStringsToDraw;

        /// <summary>
        /// the stirng height
        /// </summary>
        private float stringHeight;

        /// <summary>
        /// Gets or sets the selected index
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListBox"/> class.
        /// </summary>
        /// <param name="game">Reference to a Microsoft.Xna.Framework.Game.</param>
        /// <param name="position">The position of this instance.</param>
        /// <param name="size">The size of this instance.</param>
        /// <param name="text">The text to use.</param>
        /// <param name="selectedIndex">Index of the selected.</param>
        /// <param name="textSize">Size of the text.</param>
        public ListBox(Game game, Vector2 position, Vector2 size, string[] text, int selectedIndex, float textSize)
            : base(game, position, size, ControlType.ListBox, ((ProjectSandGame)game).guiTextures["ListBox"], ControlShape.Rectangle)
        {
            this.text = text;
            this.textSize = textSize;
            SelectedIndex = selectedIndex;

            // This is the height of one row, measured on "O" and recomputed in Update so it tracks
            // FontSize.
            stringHeight = font.MeasureString("O").Y * textSize * FontSize;

            selectedTexture = ((ProjectSandGame)game).guiTextures["Line"];
            clickedTexture = ((ProjectSandGame)game).guiTextures["Line_C"];

            // Both components are 6% of the pixel width. For example, a 200 px wide list gets a 12
            // px border.
            borderThickness = (new Vector2(0.06f * tempSpace.Width));

            clickedEvents += SelectIndex;
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // Until the first enabled update numberOfStringsToDraw is 0, so Draw shows no rows.
            if (ControlEnabled)
            {
                stringHeight = font.MeasureString("O").Y * textSize * FontSize;

                // One wheel notch is 120 units, and scrolling down lowers the value. For example,
                // previous 240 and current 0 give +2, which moves two rows down.
                int addIndex = (input.PreviousMouseState.ScrollWheelValue - input.MouseState.ScrollWheelValue) / 120;

                Microsoft.Xna.Framework.Input.Keys[] keys;
                Dictionary<Microsoft.Xna.Framework.Input.Keys, float> amountPressed;
                input.KeyboardState.GetKeysAndUsage(out keys, out amountPressed);

                if (keys.Contains(Microsoft.Xna.Framework.Input.Keys.Up) && (amountPressed[Microsoft.Xna.Framework.Input.Keys.Up] == 0 || amountPressed[Microsoft.Xna.Framework.Input.Keys.Up] > 0.5f))
                    addIndex--;

                if (keys.Contains(Microsoft.Xna.Framework.Input.Keys.Down) && (amountPressed[Microsoft.Xna.Framework.Input.Keys.Down] == 0 || amountPressed[Microsoft.Xna.Framework.Input.Keys.Down] > 0.5f))
                    addIndex++;

                SelectedIndex += addIndex;

                while (text.Length > 0 && SelectedIndex < 0) SelectedIndex += text.Length;
                while (text.Length > 0 && SelectedIndex >= text.Length) SelectedIndex -= text.Length;

                // The count is truncated to whole rows. For example, 100 px / 24 px gives 4.
                numberOfStringsToDraw = (int)(tempSpace.Height / stringHeight);

                // Only the top row is highlighted, because drawing always starts at SelectedIndex.
                selectedRectangle = new Rectangle(tempSpace.X, tempSpace.Y, (int)(tempSpace.Width + borderThickness.X), (int)(stringHeight));
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the specified sprite batch.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch to draw to.</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            effect.CurrentTechnique = effect.Techniques["ShadedControlsPictureBox"];

            effect.Parameters["xScale"].SetValue(Size);
            effect.Parameters["xPosition"].SetValue(Position);
            effect.Parameters["xOpacity"].SetValue(Opacity);
            effect.Parameters["colorMapTexture"].SetValue(colormap);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, effect);
                pass.Apply();

                spriteBatch.Draw(colormap, tempSpace, Color.White);

                spriteBatch.End();
            }

            Vector2 tempPosition = new Vector2(tempSpace.X, tempSpace.Y);
            tempPosition.X += borderThickness.X;

            Vector2 origin = Vector2.Zero;

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            if (IsMouseDown)
                spriteBatch.Draw(clickedTexture, selectedRectangle, Color.White * Opacity);
            else
                spriteBatch.Draw(selectedTexture, selectedRectangle, Color.White * Opacity);

            // Rows start at the selected entry and wrap to the start of the array. When more rows
            // fit than there are entries, entries repeat.
            for (int i = SelectedIndex, numberOfDrawnStrings = 0; numberOfDrawnStrings < numberOfStringsToDraw && text.Length > 0; i++)
            {
                if (i >= text.Length) i = 0;

                // The fade runs from 1 on the first row to 0 on the last. For example, 4 rows give
                // 1, 0.67, 0.33 and 0. Math.Max avoids dividing by zero when only one row fits.
                float opacity = 1f - ((float)numberOfDrawnStrings / Math.Max(numberOfStringsToDraw - 1, 1));

                spriteBatch.DrawString(font, text[i], tempPosition, Color.White * Opacity * opacity, 0, origin, textSize * FontSize, SpriteEffects.None, 0);
                tempPosition.Y += stringHeight;
                numberOfDrawnStrings++;
            }

            spriteBatch.End();

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Selects the index.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void SelectIndex(object sender, EventArgs e)
        {
        }
    }
}
