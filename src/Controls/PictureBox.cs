namespace ProjectSandGame.Controls
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using ProjectSandLibrary.Controls;

    /// <summary>
    /// <para>Summary description for PictureBox.</para>
    /// </summary>
    public class PictureBox : Control
    {
        /// <summary>
        /// Initializes a new instance of the PictureBox class.
        /// </summary>
        /// <param name="game">Parent game</param>
        /// <param name="position">Tuple defines position in 0.0 - 1.0 range where (0.0, 0.0) is top-left corner and (1.0, 1.0) is bottom-right corner of screen</param>
        /// <param name="size">Size is a relative value defined with 0.0 - 1.0 range where 0.0 denotes no size and 1.0 is size of screen</param>
        /// <param name="pictureAssetName">Asset name for picture image</param>
        public PictureBox(Game game, Vector2 position, Vector2 size, string pictureAssetName)
            : base(game, position, size, ControlType.Picture, ((ProjectSandGame)game).guiTextures[pictureAssetName], ControlShape.Rectangle)
        {
        }

        /// <summary>
        /// Takes an already loaded texture instead of a name in the game's GUI texture table.
        /// </summary>
        public PictureBox(Game game, Vector2 position, Vector2 size, Texture2D colormap)
            : base(game, position, size, ControlType.Picture, colormap, ControlShape.Rectangle)
        {
        }

        /// <summary>
        /// Update invoked by 'ScreenManager'
        /// </summary>
        /// <param name="gameTime">Time passed since last call</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw control
        /// </summary>
        /// <param name="spriteBatch">Used to Draw texture</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // Same shader technique and parameters as the animation box, so all picture-like
            // controls share scale, position and opacity handling.
            this.effect.CurrentTechnique = this.effect.Techniques["ShadedControlsPictureBox"];
            this.effect.Parameters["xScale"].SetValue(this.Size);
            this.effect.Parameters["xPosition"].SetValue(this.Position);
            this.effect.Parameters["xOpacity"].SetValue(this.Opacity);
            this.effect.Parameters["colorMapTexture"].SetValue(this.colormap);
            foreach (var pass in this.effect.CurrentTechnique.Passes)
            {
                // Always alpha blended, unlike the animation box where the blend state is chosen
                // by the caller.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, this.effect);
                pass.Apply();
                // Whole texture drawn into the control's screen rectangle, with no source
                // rectangle.
                spriteBatch.Draw(this.colormap, this.tempSpace, Color.White);
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }
    }
}
