using Microsoft.Xna.Framework;

namespace ProjectSandLibrary.Controls.RenderControl
{
    /// <summary>
    /// What the renderer's world is built from, and whether it is built.
    /// </summary>
    public class WorldSettings
    {
        private volatile bool isLoaded;

        /// <summary>True once AddWorld has finished; set from the loading thread, read from the game's.</summary>
        public bool IsLoaded
        {
            get { return isLoaded; }
            set { isLoaded = value; }
        }

        /// <summary>The models AddWorld loads.</summary>
        public ModelSettings ModelSettings { get; private set; }

        /// <summary>The world's light.</summary>
        public LightSettings LightSettings { get; private set; }

        /// <summary>
        /// Creates settings with no models and a light shining down and forward.
        /// </summary>
        public WorldSettings()
        {
            ModelSettings = new ModelSettings();
            LightSettings = new LightSettings();
        }
    }

    /// <summary>
    /// Models of the world.
    /// </summary>
    public class ModelSettings
    {
        /// <summary>Names of the models AddWorld loads: "Models/StaticModels/name/name" if built, else "Models/name".</summary>
        public string[] loadedModels = new string[0];
    }

    /// <summary>
    /// Light of the world.
    /// </summary>
    public class LightSettings
    {
        /// <summary>Direction the main light shines in.</summary>
        public Vector3 lightDirection = Vector3.Normalize(new Vector3(-0.4f, -1f, -0.6f));
    }
}
