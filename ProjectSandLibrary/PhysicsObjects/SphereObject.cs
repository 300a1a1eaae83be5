using Microsoft.Xna.Framework;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;

namespace ProjectSandLibrary.PhysicsObjects
{
    /// <summary>
    /// A movable ball of mass 1 that rolls on what it touches.
    /// </summary>
    public class SphereObject : PhysicsObjectPrimitive
    {
        public SphereObject(Vector3 position, float radius)
        {
            Scale = new Vector3(radius);
            _body = new Body();
            _skin = new CollisionSkin(_body, "sphereObject");
            _body.CollisionSkin = _skin;
            _skin.AddPrimitive(new Sphere(Vector3.Zero, radius), (int)MaterialTable.MaterialID.NotBouncyNormal);
            SetMass(1);
            _body.MoveTo(position, Matrix.Identity);
            _body.EnableBody();
        }

        /// <summary>
        /// Draws the sphere model at the ball's size, place and turn.
        /// </summary>
        public override void Draw()
        {
            DrawSphere(Matrix.CreateScale(Scale) * _body.Orientation * Matrix.CreateTranslation(_body.Position), Vector3.Zero);
        }
    }
}
