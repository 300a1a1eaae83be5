using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ProjectSandLibrary.Controls;

namespace ProjectSandGame.Controls
{
    /// <summary>
    /// This class represents a Label
    /// </summary>
    public class Label : Control
    {
        /// <summary>
        /// true if the text should be drawn in center, false otherwise
        /// </summary>
        private bool inCenter;
        /// <summary>
        /// the text size
        /// </summary>
        private float textSize;

        /// <summary>
        /// the text
        /// </summary>
        private string text;
        /// <summary>
        /// Gets or sets the text of this instance
        /// </summary>
        public string Text
        {
            get { return text; }
            // Setting Text resizes the control to the measured text as a fraction of the window.
            // For example, 200 px wide at textSize 0.5 and FontSize 1 in a 1280 px window gives
            // 0.078.
            set { text = value; Size = new Vector2((font.MeasureString(text).X * textSize * FontSize) / Settings.WindowWidth, (font.MeasureString(text).Y * textSize) / Settings.WindowHeight); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Label"/> class.
        /// </summary>
        /// <param name="game">Reference to a Microsoft.Xna.Framework.Game.</param>
        /// <param name="position">The position of this instance.</param>
        /// <param name="text">The text to use.</param>
        /// <param name="textSize">Size of the text.</param>
        /// <param name="inCenter">if set to <c>true</c> [in center].</param>
        public Label(Game game, Vector2 position, string text, float textSize, bool inCenter)
            : base(game, position, Vector2.Zero, ControlType.Label, ControlShape.Rectangle)
        {
            this.inCenter = inCenter;
            // The Text setter reads textSize, which is not assigned until the next line. Size is
            // therefore computed again below once textSize holds the argument.
            Text = text;
            this.textSize = textSize;
            Size = new Vector2((font.MeasureString(text).X * textSize * FontSize) / Settings.WindowWidth, (font.MeasureString(text).Y * textSize) / Settings.WindowHeight);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Label" /> class.
        /// </summary>
        /// <param name="game">Reference to a Microsoft.Xna.Framework.Game.</param>
        /// <param name="position">The position of this instance.</param>
        /// <param name="text">The text to use.</param>
        /// <param name="textSize">Size of the text.</param>
        public Label(Game game, Vector2 position, string text, float textSize)
            : this(game, position, text, textSize, false)
        { }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the specified sprite batch.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch to draw to.</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            Vector2 pos;
            // With inCenter the top-left corner of tempSpace is the anchor, otherwise its centre.
            if (inCenter) pos = new Vector2(tempSpace.X, tempSpace.Y);
            else pos = new Vector2(tempSpace.X + (tempSpace.Width / 2), tempSpace.Y + (tempSpace.Height / 2));
            // The origin is half the unscaled text size. DrawString scales the origin together
            // with the text, so the text is centred on pos at any scale.
            Vector2 origin = font.MeasureString(Text) / 2;
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            spriteBatch.DrawString(font, Text, pos, Color.White * Opacity, 0, origin, textSize * FontSize, SpriteEffects.None, 0);
            spriteBatch.End();

            base.Draw(spriteBatch);
        }
    }
}
