using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectSandLibrary.Helpers.TextureOperations
{
    /// <summary>
    /// Makes textures in code.
    /// </summary>
    public static class Texture2DOperations
    {
        /// <summary>
        /// A width x height texture filled with color.
        /// </summary>
        public static Texture2D CreateTexture(GraphicsDevice graphicsDevice, int width, int height, Color color)
        {
            Texture2D texture = new Texture2D(graphicsDevice, width, height);
            Color[] data = new Color[width * height];
            for (int i = 0; i < data.Length; i++)
                data[i] = color;
            texture.SetData(data);
            return texture;
        }
    }
}
