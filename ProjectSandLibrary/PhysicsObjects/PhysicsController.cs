using Microsoft.Xna.Framework;
using JigLibX.Physics;

namespace ProjectSandLibrary.PhysicsObjects
{
    /// <summary>
    /// Pushes a body with the forces added to it, on every physics step until they are cleared.
    /// </summary>
    public class PhysicsController : Controller
    {
        private Body body;
        private Vector3 force;

        /// <summary>
        /// Registers the controller with the current physics system.
        /// </summary>
        public PhysicsController(Body body)
        {
            this.body = body;
            EnableController();
        }

        /// <summary>
        /// Drops the forces added so far.
        /// </summary>
        public void ClearForces()
        {
            force = Vector3.Zero;
        }

        /// <summary>
        /// Adds a force, in world space.
        /// </summary>
        public void AddForce(Vector3 f)
        {
            force += f;
        }

        /// <summary>
        /// Applies the forces for the coming step.
        /// </summary>
        public override void UpdateController(float dt)
        {
            body.AddWorldForce(force);
        }
    }
}
