namespace ProjectSandGame.Controls
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using ProjectSandLibrary.Controls;

    /// <summary>
    /// <para>Summary description for AnimationBox.</para>
    /// </summary>
    public class AnimationBox : Control
    {
        /// <summary>
        /// Seconds each frame stays on screen, 1 / fps; at 20 fps this is 0.05.
        /// </summary>
        private float framePeriod;
        /// <summary>
        /// The current FPS of the animation
        /// </summary>
        public float FPS { get; set; }
        private float currentAnimationTime;
        private float totalAnimationTime;
        private Rectangle[] sourceRectangles;
        private int currentFrame;
        private int totalFrames;
        private BlendState blendState;

        /// <summary>
        /// Initializes a new instance of the AnimationBox class.
        /// </summary>
        /// <param name="game">Parent game</param>
        /// <param name="position">Tuple defines position in 0.0 - 1.0 range where (0.0, 0.0) is top-left corner and (1.0, 1.0) is bottom-right corner of screen</param>
        /// <param name="size">Size is a relative value defined with 0.0 - 1.0 range where 0.0 denotes no size and 1.0 is size of screen</param>
        /// <param name="cellsInARow">Row count</param>
        /// <param name="cellsInAColumn">Column count</param>
        /// <param name="fps">frames per second</param>
        /// <param name="spriteSheetAssetName">The asset name of the spritesheet</param>
        /// <param name="blendState">Desired blendMode</param>
        public AnimationBox(Game game, Vector2 position, Vector2 size, int cellsInARow, int cellsInAColumn, float fps, string spriteSheetAssetName, BlendState blendState)
            : base(game, position, size, ControlType.Animation, ((ProjectSandGame)game).guiTextures[spriteSheetAssetName], ControlShape.Rectangle)
        {
            this.FPS = fps;
            this.framePeriod = 1f / fps;
            this.currentFrame = 0;
            this.currentAnimationTime = 0f;
            // Frames are read row by row; a sheet of 4 cells per row and 2 rows gives 8 frames.
            this.totalFrames = cellsInAColumn * cellsInARow;
            // Length of one full loop in seconds; 8 frames at 0.05 s each give 0.4 s.
            this.totalAnimationTime = this.framePeriod * this.totalFrames;
            this.sourceRectangles = new Rectangle[this.totalFrames];
            this.blendState = blendState;

            // Integer division, so pixels left over when the sheet width is not a multiple of the
            // cell count are never sampled.
            var cellWidth = this.colormap.Width / cellsInARow;
            var cellHeight = this.colormap.Height / cellsInAColumn;
            for (int x = 0; x < cellsInARow; x++)
            {
                for (int y = 0; y < cellsInAColumn; y++)
                {
                    // Index is column plus row times row length, so frame order runs left to
                    // right, then top to bottom.
                    this.sourceRectangles[x + (y * cellsInARow)] = new Rectangle(x * cellWidth, y * cellHeight, cellWidth, cellHeight);
                }
            }
        }

        /// <summary>
        /// Update invoked by 'ScreenManager'
        /// </summary>
        /// <param name="gameTime">Time passed since last call</param>
        public override void Update(GameTime gameTime)
        {
            var elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f;
            this.currentAnimationTime += elapsed;
            // Fraction of the loop done, 0 up to just under 1 while playing.
            var timeline = this.currentAnimationTime / this.totalAnimationTime;
            // Truncation picks the frame; at 0.2 s into a 0.4 s loop of 8 frames this gives frame
            // 4.
            this.currentFrame = (int)(this.totalFrames * timeline);

            // constant loop
            if (this.currentAnimationTime >= this.totalAnimationTime)
            {
                this.Reset();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draw control
        /// </summary>
        /// <param name="spriteBatch">Used to Draw texture</param>
        public override void Draw(SpriteBatch spriteBatch)
        {
            this.effect.CurrentTechnique = this.effect.Techniques["ShadedControlsPictureBox"];
            this.effect.Parameters["xScale"].SetValue(this.Size);
            this.effect.Parameters["xPosition"].SetValue(this.Position);
            this.effect.Parameters["xOpacity"].SetValue(this.Opacity);
            this.effect.Parameters["colorMapTexture"].SetValue(this.colormap);
            foreach (var pass in this.effect.CurrentTechnique.Passes)
            {
                // Sprite batch is begun and ended per pass so each pass applies its own state; the
                // blend state is the one given at construction.
                spriteBatch.Begin(SpriteSortMode.Immediate, this.blendState, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, effect);
                pass.Apply();
                // Only the current frame's cell of the sheet is drawn, stretched over the
                // control's screen rectangle.
                spriteBatch.Draw(this.colormap, this.tempSpace, this.sourceRectangles[this.currentFrame], Color.White);
                spriteBatch.End();
            }

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Resets the Animation to frame 0
        /// </summary>
        public void Reset()
        {
            this.currentFrame = 0;
            this.currentAnimationTime = 0f;
        }
    }
}
