/*
 * Draws an image button through the custom effect technique "ShadedControlsPictureButton",
 * choosing textures by mouse state. The constructor takes three textures from the game's
 * guiTextures dictionary: the base name, name + "_H" for hovering and name + "_C" for clicked. A
 * missing key makes the Dictionary indexer throw KeyNotFoundException. Draw sets the shader
 * parameters, centres the destination so the sprite can rotate about its middle, and draws once
 * for each effect pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectSandLibrary.Controls;
using ProjectSandLibrary;

namespace ProjectSandGame.Controls
{
    public class PictureButton : Control
    {
        private Texture2D hoveringTexture;
        private Texture2D clickedTexture;
        private float rotation;
        public float Rotation { get { return this.rotation; } set { this.rotation = value; } }

        public PictureButton(Game game, Vector2 position, Vector2 size, float rotation, ControlShape controlShape, string pictureAssetName)
            : base(game, position, size, ControlType.Picture, ((ProjectSandGame)game).guiTextures[pictureAssetName], controlShape)
        {
            hoveringTexture = ((ProjectSandGame)game).guiTextures[pictureAssetName + "_H"];
            clickedTexture = ((ProjectSandGame)game).guiTextures[pictureAssetName + "_C"];
            this.Rotation = rotation;
        }

        /// <summary>
        /// Shorthand for an unrotated square button.
        /// </summary>
        public PictureButton(Game game, Vector2 position, Vector2 size, string pictureAssetName)
            : this(game, position, size, 0, ControlShape.Square, pictureAssetName) { }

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
            // HoveringFraction goes to the shader together with the hover texture, which is bound
            // as the secondary map below.
            effect.Parameters["xHovering"].SetValue(HoveringFraction);

            if (IsMouseDown)
            {
                // While pressed, both maps get the clicked texture, so the hover value has no
                // visible texture to blend toward.
                effect.Parameters["colorMapTexture"].SetValue(clickedTexture);
                effect.Parameters["secondaryColorMapTexture"].SetValue(clickedTexture);
            }
            else
            {
                effect.Parameters["colorMapTexture"].SetValue(colormap);
                effect.Parameters["secondaryColorMapTexture"].SetValue(hoveringTexture);
            }

            Rectangle middledTempSpace = tempSpace;
            {
                // The sprite origin is the texture centre, so the destination is moved by half its
                // size to keep the unrotated image in tempSpace. For example, X=100 and Width=40
                // give X=120, and the drawn image then spans 100 to 140.
                middledTempSpace.X += middledTempSpace.Width/2;
                middledTempSpace.Y += middledTempSpace.Height/2;
            }

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                // Immediate sort mode with the effect passed to Begin lets pass.Apply() take
                // effect on this Draw. Each pass needs its own Begin/End pair.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, effect);
                pass.Apply();
                spriteBatch.Draw(colormap, middledTempSpace, null, Color.White, Rotation, new Vector2(colormap.Width / 2, colormap.Height / 2), SpriteEffects.None, 0);
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }
    }
}
