using Microsoft.Xna.Framework;

namespace ProjectSandLibrary.Controls.RenderControl
{
    /// <summary>
    /// A look-at camera, registered as a service by the renderer.
    /// </summary>
    public interface ICamera
    {
        /// <summary>View matrix, recomputed by UpdateNewValues.</summary>
        Matrix View { get; }

        /// <summary>Projection matrix.</summary>
        Matrix Projection { get; }

        /// <summary>Mouse look speed in degrees per pixel per second.</summary>
        float SpinRate { get; }

        /// <summary>Normalised Target - Position, recomputed by UpdateNewValues.</summary>
        Vector3 Direction { get; }

        /// <summary>Eye position.</summary>
        Vector3 Position { get; set; }

        /// <summary>Point looked at.</summary>
        Vector3 Target { get; set; }

        /// <summary>Up vector of the view.</summary>
        Vector3 UpVector { get; set; }

        /// <summary>Recomputes View and Direction from Position, Target and UpVector.</summary>
        void UpdateNewValues();
    }
}
