/*
 * Draws a rectangular button through the shared effect, swapping its background texture for hover
 * and press, then draws its caption centred on the button. It takes its three textures from the
 * game's guiTextures, and the hover and press states come from the base Control.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectSandLibrary.Controls;

namespace ProjectSandGame.Controls
{
    public class TextButton : Control
    {
        public string text;
        private float textSize;

        /// <summary>
        /// Background for hovering over the button
        /// </summary>
        private Texture2D hoveringTexture;
        /// <summary>
        /// Background for clicking on the button
        /// </summary>
        private Texture2D clickedTexture;


        /// <summary>
        /// The base receives the "TextButton" texture as its colormap, and the "_H" and "_C"
        /// variants are kept here for hovering and pressing.
        /// </summary>
        public TextButton(Game game, Vector2 position, Vector2 size, string text, float textSize) 
            : base(game, position, size, ControlType.Button, ((ProjectSandGame)game).guiTextures["TextButton"], ControlShape.Rectangular)
        {
            this.text = text;
            this.textSize = textSize;

            hoveringTexture = ((ProjectSandGame)game).guiTextures["TextButton_H"];
            clickedTexture = ((ProjectSandGame)game).guiTextures["TextButton_C"];
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            effect.CurrentTechnique = effect.Techniques["ShadedControlsPictureButton"];
            effect.Parameters["xScale"].SetValue(Size);
            effect.Parameters["xPosition"].SetValue(Position);
            effect.Parameters["xOpacity"].SetValue(Opacity);
            effect.Parameters["xHovering"].SetValue(HoveringFraction);
            // While pressed, both texture slots hold the clicked texture, so the hover value
            // passed in xHovering cannot show the normal or hover image.
            if (IsMouseDown)
            {
                effect.Parameters["colorMapTexture"].SetValue(clickedTexture);
                effect.Parameters["secondaryColorMapTexture"].SetValue(clickedTexture);
            }
            else
            {
                effect.Parameters["colorMapTexture"].SetValue(colormap);
                effect.Parameters["secondaryColorMapTexture"].SetValue(hoveringTexture);
            }

            // Every pass gets its own Immediate Begin/End, so pass.Apply takes effect before this
            // single Draw and is not overridden by another pass.
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp,
                    DepthStencilState.None, RasterizerState.CullNone, effect);
                pass.Apply();

                spriteBatch.Draw(colormap, tempSpace, Color.White);
                spriteBatch.End();
            }

            // The caption is centred: the position is the middle of tempSpace and the origin is
            // half the measured text size. DrawString applies the origin before scaling, so the
            // unscaled MeasureString result stays correct at any textSize * FontSize.
            Vector2 textPosition = new Vector2(tempSpace.X + tempSpace.Width / 2, tempSpace.Y + tempSpace.Height / 2);
            Vector2 originPoint = font.MeasureString(text) / 2;

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            spriteBatch.DrawString(Control.font, text, textPosition,
                Color.White * Opacity, 0, originPoint, textSize * FontSize, SpriteEffects.None, 0);
            spriteBatch.End();

            base.Draw(spriteBatch);
        }
    }
}
