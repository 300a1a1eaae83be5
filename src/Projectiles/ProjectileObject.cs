using Microsoft.Xna.Framework;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;
using ProjectSandLibrary.PhysicsObjects;

namespace ProjectSandGame.Projectiles
{
    /// <summary>
    /// A shot: a small ball flying straight, untouched by gravity, that raises CollisionEvents once
    /// when it hits something and then leaves the physics world.
    /// </summary>
    public class ProjectileObject : PhysicsObjectPrimitive
    {
        private int index;
        private float radius;
        private Flight flight;
        private OtherSkins pred;
        private CollisionInfo hit;
        private bool raised;

        /// <summary>
        /// Raised once, on the hit.
        /// </summary>
        public ProjectileCollisionEventHandler CollisionEvents;

        public ProjectileObject(int index, Vector3 position, Vector3 velocity, float radius)
        {
            this.index = index;
            this.radius = radius;
            Scale = new Vector3(radius);
            _body = new Body();
            _skin = new CollisionSkin(_body, "projectile");
            _body.CollisionSkin = _skin;
            _skin.AddPrimitive(new Sphere(Vector3.Zero, radius), (int)MaterialTable.MaterialID.NotBouncyNormal);
            SetMass(0.01f);
            _body.MoveTo(position, Matrix.Identity);
            _body.Velocity = velocity;
            _body.ApplyGravity = false;
            _body.EnableBody();
            pred = new OtherSkins(_skin);
            flight = new Flight(this);
            flight.EnableController();
        }

        /// <summary>
        /// Raises CollisionEvents for a hit found since the last update, by the flight's sweep or
        /// among the skin's contacts, and takes the shot out of the physics world.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (raised)
                return;
            if (hit == null && _skin.Collisions.Count > 0)
                hit = _skin.Collisions[0];
            if (hit == null)
                return;

            raised = true;
            _body.DisableBody();
            flight.DisableController();
            if (CollisionEvents != null)
                CollisionEvents(new ProjectileCollisionEventArgs(index, hit));
        }

        /// <summary>
        /// Before each physics step, sweeps the path the shot is about to fly against every other
        /// skin, so that a fast shot cannot pass through a thin wall or a unit within a step. A hit
        /// stops the shot against the surface.
        /// </summary>
        private void Sweep(float dt)
        {
            Vector3 path = _body.Velocity * dt;
            if (hit != null || path.LengthSquared() == 0)
                return;

            float frac;
            CollisionSkin skin;
            Vector3 point, normal;
            Vector3 direction = Vector3.Normalize(path);
            Segment seg = new Segment(_body.Position, path + direction * radius);
            if (PhysicsSystem.CurrentPhysicsSystem.CollisionSystem.SegmentIntersect(out frac, out skin, out point, out normal, seg, pred))
            {
                hit = new CollisionInfo(_skin, skin, normal, point);
                _body.DisableBody();
                _body.MoveTo(point - direction * radius, Matrix.Identity);
            }
        }

        /// <summary>
        /// Draws the sphere model, glowing, at three times the shot's radius so that it can be seen.
        /// </summary>
        public override void Draw()
        {
            DrawSphere(Matrix.CreateScale(radius * 3) * Matrix.CreateTranslation(_body.Position), new Vector3(0.3f, 0.5f, 1f));
        }

        /// <summary>
        /// Runs the shot's sweep before every physics step.
        /// </summary>
        private class Flight : Controller
        {
            private ProjectileObject shot;

            public Flight(ProjectileObject shot)
            {
                this.shot = shot;
            }

            public override void UpdateController(float dt)
            {
                shot.Sweep(dt);
            }
        }

        /// <summary>
        /// Every skin but the shot's own.
        /// </summary>
        private class OtherSkins : CollisionSkinPredicate1
        {
            private CollisionSkin own;

            public OtherSkins(CollisionSkin own)
            {
                this.own = own;
            }

            public override bool ConsiderSkin(CollisionSkin skin0)
            {
                return skin0 != own;
            }
        }
    }
}
