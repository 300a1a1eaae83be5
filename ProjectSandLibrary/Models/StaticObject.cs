using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectSandLibrary.Models
{
    /// <summary>
    /// One placed instance of a loaded model, drawn every frame by the renderer.
    /// </summary>
    public class StaticObject
    {
        /// <summary>The model drawn.</summary>
        public Model Model { get; private set; }

        /// <summary>World position of the object.</summary>
        public Vector3 Position { get; set; }

        /// <summary>Orientation of the whole object.</summary>
        public Matrix Orientation { get; set; }

        /// <summary>Uniform scale of the whole object.</summary>
        public float Scale { get; set; }

        /// <summary>Shading of each mesh, by mesh index; Lambert by default.</summary>
        public ShadingType[] MeshesShadingTypes { get; private set; }

        /// <summary>Brightness factor of each additively blended mesh, by mesh index; 1 by default.</summary>
        public float[] AdditiveBlendingFactor { get; private set; }

        /// <summary>Whether the object takes part in motion blur (the stand-in renderer has none, so this is only kept).</summary>
        public bool ApplyMotionBlur { get; set; }

        /// <summary>Extra transformation of each mesh, applied before the object's scale, orientation and position; identity by default.</summary>
        public Matrix[] MeshTransformations { get; private set; }

        /// <summary>
        /// Places a model with one shading, factor and transformation slot per mesh.
        /// </summary>
        public StaticObject(Model model, Vector3 position, Matrix orientation, float scale)
        {
            Model = model;
            Position = position;
            Orientation = orientation;
            Scale = scale;
            ApplyMotionBlur = true;
            int meshes = model.Meshes.Count;
            MeshesShadingTypes = new ShadingType[meshes];
            AdditiveBlendingFactor = new float[meshes];
            MeshTransformations = new Matrix[meshes];
            for (int i = 0; i < meshes; i++)
            {
                MeshesShadingTypes[i] = ShadingType.Lambert;
                AdditiveBlendingFactor[i] = 1f;
                MeshTransformations[i] = Matrix.Identity;
            }
        }
    }
}
