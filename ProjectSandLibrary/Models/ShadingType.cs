namespace ProjectSandLibrary.Models
{
    /// <summary>
    /// How the renderer shades one mesh of a static object.
    /// </summary>
    public enum ShadingType
    {
        /// <summary>Glowing surface added onto what lies behind it, brightened by the mesh's AdditiveBlendingFactor.</summary>
        AdditiveBlending_PointStar,
        /// <summary>Diffuse lighting only.</summary>
        Lambert,
        /// <summary>Per-pixel diffuse and specular lighting.</summary>
        Phong
    }
}
