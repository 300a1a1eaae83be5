using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectSandLibrary.Controls.RenderControl.Billboards
{
    /// <summary>
    /// Holds the playing billboards; the renderer updates and draws them.
    /// </summary>
    public class BillboardsManager : IBillboardsManager
    {
        #region fields
        private class Billboard
        {
            public BlendState BlendState;
            public Texture2D Texture;
            public int Columns, Rows;
            public Vector3 Up, Position;
            public float Size, Seconds, Time;
            public bool Loop;
        }

        private Game game;
        private ICamera camera;
        private BasicEffect effect;
        private Dictionary<string, Texture2D> textures;
        // Removed billboards leave a null slot so the indices given out stay valid; free slots are reused.
        private List<Billboard> billboards;
        private VertexPositionTexture[] quad;
        #endregion

        /// <summary>Number of billboards currently playing.</summary>
        public int Count
        {
            get
            {
                int count = 0;
                foreach (Billboard billboard in billboards)
                    if (billboard != null)
                        count++;
                return count;
            }
        }

        /// <summary>
        /// Creates an empty manager drawing with the given camera.
        /// </summary>
        public BillboardsManager(Game game, ICamera camera)
        {
            this.game = game;
            this.camera = camera;
            textures = new Dictionary<string, Texture2D>();
            billboards = new List<Billboard>();
            quad = new VertexPositionTexture[4];
        }

        /// <summary>
        /// Shows the sheet Textures/Billboards/textureName (suffix _W4_H5: 4 columns x 5 rows of frames)
        /// at position, size units across, playing its frames over the given seconds; a billboard that
        /// does not loop is removed once played. Returns the billboard's index.
        /// </summary>
        public int AddBillboardsAndGetIndex(BlendState blendState, string textureName, Vector3 up, Vector3 position, float size, bool loop, float seconds)
        {
            Texture2D texture;
            if (!textures.TryGetValue(textureName, out texture))
                textures[textureName] = texture = game.Content.Load<Texture2D>("Textures/Billboards/" + textureName);

            Match sheet = Regex.Match(textureName, @"_W(\d+)_H(\d+)$");
            Billboard billboard = new Billboard
            {
                BlendState = blendState,
                Texture = texture,
                Columns = sheet.Success ? int.Parse(sheet.Groups[1].Value) : 1,
                Rows = sheet.Success ? int.Parse(sheet.Groups[2].Value) : 1,
                Up = up,
                Position = position,
                Size = size,
                Loop = loop,
                Seconds = seconds,
                Time = 0
            };

            int index = billboards.IndexOf(null);
            if (index == -1)
            {
                index = billboards.Count;
                billboards.Add(billboard);
            }
            else
                billboards[index] = billboard;
            return index;
        }

        /// <summary>
        /// Advances every billboard's animation and removes those that have played once without looping.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < billboards.Count; i++)
            {
                if (billboards[i] == null)
                    continue;
                billboards[i].Time += elapsed;
                if (billboards[i].Time >= billboards[i].Seconds)
                {
                    if (billboards[i].Loop)
                        billboards[i].Time %= billboards[i].Seconds;
                    else
                        billboards[i] = null;
                }
            }
        }

        /// <summary>
        /// Draws the current frame of every billboard as a quad facing the camera, into the set render
        /// target, reading but not writing depth.
        /// </summary>
        public void Draw()
        {
            GraphicsDevice device = game.GraphicsDevice;
            if (effect == null)
                effect = new BasicEffect(device) { TextureEnabled = true, LightingEnabled = false, VertexColorEnabled = false };

            device.DepthStencilState = DepthStencilState.DepthRead;
            device.RasterizerState = RasterizerState.CullNone;
            effect.View = camera.View;
            effect.Projection = camera.Projection;

            foreach (Billboard billboard in billboards)
            {
                if (billboard == null)
                    continue;
                int frames = billboard.Columns * billboard.Rows;
                int frame = Math.Min((int)(billboard.Time / billboard.Seconds * frames), frames - 1);
                float u0 = (frame % billboard.Columns) / (float)billboard.Columns;
                float v0 = (frame / billboard.Columns) / (float)billboard.Rows;
                float u1 = u0 + 1f / billboard.Columns;
                float v1 = v0 + 1f / billboard.Rows;

                // CreateBillboard turns local +Y toward the given up and +Z away from the camera, so
                // local +X is the viewer's left: the sheet's left edge goes at +X.
                quad[0] = new VertexPositionTexture(new Vector3(0.5f, 0.5f, 0), new Vector2(u0, v0));
                quad[1] = new VertexPositionTexture(new Vector3(-0.5f, 0.5f, 0), new Vector2(u1, v0));
                quad[2] = new VertexPositionTexture(new Vector3(0.5f, -0.5f, 0), new Vector2(u0, v1));
                quad[3] = new VertexPositionTexture(new Vector3(-0.5f, -0.5f, 0), new Vector2(u1, v1));

                effect.World = Matrix.CreateScale(billboard.Size) *
                    Matrix.CreateBillboard(billboard.Position, camera.Position, billboard.Up, camera.Direction);
                effect.Texture = billboard.Texture;
                device.BlendState = billboard.BlendState;
                device.SamplerStates[0] = SamplerState.LinearClamp;
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    device.DrawUserPrimitives(PrimitiveType.TriangleStrip, quad, 0, 2);
                }
            }
        }
    }
}
