using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectSandLibrary.Controls.RenderControl.Billboards
{
    /// <summary>
    /// Plays animated, camera-facing sprite sheets in the 3D world; registered as a service by the renderer.
    /// </summary>
    public interface IBillboardsManager
    {
        /// <summary>Number of billboards currently playing.</summary>
        int Count { get; }

        /// <summary>
        /// Shows the sheet Textures/Billboards/textureName (suffix _W4_H5: 4 columns x 5 rows of frames)
        /// at position, size units across, playing its frames over the given seconds; a billboard that
        /// does not loop is removed once played. Returns the billboard's index.
        /// </summary>
        int AddBillboardsAndGetIndex(BlendState blendState, string textureName, Vector3 up, Vector3 position, float size, bool loop, float seconds);
    }
}
