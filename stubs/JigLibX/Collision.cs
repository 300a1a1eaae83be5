// Stands in for the JigLibX physics engine, which no package registry serves: collision skins, the
// contacts found between them on each step, and segment tests against them.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Geometry;
using JigLibX.Physics;

namespace JigLibX.Collision
{
    /// <summary>
    /// Materials a primitive may be given; every one behaves the same here: no bounce, some friction.
    /// </summary>
    public static class MaterialTable
    {
        public enum MaterialID
        {
            NotBouncyNormal
        }
    }

    /// <summary>
    /// The primitives of a body, placed in the body's space, and the contacts of the last step.
    /// </summary>
    public class CollisionSkin
    {
        /// <summary>
        /// Name the game tells skins apart by ("modelObject_Curved" marks a curved surface).
        /// </summary>
        public string name;

        private readonly List<Primitive> primitives = new List<Primitive>();

        public CollisionSkin(Body owner, string name)
        {
            Owner = owner;
            this.name = name;
            Collisions = new List<CollisionInfo>();
            NonCollidables = new List<CollisionSkin>();
        }

        /// <summary>
        /// Body that contacts push; the skin itself moves with the body whose CollisionSkin it is.
        /// </summary>
        public Body Owner { get; set; }

        /// <summary>
        /// Contacts of the last physics step, each also held by the other skin.
        /// </summary>
        public List<CollisionInfo> Collisions { get; private set; }

        /// <summary>
        /// Skins this one never meets.
        /// </summary>
        public List<CollisionSkin> NonCollidables { get; private set; }

        public int NumPrimitives
        {
            get { return primitives.Count; }
        }

        /// <summary>
        /// Adds a primitive placed in the body's space; the material is the same for all here.
        /// </summary>
        public void AddPrimitive(Primitive primitive, int material)
        {
            primitives.Add(primitive);
        }

        public Primitive GetPrimitiveLocal(int index)
        {
            return primitives[index];
        }

        /// <summary>
        /// Moves every primitive by the transform, in the body's space.
        /// </summary>
        public void ApplyLocalTransform(JigLibX.Math.Transform transform)
        {
            foreach (Primitive primitive in primitives)
                primitive.Transform = new JigLibX.Math.Transform(
                    Vector3.Transform(primitive.Transform.Position, transform.Orientation) + transform.Position,
                    primitive.Transform.Orientation * transform.Orientation);
        }
    }

    /// <summary>
    /// The two skins of a contact.
    /// </summary>
    public class CollisionSkinInfo
    {
        public CollisionSkin Skin0, Skin1;
    }

    /// <summary>
    /// A point of a contact, in world space.
    /// </summary>
    public class CollPointInfo
    {
        public Vector3 Position;
    }

    /// <summary>
    /// A contact between two skins: DirToBody0 is the unit surface normal pointing toward Skin0's
    /// body, PointInfo[0].Position the contact point.
    /// </summary>
    public class CollisionInfo
    {
        public CollisionSkinInfo SkinInfo;
        public Vector3 DirToBody0;
        public CollPointInfo[] PointInfo;

        public CollisionInfo(CollisionSkin skin0, CollisionSkin skin1, Vector3 dirToBody0, Vector3 position)
        {
            SkinInfo = new CollisionSkinInfo { Skin0 = skin0, Skin1 = skin1 };
            DirToBody0 = dirToBody0;
            PointInfo = new CollPointInfo[] { new CollPointInfo { Position = position } };
        }
    }

    /// <summary>
    /// Chooses the skins a segment test considers.
    /// </summary>
    public abstract class CollisionSkinPredicate1
    {
        public abstract bool ConsiderSkin(CollisionSkin skin0);
    }

    /// <summary>
    /// Finds contacts between the skins of a physics system's bodies and answers segment tests.
    /// </summary>
    public class CollisionSystem
    {
        // Contacts are kept while the shapes are nearer than this; friction of every material.
        private const float Tolerance = 0.001f;
        private const float Friction = 0.3f;

        private readonly PhysicsSystem physics;

        internal CollisionSystem(PhysicsSystem physics)
        {
            this.physics = physics;
        }

        /// <summary>
        /// Finds the nearest point where the segment meets a skin the predicate considers (every
        /// skin when it is null): the fraction along the segment, the skin, the point and the
        /// surface normal there.
        /// </summary>
        public bool SegmentIntersect(out float fracOut, out CollisionSkin skinOut, out Vector3 posOut,
            out Vector3 normalOut, Segment seg, CollisionSkinPredicate1 pred)
        {
            fracOut = float.MaxValue;
            skinOut = null;
            normalOut = Vector3.Zero;
            lock (physics.sync)
            {
                foreach (Body body in physics.bodies)
                {
                    CollisionSkin skin = body.CollisionSkin;
                    if (skin == null || (pred != null && !pred.ConsiderSkin(skin)))
                        continue;
                    for (int i = 0; i < skin.NumPrimitives; i++)
                    {
                        Primitive primitive = skin.GetPrimitiveLocal(i);
                        float frac;
                        Vector3 normal;
                        if (primitive.Intersect(primitive.World(body), seg, out frac, out normal) && frac < fracOut)
                        {
                            fracOut = frac;
                            skinOut = skin;
                            normalOut = normal;
                        }
                    }
                }
            }
            if (skinOut == null)
                fracOut = 1;
            posOut = seg.Origin + seg.Delta * fracOut;
            return skinOut != null;
        }

        /// <summary>
        /// Refreshes every skin's Collisions: each pair of skins that may meet (not both immovable,
        /// not the same owner, not excluded) is tested primitive by primitive, pushed apart along the
        /// contact normal and stripped of the closing velocity.
        /// </summary>
        internal void Collide(float dt)
        {
            List<Body> bodies = physics.bodies;
            foreach (Body body in bodies)
                if (body.CollisionSkin != null)
                    body.CollisionSkin.Collisions.Clear();

            for (int i = 0; i < bodies.Count; i++)
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    // A movable body is always body 0.
                    Body h0 = bodies[i].Immovable ? bodies[j] : bodies[i], h1 = bodies[i].Immovable ? bodies[i] : bodies[j];
                    CollisionSkin s0 = h0.CollisionSkin, s1 = h1.CollisionSkin;
                    if (h0.Immovable || s0 == null || s1 == null || s0.Owner == s1.Owner ||
                        s0.NonCollidables.Contains(s1) || s1.NonCollidables.Contains(s0))
                        continue;
                    for (int a = 0; a < s0.NumPrimitives; a++)
                        for (int b = 0; b < s1.NumPrimitives; b++)
                            Collide(h0, s0, s0.GetPrimitiveLocal(a), h1, s1, s1.GetPrimitiveLocal(b));
                }

            // Bodies free to turn roll their sphere along the ground they touched.
            foreach (Body body in bodies)
            {
                if (body.rollRadius > 0)
                {
                    Vector3 spin = Vector3.Cross(body.rollNormal, body.Velocity) / body.rollRadius;
                    float rate = spin.Length();
                    if (rate * dt > 1e-6f)
                    {
                        Quaternion q = Quaternion.CreateFromRotationMatrix(body.Orientation * Matrix.CreateFromAxisAngle(spin / rate, rate * dt));
                        body.Orientation = Matrix.CreateFromQuaternion(Quaternion.Normalize(q));
                    }
                }
                body.rollRadius = 0;
            }
        }

        private void Collide(Body h0, CollisionSkin s0, Primitive p0, Body h1, CollisionSkin s1, Primitive p1)
        {
            if (p0 is TriangleMesh && p1 is TriangleMesh)
                return;
            if (p0 is TriangleMesh || p1 is TriangleMesh)
            {
                bool flip = p0 is TriangleMesh;
                Body hc = flip ? h1 : h0;
                Primitive convex = flip ? p1 : p0;
                TriangleMesh mesh = (TriangleMesh)(flip ? p0 : p1);
                Vector3[] normals;
                Vector3[] v = mesh.WorldCorners(mesh.World(flip ? h0 : h1), out normals);
                for (int t = 0; t < v.Length; t += 3)
                {
                    Matrix world = convex.World(hc);
                    Vector3 centre = convex.Centre(world);
                    if (MathF.Abs(Vector3.Dot(centre - v[t], normals[t / 3])) > convex.Bound + Tolerance)
                        continue;
                    Vector3 q = TriangleMesh.ClosestOnTriangle(centre, v[t], v[t + 1], v[t + 2]);
                    float distance = Vector3.Distance(centre, q);
                    Vector3 dir = distance > 1e-6f ? (centre - q) / distance : normals[t / 3];
                    float depth = convex.Extent(world, dir) - distance;
                    if (depth > -Tolerance)
                        Respond(s0, s1, flip ? -dir : dir, depth, q, flip ? null : convex as Sphere);
                }
            }
            else
            {
                Matrix w0 = p0.World(h0), w1 = p1.World(h1);
                Vector3 c0 = p0.Centre(w0), q = p1.ClosestPoint(w1, c0);
                float distance = Vector3.Distance(c0, q), depth;
                Vector3 dir;
                if (distance > 1e-6f)
                {
                    dir = (c0 - q) / distance;
                    depth = p0.Extent(w0, dir) - distance;
                }
                else
                {
                    // Centre inside the other shape: part along the line between the centres.
                    Vector3 c1 = p1.Centre(w1);
                    dir = c0 != c1 ? Vector3.Normalize(c0 - c1) : Vector3.Up;
                    depth = p0.Extent(w0, dir) + p1.Extent(w1, dir) - Vector3.Dot(c0 - c1, dir);
                }
                if (depth > -Tolerance)
                    Respond(s0, s1, dir, depth, q, p0 as Sphere);
            }
        }

        private void Respond(CollisionSkin s0, CollisionSkin s1, Vector3 dir, float depth, Vector3 point, Sphere rolling)
        {
            Body b0 = s0.Owner, b1 = s1.Owner;
            float w0 = b0.InverseMass, w1 = b1.InverseMass, w = w0 + w1;
            if (w > 0)
            {
                if (depth > 0)
                {
                    b0.Position += dir * depth * (w0 / w);
                    b1.Position -= dir * depth * (w1 / w);
                }
                Vector3 relative = b0.Velocity - b1.Velocity;
                float closing = Vector3.Dot(relative, dir);
                if (closing < 0)
                {
                    // No bounce: the closing speed goes; friction takes up to Friction times that
                    // from the sliding speed.
                    Vector3 slide = relative - dir * closing;
                    float slideSpeed = slide.Length();
                    Vector3 change = -dir * closing;
                    if (slideSpeed > 0)
                        change -= slide / slideSpeed * MathF.Min(slideSpeed, -closing * Friction);
                    b0.Velocity += change * (w0 / w);
                    b1.Velocity -= change * (w1 / w);
                }
                if (rolling != null && b0.canRotate)
                {
                    b0.rollNormal = dir;
                    b0.rollRadius = rolling.Radius;
                }
            }
            CollisionInfo info = new CollisionInfo(s0, s1, dir, point);
            s0.Collisions.Add(info);
            s1.Collisions.Add(info);
        }
    }
}
