using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;
using ProjectSandLibrary.Controls.RenderControl;

namespace ProjectSandLibrary.PhysicsObjects
{
    /// <summary>
    /// Base of every object in the physics world: a body with its collision skin, drawn with the
    /// primitive models and the renderer's camera.
    /// </summary>
    public abstract class PhysicsObjectPrimitive
    {
        protected Body _body;
        protected CollisionSkin _skin;

        /// <summary>
        /// Unit cube (-0.5..0.5) and unit sphere models; the renderer loads them in AddWorld.
        /// </summary>
        public static Model boxModel, sphereModel;

        /// <summary>
        /// Camera whose View and Projection the objects draw with; the renderer sets it in AddWorld.
        /// </summary>
        public static ICamera camera;

        /// <summary>
        /// The object's body.
        /// </summary>
        public Body Body
        {
            get { return _body; }
        }

        /// <summary>
        /// Size the object's primitives are drawn at.
        /// </summary>
        public Vector3 Scale { get; set; }

        /// <summary>
        /// Position of the body.
        /// </summary>
        public Vector3 Position
        {
            get { return _body.Position; }
        }

        /// <summary>
        /// Makes sure there is a physics system for the body to join.
        /// </summary>
        protected PhysicsObjectPrimitive()
        {
            if (PhysicsSystem.CurrentPhysicsSystem == null)
                new PhysicsSystem();
        }

        /// <summary>
        /// Gives the body the mass, spread over the skin's boxes and spheres by volume, and returns
        /// their centre of mass in body space.
        /// </summary>
        protected Vector3 SetMass(float mass)
        {
            Vector3 weighted = Vector3.Zero;
            float volume = 0;

            for (int i = 0; i < _skin.NumPrimitives; i++)
            {
                Primitive primitive = _skin.GetPrimitiveLocal(i);
                float v;
                Vector3 centre;
                if (primitive is Box)
                {
                    Box box = (Box)primitive;
                    v = box.SideLengths.X * box.SideLengths.Y * box.SideLengths.Z;
                    centre = box.Transform.Position + Vector3.Transform(box.SideLengths / 2, box.Transform.Orientation);
                }
                else if (primitive is Sphere)
                {
                    Sphere sphere = (Sphere)primitive;
                    v = 4f / 3f * MathHelper.Pi * sphere.Radius * sphere.Radius * sphere.Radius;
                    centre = sphere.Transform.Position;
                }
                else
                    continue;

                weighted += centre * v;
                volume += v;
            }

            _body.Mass = mass;
            return volume > 0 ? weighted / volume : Vector3.Zero;
        }

        /// <summary>
        /// Draws the object with BasicEffects into the render target that is set.
        /// </summary>
        public abstract void Draw();

        /// <summary>
        /// Draws the sphere model lit, placed by world, glowing with the emissive colour; the
        /// model's effects are shared, so the glow is taken off again afterwards.
        /// </summary>
        protected void DrawSphere(Matrix world, Vector3 emissive)
        {
            Matrix[] transforms = new Matrix[sphereModel.Bones.Count];
            sphereModel.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in sphereModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.EmissiveColor = emissive;
                    effect.World = transforms[mesh.ParentBone.Index] * world;
                    effect.View = camera.View;
                    effect.Projection = camera.Projection;
                }
                mesh.Draw();
                foreach (BasicEffect effect in mesh.Effects)
                    effect.EmissiveColor = Vector3.Zero;
            }
        }
    }
}
