using Microsoft.Xna.Framework;

namespace ProjectSandLibrary.Controls.RenderControl
{
    /// <summary>
    /// Look-at camera with a fixed 65 degree, 16:9 perspective.
    /// </summary>
    public class Camera : ICamera
    {
        /// <summary>View matrix, recomputed by UpdateNewValues.</summary>
        public Matrix View { get; private set; }

        /// <summary>Perspective projection: 65 degrees, 960/540, near 0.01, far 500.</summary>
        public Matrix Projection { get; private set; }

        /// <summary>Mouse look speed in degrees per pixel per second: 10 gives about 0.17 degrees per pixel at 60 fps.</summary>
        public float SpinRate { get; private set; }

        /// <summary>Normalised Target - Position, recomputed by UpdateNewValues.</summary>
        public Vector3 Direction { get; private set; }

        /// <summary>Eye position.</summary>
        public Vector3 Position { get; set; }

        /// <summary>Point looked at.</summary>
        public Vector3 Target { get; set; }

        /// <summary>Up vector of the view.</summary>
        public Vector3 UpVector { get; set; }

        /// <summary>
        /// Starts above and behind the origin, looking at it.
        /// </summary>
        public Camera()
        {
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(65), 960f / 540f, 0.01f, 500f);
            SpinRate = 10f;
            Position = new Vector3(0, 1, 6);
            Target = Vector3.Zero;
            UpVector = Vector3.Up;
            UpdateNewValues();
        }

        /// <summary>
        /// Recomputes View and Direction from Position, Target and UpVector.
        /// </summary>
        public void UpdateNewValues()
        {
            Direction = Vector3.Normalize(Target - Position);
            View = Matrix.CreateLookAt(Position, Target, UpVector);
        }
    }
}
