// Stands in for the JigLibX physics engine, which no package registry serves: bodies, controllers
// and the physics system that steps them. Forces, gravity and velocity move enabled, movable bodies
// (semi-implicit Euler); contacts push them out of each other (see CollisionSystem).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Collision;

namespace JigLibX.Physics
{
    /// <summary>
    /// A rigid body: position, orientation, velocity and mass, with a collision skin.
    /// </summary>
    public class Body
    {
        private Vector3 force;
        private PhysicsSystem system;
        internal bool canRotate = true;
        internal Vector3 rollNormal;
        internal float rollRadius;

        public Body()
        {
            Orientation = Matrix.Identity;
            Mass = 1;
            ApplyGravity = true;
        }

        public Vector3 Position { get; set; }
        public Matrix Orientation { get; set; }
        public Vector3 Velocity { get; set; }
        public CollisionSkin CollisionSkin { get; set; }
        public float Mass { get; set; }

        /// <summary>
        /// An immovable body never moves and is not pushed; static meshes are.
        /// </summary>
        public bool Immovable { get; set; }

        /// <summary>
        /// Whether the system's gravity pulls the body.
        /// </summary>
        public bool ApplyGravity { get; set; }

        /// <summary>
        /// Lets a body at rest sleep; bodies here are cheap enough to keep awake.
        /// </summary>
        public bool AllowFreezing { get; set; }

        internal float InverseMass
        {
            get { return Immovable || Mass <= 0 ? 0 : 1 / Mass; }
        }

        /// <summary>
        /// Places the body, at rest.
        /// </summary>
        public void MoveTo(Vector3 position, Matrix orientation)
        {
            Position = position;
            Orientation = orientation;
            Velocity = Vector3.Zero;
        }

        /// <summary>
        /// All zero keeps the body from turning; the body otherwise rolls its spheres on what they
        /// touch.
        /// </summary>
        public void SetBodyInvInertia(float x, float y, float z)
        {
            canRotate = x != 0 || y != 0 || z != 0;
        }

        /// <summary>
        /// Adds a force for the next step.
        /// </summary>
        public void AddWorldForce(Vector3 f)
        {
            force += f;
        }

        /// <summary>
        /// Adds the body to the current physics system.
        /// </summary>
        public void EnableBody()
        {
            if (system == null)
            {
                system = PhysicsSystem.CurrentPhysicsSystem;
                system.AddBody(this);
            }
        }

        /// <summary>
        /// Takes the body out of its physics system.
        /// </summary>
        public void DisableBody()
        {
            if (system != null)
            {
                system.RemoveBody(this);
                system = null;
            }
        }

        internal void Integrate(Vector3 gravity, float dt)
        {
            if (!Immovable)
            {
                Velocity += (force * InverseMass + (ApplyGravity ? gravity : Vector3.Zero)) * dt;
                Position += Velocity * dt;
            }
            force = Vector3.Zero;
        }
    }

    /// <summary>
    /// Something that acts on bodies before every step, seeing the world as the step starts.
    /// </summary>
    public abstract class Controller
    {
        private PhysicsSystem system;

        public abstract void UpdateController(float dt);

        /// <summary>
        /// Registers the controller with the current physics system.
        /// </summary>
        public void EnableController()
        {
            if (system == null)
            {
                system = PhysicsSystem.CurrentPhysicsSystem;
                system.AddController(this, true);
            }
        }

        /// <summary>
        /// Takes the controller out of its physics system.
        /// </summary>
        public void DisableController()
        {
            if (system != null)
            {
                system.AddController(this, false);
                system = null;
            }
        }
    }

    /// <summary>
    /// The world of bodies; the newest one is CurrentPhysicsSystem. Bodies may be added from a
    /// loading thread while another thread steps it.
    /// </summary>
    public class PhysicsSystem
    {
        // Longest step; longer frames are split, and more than a tenth of a second is dropped.
        private const float MaxStep = 1 / 60f;

        internal readonly object sync = new object();
        internal readonly List<Body> bodies = new List<Body>();
        private readonly List<Controller> controllers = new List<Controller>();

        public PhysicsSystem()
        {
            Gravity = new Vector3(0, -9.81f, 0);
            CollisionSystem = new CollisionSystem(this);
            CurrentPhysicsSystem = this;
        }

        public static PhysicsSystem CurrentPhysicsSystem { get; set; }

        public Vector3 Gravity { get; set; }

        public CollisionSystem CollisionSystem { get; private set; }

        internal void AddBody(Body body)
        {
            lock (sync)
                bodies.Add(body);
        }

        internal void RemoveBody(Body body)
        {
            lock (sync)
                bodies.Remove(body);
        }

        internal void AddController(Controller controller, bool add)
        {
            lock (sync)
            {
                if (add)
                    controllers.Add(controller);
                else
                    controllers.Remove(controller);
            }
        }

        /// <summary>
        /// Advances the world by dt seconds: controllers, then forces, gravity and velocity, then
        /// contacts.
        /// </summary>
        public void Integrate(float dt)
        {
            dt = System.Math.Min(dt, 0.1f);
            if (dt <= 0)
                return;
            int steps = (int)System.Math.Ceiling(dt / MaxStep - 0.001f);
            lock (sync)
            {
                for (int step = 0; step < steps; step++)
                {
                    // Controllers may leave, and take their bodies out, while they run.
                    foreach (Controller controller in controllers.ToArray())
                        controller.UpdateController(dt / steps);
                    foreach (Body body in bodies)
                        body.Integrate(Gravity, dt / steps);
                    CollisionSystem.Collide(dt / steps);
                }
            }
        }
    }
}
