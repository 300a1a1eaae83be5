// Stands in for the JigLibX physics engine, which no package registry serves: the primitives a
// collision skin is made of, and the segment that rays are cast with.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Math;
using JigLibX.Physics;

namespace JigLibX.Geometry
{
    /// <summary>
    /// Kinds of primitive; Primitive.Type holds one as an int.
    /// </summary>
    public enum PrimitiveType
    {
        Box,
        Sphere,
        TriangleMesh
    }

    /// <summary>
    /// A straight piece from Origin to Origin + Delta.
    /// </summary>
    public struct Segment
    {
        public Vector3 Origin;
        public Vector3 Delta;

        public Segment(Vector3 origin, Vector3 delta)
        {
            Origin = origin;
            Delta = delta;
        }
    }

    /// <summary>
    /// A shape placed in its body's space by Transform.
    /// </summary>
    public abstract class Primitive
    {
        protected Primitive(PrimitiveType type, Vector3 position, Matrix orientation)
        {
            Type = (int)type;
            Transform = new Transform(position, orientation);
        }

        /// <summary>
        /// The PrimitiveType, as an int.
        /// </summary>
        public int Type { get; private set; }

        /// <summary>
        /// Place in the body's space.
        /// </summary>
        public Transform Transform { get; set; }

        internal Matrix World(Body body)
        {
            return Transform.Orientation * Matrix.CreateTranslation(Transform.Position) *
                body.Orientation * Matrix.CreateTranslation(body.Position);
        }

        // Convex shapes: centre, half extent along a unit direction, radius of a bounding sphere
        // and the nearest point of the solid shape.
        internal virtual Vector3 Centre(Matrix world) { return world.Translation; }
        internal virtual float Extent(Matrix world, Vector3 dir) { return 0; }
        internal virtual float Bound { get { return 0; } }
        internal virtual Vector3 ClosestPoint(Matrix world, Vector3 p) { return p; }

        /// <summary>
        /// First point where the segment meets the shape, as a fraction of the segment, with the
        /// surface normal there.
        /// </summary>
        internal abstract bool Intersect(Matrix world, Segment seg, out float frac, out Vector3 normal);
    }

    /// <summary>
    /// A ball around Transform.Position.
    /// </summary>
    public class Sphere : Primitive
    {
        public Sphere(Vector3 position, float radius)
            : base(PrimitiveType.Sphere, position, Matrix.Identity)
        {
            Radius = radius;
        }

        public float Radius { get; private set; }

        internal override float Extent(Matrix world, Vector3 dir) { return Radius; }
        internal override float Bound { get { return Radius; } }

        internal override Vector3 ClosestPoint(Matrix world, Vector3 p)
        {
            Vector3 d = p - world.Translation;
            float length = d.Length();
            return length <= Radius ? p : world.Translation + d * (Radius / length);
        }

        internal override bool Intersect(Matrix world, Segment seg, out float frac, out Vector3 normal)
        {
            Vector3 m = seg.Origin - world.Translation;
            float a = Vector3.Dot(seg.Delta, seg.Delta), b = Vector3.Dot(m, seg.Delta);
            float c = Vector3.Dot(m, m) - Radius * Radius;
            frac = 0;
            normal = Vector3.Zero;
            if (c <= 0)
            {
                normal = m.LengthSquared() > 0 ? Vector3.Normalize(m) : -Vector3.Normalize(seg.Delta);
                return true;
            }
            float disc = b * b - a * c;
            if (a == 0 || b > 0 || disc < 0)
                return false;
            frac = (-b - MathF.Sqrt(disc)) / a;
            if (frac > 1)
                return false;
            normal = Vector3.Normalize(m + seg.Delta * frac);
            return true;
        }
    }

    /// <summary>
    /// A box from Transform.Position (a corner) along the oriented axes by SideLengths.
    /// </summary>
    public class Box : Primitive
    {
        public Box(Vector3 position, Matrix orientation, Vector3 sideLengths)
            : base(PrimitiveType.Box, position, orientation)
        {
            SideLengths = sideLengths;
        }

        public Vector3 SideLengths { get; private set; }

        private static Vector3[] Axes(Matrix world)
        {
            return new Vector3[] { Vector3.Normalize(world.Right), Vector3.Normalize(world.Up), Vector3.Normalize(world.Backward) };
        }

        private float Half(int i)
        {
            return (i == 0 ? SideLengths.X : i == 1 ? SideLengths.Y : SideLengths.Z) / 2;
        }

        internal override Vector3 Centre(Matrix world) { return Vector3.Transform(SideLengths / 2, world); }
        internal override float Bound { get { return SideLengths.Length() / 2; } }

        internal override float Extent(Matrix world, Vector3 dir)
        {
            Vector3[] axes = Axes(world);
            float extent = 0;
            for (int i = 0; i < 3; i++)
                extent += Half(i) * MathF.Abs(Vector3.Dot(axes[i], dir));
            return extent;
        }

        internal override Vector3 ClosestPoint(Matrix world, Vector3 p)
        {
            Vector3[] axes = Axes(world);
            Vector3 centre = Centre(world), q = centre;
            for (int i = 0; i < 3; i++)
                q += axes[i] * MathHelper.Clamp(Vector3.Dot(p - centre, axes[i]), -Half(i), Half(i));
            return q;
        }

        internal override bool Intersect(Matrix world, Segment seg, out float frac, out Vector3 normal)
        {
            Vector3[] axes = Axes(world);
            Vector3 centre = Centre(world);
            float tMin = float.MinValue, tMax = float.MaxValue;
            frac = 0;
            normal = Vector3.Zero;
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(seg.Origin - centre, axes[i]), d = Vector3.Dot(seg.Delta, axes[i]);
                if (MathF.Abs(d) < 1e-9f)
                {
                    if (MathF.Abs(o) > Half(i))
                        return false;
                    continue;
                }
                // The segment enters through the face whose outward normal opposes it.
                float t1 = (-MathF.Sign(d) * Half(i) - o) / d, t2 = (MathF.Sign(d) * Half(i) - o) / d;
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = -MathF.Sign(d) * axes[i];
                }
                tMax = MathF.Min(tMax, t2);
            }
            if (tMin > tMax || tMax < 0 || tMin > 1)
                return false;
            if (tMin < 0)
                normal = -Vector3.Normalize(seg.Delta);
            frac = MathF.Max(tMin, 0);
            return true;
        }
    }

    /// <summary>
    /// Triangles, three corners each. A triangle's normal is that of its front face with XNA's
    /// clockwise winding: Normalize(Cross(c - a, b - a)).
    /// </summary>
    public class TriangleMesh : Primitive
    {
        private readonly Vector3[] corners;
        private Vector3[] worldCorners, worldNormals;
        private Matrix cachedWorld;

        /// <summary>
        /// Builds the mesh from the vertices and three indices per triangle; degenerate triangles
        /// are dropped.
        /// </summary>
        public TriangleMesh(List<Vector3> vertices, List<int> indices)
            : base(PrimitiveType.TriangleMesh, Vector3.Zero, Matrix.Identity)
        {
            List<Vector3> kept = new List<Vector3>();
            for (int i = 0; i + 2 < indices.Count; i += 3)
            {
                Vector3 a = vertices[indices[i]], b = vertices[indices[i + 1]], c = vertices[indices[i + 2]];
                if (Vector3.Cross(c - a, b - a).LengthSquared() > 1e-14f)
                    kept.AddRange(new Vector3[] { a, b, c });
            }
            corners = kept.ToArray();
        }

        /// <summary>
        /// The corners and the normals (one per triangle) in world space.
        /// </summary>
        internal Vector3[] WorldCorners(Matrix world, out Vector3[] normals)
        {
            if (worldCorners == null || world != cachedWorld)
            {
                cachedWorld = world;
                worldCorners = new Vector3[corners.Length];
                worldNormals = new Vector3[corners.Length / 3];
                for (int i = 0; i < corners.Length; i++)
                    worldCorners[i] = Vector3.Transform(corners[i], world);
                for (int i = 0; i < worldNormals.Length; i++)
                    worldNormals[i] = Vector3.Normalize(Vector3.Cross(worldCorners[3 * i + 2] - worldCorners[3 * i],
                        worldCorners[3 * i + 1] - worldCorners[3 * i]));
            }
            normals = worldNormals;
            return worldCorners;
        }

        internal override bool Intersect(Matrix world, Segment seg, out float frac, out Vector3 normal)
        {
            Vector3[] normals;
            Vector3[] v = WorldCorners(world, out normals);
            frac = float.MaxValue;
            normal = Vector3.Zero;
            for (int i = 0; i < v.Length; i += 3)
            {
                // Moeller-Trumbore, both faces.
                Vector3 e1 = v[i + 1] - v[i], e2 = v[i + 2] - v[i];
                Vector3 p = Vector3.Cross(seg.Delta, e2);
                float det = Vector3.Dot(e1, p);
                if (MathF.Abs(det) < 1e-12f)
                    continue;
                Vector3 s = seg.Origin - v[i];
                float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1)
                    continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(seg.Delta, q) / det;
                float t = Vector3.Dot(e2, q) / det;
                if (w < 0 || u + w > 1 || t < 0 || t > 1 || t >= frac)
                    continue;
                frac = t;
                normal = normals[i / 3];
            }
            return frac <= 1;
        }

        /// <summary>
        /// Nearest point of triangle abc to p.
        /// </summary>
        internal static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 n = Vector3.Cross(b - a, c - a);
            Vector3 q = p - n * (Vector3.Dot(p - a, n) / n.LengthSquared());
            if (Vector3.Dot(Vector3.Cross(b - a, q - a), n) >= 0 && Vector3.Dot(Vector3.Cross(c - b, q - b), n) >= 0 &&
                Vector3.Dot(Vector3.Cross(a - c, q - c), n) >= 0)
                return q;
            Vector3 best = ClosestOnEdge(p, a, b);
            foreach (Vector3 candidate in new Vector3[] { ClosestOnEdge(p, b, c), ClosestOnEdge(p, c, a) })
                if (Vector3.DistanceSquared(p, candidate) < Vector3.DistanceSquared(p, best))
                    best = candidate;
            return best;
        }

        private static Vector3 ClosestOnEdge(Vector3 p, Vector3 a, Vector3 b)
        {
            return a + (b - a) * MathHelper.Clamp(Vector3.Dot(p - a, b - a) / (b - a).LengthSquared(), 0, 1);
        }
    }
}
