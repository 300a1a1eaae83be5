/*
 * Builds a fixed JigLibX collision surface from a model's triangles. The constructor walks every
 * mesh part of the model. ReadTriangles reads each part's vertices and indices back from its GPU
 * buffers, transforms them by the part's bone and the scale, and appends them to two shared lists.
 * Those lists become one TriangleMesh on the skin, and the body is then placed and enabled.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;

namespace ProjectSandLibrary.PhysicsObjects
{
    /// <summary>
    /// An immovable collision surface made of a model's triangles. The skin name
    /// "modelObject_Curved" marks a curved surface that units take their "up" from.
    /// </summary>
    public class ModelObject : PhysicsObjectPrimitive
    {
        public ModelObject(Vector3 position, Matrix orientation, Vector3 scale, Model model, string skinName = "modelObject")
        {
            // Only the vertices are scaled. Position and orientation stay on the body and are
            // applied by MoveTo.
            Scale = scale;
            _body = new Body();
            _skin = new CollisionSkin(_body, skinName);
            _body.CollisionSkin = _skin;

            List<Vector3> vertices = new List<Vector3>();
            List<int> indices = new List<int>();
            // Absolute bone transforms put each mesh where its parent bones place it inside the
            // model.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
                foreach (ModelMeshPart part in mesh.MeshParts)
                    ReadTriangles(part, transforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale), vertices, indices);

            // Every part ends up in this single primitive, so its indices must point into the
            // combined vertex list.
            _skin.AddPrimitive(new TriangleMesh(vertices, indices), (int)MaterialTable.MaterialID.NotBouncyNormal);
            _body.Immovable = true;
            _body.MoveTo(position, orientation);
            _body.EnableBody();
        }

        /// <summary>
        /// Reads a mesh part's triangles back from its buffers. When the vertices have normals, each
        /// triangle is wound so that its front faces the way they point.
        /// </summary>
        private static void ReadTriangles(ModelMeshPart part, Matrix transform, List<Vector3> vertices, List<int> indices)
        {
            int stride = part.VertexBuffer.VertexDeclaration.VertexStride;
            // A value of -1 means the declaration has no such element. Without normals, triangles
            // keep the winding they were read with.
            int positionOffset = -1, normalOffset = -1;
            foreach (VertexElement element in part.VertexBuffer.VertexDeclaration.GetVertexElements())
            {
                if (element.VertexElementUsage == VertexElementUsage.Position && element.UsageIndex == 0)
                    positionOffset = element.Offset;
                if (element.VertexElementUsage == VertexElementUsage.Normal && element.UsageIndex == 0)
                    normalOffset = element.Offset;
            }

            byte[] data = new byte[part.NumVertices * stride];
            // Only this part's vertices are read, starting at its VertexOffset. With an element
            // size of 1, offsets and counts are in bytes.
            part.VertexBuffer.GetData(part.VertexOffset * stride, data, 0, data.Length, 1);

            int[] partIndices = new int[part.PrimitiveCount * 3];
            if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
            {
                ushort[] shorts = new ushort[partIndices.Length];
                // Each 16-bit index is 2 bytes, so StartIndex is turned into a byte offset. The
                // 32-bit branch uses 4.
                part.IndexBuffer.GetData(part.StartIndex * 2, shorts, 0, shorts.Length);
                for (int i = 0; i < shorts.Length; i++)
                    partIndices[i] = shorts[i];
            }
            else
                part.IndexBuffer.GetData(part.StartIndex * 4, partIndices, 0, partIndices.Length);

            // Part indices are relative to the part's first vertex, so they are shifted by this.
            // For example, if earlier parts added 100 vertices, index 5 becomes 105.
            int first = vertices.Count;
            Vector3[] normals = new Vector3[part.NumVertices];
            for (int i = 0; i < part.NumVertices; i++)
            {
                vertices.Add(Vector3.Transform(ReadVector3(data, i * stride + positionOffset), transform));
                if (normalOffset >= 0)
                    normals[i] = Vector3.TransformNormal(ReadVector3(data, i * stride + normalOffset), transform);
            }

            for (int i = 0; i < partIndices.Length; i += 3)
            {
                int a = partIndices[i], b = partIndices[i + 1], c = partIndices[i + 2];
                Vector3 front = Vector3.Cross(vertices[first + c] - vertices[first + a], vertices[first + b] - vertices[first + a]);
                // When the face points against the summed vertex normals, swapping b and c flips
                // the winding. For example, 0,1,2 becomes 0,2,1.
                if (normalOffset >= 0 && Vector3.Dot(front, normals[a] + normals[b] + normals[c]) < 0)
                {
                    int swap = b;
                    b = c;
                    c = swap;
                }
                indices.Add(first + a);
                indices.Add(first + b);
                indices.Add(first + c);
            }
        }

        private static Vector3 ReadVector3(byte[] data, int offset)
        {
            // Reads three consecutive 4-byte floats.
            return new Vector3(BitConverter.ToSingle(data, offset), BitConverter.ToSingle(data, offset + 4), BitConverter.ToSingle(data, offset + 8));
        }

        /// <summary>
        /// Draws nothing: the surface is only felt; the arena's own model is what is seen.
        /// </summary>
        public override void Draw()
        {
        }
    }
}
