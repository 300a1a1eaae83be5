using JigLibX.Physics;

namespace ProjectSandLibrary.PhysicsObjects
{
    /// <summary>
    /// Rules between bodies.
    /// </summary>
    public static class Physics
    {
        /// <summary>
        /// The two bodies' skins no longer meet.
        /// </summary>
        public static void DisableCollisions(Body a, Body b)
        {
            a.CollisionSkin.NonCollidables.Add(b.CollisionSkin);
            b.CollisionSkin.NonCollidables.Add(a.CollisionSkin);
        }
    }
}
