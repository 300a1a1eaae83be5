using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectSandLibrary.Models;
using ProjectSandLibrary.PhysicsObjects;

namespace ProjectSandLibrary.Controls.RenderControl
{
    /// <summary>
    /// The 3D renderer, registered as a service.
    /// </summary>
    public interface I3DRender
    {
        /// <summary>What the world is built from, and whether it is built.</summary>
        WorldSettings WorldSettings { get; }

        /// <summary>Placed model instances, indexed by AddStaticObjectAndGetIndex's result.</summary>
        List<StaticObject> StaticObjects { get; }

        /// <summary>Physics objects drawn each frame; null slots are skipped.</summary>
        PhysicsObjectPrimitive[] PhysicsObjects { get; }

        /// <summary>Places a loaded model in the world and returns its index in StaticObjects.</summary>
        int AddStaticObjectAndGetIndex(string name, Vector3 position, Matrix orientation, float scale);

        /// <summary>Returns a model loaded by AddWorld, by its name in WorldSettings.ModelSettings.loadedModels.</summary>
        Model GetModel(string name);
    }
}
