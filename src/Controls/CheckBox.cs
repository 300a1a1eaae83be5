using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ProjectSandLibrary.Controls;

namespace ProjectSandGame.Controls
{
    /// <summary>
    /// This class represents a Checkbox
    /// </summary>
    public class CheckBox : Control
    {
        /// <summary>
        /// true if this instance is checked, false otherwise
        /// </summary>
        public bool isChecked;
        /// <summary>
        /// true if the Ischecked property has been changed, false otherwise
        /// </summary>
        public bool checkedChanged;

        /// <summary>
        /// the text size
        /// </summary>
        private float textSize;
        /// <summary>
        /// the clickble space
        /// </summary>
        private Rectangle boxSpace;
        /// <summary>
        /// the checked texture
        /// </summary>
        private Texture2D checkTexture;
        /// <summary>
        /// the checked clicked texture
        /// </summary>
        private Texture2D checkClickedTexture;

        /// <summary>
        /// Gets or sets the text of this instance
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBox"/> class.
        /// </summary>
        /// <param name="game">Reference to a Microsoft.Xna.Framework.Game.</param>
        /// <param name="position">The position of this instance.</param>
        /// <param name="size">The size of this instance.</param>
        /// <param name="isChecked">if set to <c>true</c> [is checked].</param>
        /// <param name="text">The text.</param>
        /// <param name="textSize">Size of the text.</param>
        public CheckBox(Game game, Vector2 position, float size, bool isChecked, string text, float textSize)
            : base(game, position, new Vector2(size / Settings.AspectRatio, size), ControlType.CheckBox, ((ProjectSandGame)game).guiTextures["CheckBox"], ControlShape.Rectangle)
        {
            // The base width is size divided by the aspect ratio so that the box is square on
            // screen. For example, size 0.05 at aspect 1.6 gives a width of 0.03125.
            this.isChecked = isChecked;
            checkedChanged = false;
            this.Text = text;
            this.textSize = textSize;
            // The check state is toggled only through the base click event.
            clickedEvents += Clicked;
            checkTexture = ((ProjectSandGame)game).guiTextures["Check"];
            checkClickedTexture = ((ProjectSandGame)game).guiTextures["Check_C"];
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            float textWidth = font.MeasureString(Text).X * textSize * FontSize;
            // The box is the control's pixel area minus the text width. For example, a 140 px wide
            // area with 100 px of text leaves a 40 px box on the left.
            boxSpace = new Rectangle(tempSpace.X, tempSpace.Y, (int)(tempSpace.Width - textWidth), tempSpace.Height);

            // Size is rebuilt every frame from its height, so the box stays square and the width
            // follows the text. For example, height 0.05 at aspect 1.6 plus 100 px of text on a
            // 1280 px back buffer gives 0.03125 + 0.078125.
            Size = new Vector2((Size.Y / Settings.AspectRatio) + (textWidth / Game.GraphicsDevice.PresentationParameters.BackBufferWidth), Size.Y);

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

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, effect);
                pass.Apply();

                // In Immediate mode each Draw is issued at once, so the texture parameter is set
                // just before the draw that uses it.
                effect.Parameters["colorMapTexture"].SetValue(colormap);
                spriteBatch.Draw(colormap, boxSpace, Color.White);
                // While the mouse is held down the pressed texture is shown regardless of
                // isChecked.
                if (IsMouseDown)
                {
                    effect.Parameters["colorMapTexture"].SetValue(checkClickedTexture);
                    spriteBatch.Draw(checkClickedTexture, boxSpace, Color.White);
                }
                else if (isChecked)
                {
                    effect.Parameters["colorMapTexture"].SetValue(checkTexture);
                    spriteBatch.Draw(checkTexture, boxSpace, Color.White);
                }

                spriteBatch.End();
            }

            // The text starts 2 px right of the box. The origin at half the glyph height centres
            // it vertically on the box.
            Vector2 pos = new Vector2(boxSpace.Right + 2, boxSpace.Y + (boxSpace.Height / 2));
            Vector2 origin = new Vector2(0, font.MeasureString(Text).Y / 2);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            spriteBatch.DrawString(font, Text, pos, Color.White * Opacity, 0, origin, textSize * FontSize, SpriteEffects.None, 0);
            spriteBatch.End();

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Clickeds the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void Clicked(object sender, EventArgs e)
        {
            isChecked = !isChecked;
            // This class sets checkedChanged and only the constructor clears it, so whoever reads
            // it must reset it.
            checkedChanged = true;
            HasBeenClicked = false;
        }
    }
}
