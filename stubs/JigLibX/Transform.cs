// Stands in for the JigLibX physics engine, which no package registry serves: only the members the
// game calls, with a small physics of its own (see PhysicsSystem).
using Microsoft.Xna.Framework;

namespace JigLibX.Math
{
    /// <summary>
    /// A position and an orientation.
    /// </summary>
    public struct Transform
    {
        public Vector3 Position;
        public Matrix Orientation;

        public Transform(Vector3 position, Matrix orientation)
        {
            Position = position;
            Orientation = orientation;
        }
    }
}
