/*
 * Builds a JigLibX body for a player unit from two boxes placed side by side plus a sphere, and
 * draws each collision primitive with the box or sphere model. The constructor sizes everything
 * from ballRadius. It adds the boxes, takes the vector returned by SetMass, then adds the sphere
 * and shifts the whole skin by the negative of that vector. Draw reads each primitive's local
 * transform and chains it with the body's orientation and position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Physics;
using JigLibX.Geometry;
using ProjectSandLibrary.PhysicsObjects;
using JigLibX.Collision;
using JigLibX.Math;
using PrimitiveType = JigLibX.Geometry.PrimitiveType;

namespace ProjectSandGame.Units
{
    public class PlayerUnitObject : PhysicsObjectPrimitive
    {
        /// <summary>
        /// Set to 0.6 × ballRadius. It is used both as the collision sphere's radius and as the
        /// sphere model's draw scale.
        /// </summary>
        private float sphereRadius;

        public PlayerUnitObject(Vector3 position, float ballRadius)
        {
            // With ballRadius 2 the boxes are 2 × 0.8 × 1.6 and the sphere radius is 1.2.
            Scale = new Vector3(ballRadius * 1f, ballRadius * 0.4f, ballRadius * 0.8f);
            sphereRadius = ballRadius * 0.6f;
            _body = new JigLibX.Physics.Body();
            _skin = new JigLibX.Collision.CollisionSkin(_body, "playerUnit");

            _body.CollisionSkin = _skin;

            // The two boxes share Scale and sit at +ballRadius and -ballRadius along X.
            Box box1 = new Box(Vector3.Right * ballRadius, Matrix.Identity, Scale);
            _skin.AddPrimitive(box1, (int)MaterialTable.MaterialID.NotBouncyNormal);

            Box box2 = new Box(Vector3.Left * ballRadius, Matrix.Identity, Scale);
            _skin.AddPrimitive(box2, (int)MaterialTable.MaterialID.NotBouncyNormal);

            Vector3 com = SetMass(1);

            // With ballRadius 2 the centre is (1, 0.4, 0.8) + (0, 1.4, 0) + (0, 0, -1) = (1, 1.8,
            // -0.2), because XNA's Vector3.Forward points down -Z.
            Sphere sphere = new Sphere((Scale / 2) + Vector3.Up * ballRadius * 0.7f + Vector3.Forward * ballRadius * 0.5f,
                sphereRadius);
            _skin.AddPrimitive(sphere, (int)MaterialTable.MaterialID.NotBouncyNormal);

            // Zero inverse inertia means contacts produce no angular response, so the body does
            // not spin.
            _body.SetBodyInvInertia(0.0f, 0.0f, 0.0f);
            _body.MoveTo(position, Matrix.Identity);
            _body.AllowFreezing = true;

            // Shifts every primitive by -com, including the sphere added after SetMass.
            _skin.ApplyLocalTransform(new Transform(-com, Matrix.Identity));

            _body.EnableBody();
        }

        public override void Draw()
        {
            Matrix[] transforms;
            Matrix worldMatrix;

            // Each primitive is drawn by its type: boxes with boxModel and GetWorldMatrix, spheres
            // with sphereModel and GetWorldMatrixForSphere.
            for (int i = 0; i < _skin.NumPrimitives; i++)
            {
                switch (_skin.GetPrimitiveLocal(i).Type)
                {
                    case (int)PrimitiveType.Box:
                        transforms = new Matrix[boxModel.Bones.Count];
                        boxModel.CopyAbsoluteBoneTransformsTo(transforms);
                        worldMatrix = GetWorldMatrix(i);

                        foreach (ModelMesh mesh in boxModel.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.EnableDefaultLighting();
                                effect.PreferPerPixelLighting = true;
                                // The half-unit shift happens in model space before the scale in
                                // worldMatrix. A unit model centred on the origin then spans 0 to
                                // Scale from the primitive's position.
                                effect.World = transforms[mesh.ParentBone.Index] *
                                    Matrix.CreateTranslation(Vector3.One / 2) * worldMatrix;
                                effect.View = camera.View;
                                effect.Projection = camera.Projection;
                            }

                            mesh.Draw();
                        }
                        break;

                    case (int)PrimitiveType.Sphere:
                        transforms = new Matrix[sphereModel.Bones.Count];
                        sphereModel.CopyAbsoluteBoneTransformsTo(transforms);
                        worldMatrix = GetWorldMatrixForSphere(i);

                        foreach (ModelMesh mesh in sphereModel.Meshes)
                        {
                            
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.EnableDefaultLighting();
                                effect.PreferPerPixelLighting = true;
                                effect.World = transforms[mesh.ParentBone.Index] * worldMatrix;
                                effect.View = camera.View;
                                effect.Projection = camera.Projection;
                            }

                            mesh.Draw();
                        }

                        break;

                }
            }
        }

        /// <summary>
        /// Order of steps: scale by Scale, apply the primitive's local orientation and position,
        /// then the body's orientation and world position. Every box uses the same Scale.
        /// </summary>
        private Matrix GetWorldMatrix(int primitiveIndex)
        {
            return Matrix.CreateScale(Scale) * _skin.GetPrimitiveLocal(primitiveIndex).Transform.Orientation *
                Matrix.CreateTranslation(_skin.GetPrimitiveLocal(primitiveIndex).Transform.Position) *
                _body.Orientation * Matrix.CreateTranslation(_body.Position);
        }

        /// <summary>
        /// Same chain as GetWorldMatrix, but with the uniform scale sphereRadius and no half-unit
        /// shift.
        /// </summary>
        private Matrix GetWorldMatrixForSphere(int primitiveIndex)
        {
            return Matrix.CreateScale(sphereRadius) * _skin.GetPrimitiveLocal(primitiveIndex).Transform.Orientation *
                Matrix.CreateTranslation(_skin.GetPrimitiveLocal(primitiveIndex).Transform.Position) *
                _body.Orientation * Matrix.CreateTranslation(_body.Position);
        }
    }
}
