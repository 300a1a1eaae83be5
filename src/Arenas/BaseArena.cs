/*
 * Holds the arena base class and the Reactor arena. The base constructor gets the renderer from
 * the game's services and creates a content manager and a random generator. It seeds
 * NonStaticObjectsProperties with the renderer's light direction and throws when a requested game
 * type is not in GameTypes. Reactor asks for Deathmatch only. Its constructor then fills the
 * protected fields the base leaves empty: collision objects, the renderer index of its visible
 * model with per-mesh shading, and spawn points. The base constructor runs first, so renderer is
 * set before Reactor uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using ProjectSandLibrary.Controls.RenderControl;
using ProjectSandLibrary.Models;
using ProjectSandLibrary.PhysicsObjects;

namespace ProjectSandGame.Arenas
{
    public abstract class BaseArena : IBaseArena
    {
        protected I3DRender renderer;
        protected string[] gameTypes;
        protected ContentManager loader;
        protected PhysicsObjectPrimitive[] physicsObjects;
        protected Vector3[] spawnPoints;
        protected Random rnd;
        protected int modelIndex;
        private List<object> nonStaticObjectsProperties;

        /// <summary>
        /// The base constructor puts the light direction in first, so index 0 holds it unless a
        /// caller replaces the whole list through the setter.
        /// </summary>
        public List<object> NonStaticObjectsProperties
        {
            get { return nonStaticObjectsProperties; }
            set { this.nonStaticObjectsProperties = value; }
        }

        /// <summary>
        /// Each game type an arena passes to the base constructor must equal one of these strings
        /// exactly, because Contains uses default string equality.
        /// </summary>
        public static string[] GameTypes = { "Deathmatch", 
                                             "Capture the Flag"};

        public static string[] ArenaNames = { "Reactor" };

        public BaseArena(Game game, string[] gameTypes)
        {
            renderer = (I3DRender)game.Services.GetService(typeof(I3DRender));
            loader = new ContentManager(game.Services);
            this.gameTypes = gameTypes;
            rnd = new Random();

            NonStaticObjectsProperties = new List<object>();
            NonStaticObjectsProperties.Add(renderer.WorldSettings.LightSettings.lightDirection);

            for (int i = 0; i < gameTypes.Length; i++)
                if (!GameTypes.Contains(gameTypes[i]))
                    throw new Exception("Game type does not exist");
        }

        #region IBaseArena Members

        public abstract void Update(GameTime gameTime);

        #endregion
    }

    public class Reactor : BaseArena
    {
        public Reactor(Game game)
            : base(game, new string[] { "Deathmatch" })
        {
            //Create collision objects
            physicsObjects = new PhysicsObjectPrimitive[2];
            Model collisionSkin = game.Content.Load<Model>(@"Models\StaticModels\Reactor\ReactorCollisionSkin");
            // Both collision objects sit at the origin with identity rotation and unit scale,
            // matching the visible Reactor model, which is also added at the origin with scale 1.
            physicsObjects[0] = new ModelObject(Vector3.Zero, Matrix.Identity, new Vector3(1), collisionSkin);
            collisionSkin = game.Content.Load<Model>(@"Models\StaticModels\Reactor\TubesCollisionSkin");
            physicsObjects[1] = new ModelObject(Vector3.Zero, Matrix.Identity, new Vector3(1), collisionSkin, "modelObject_Curved");

            //Create the specific shadings
            modelIndex = renderer.AddStaticObjectAndGetIndex("Reactor", Vector3.Zero, Matrix.Identity, 1);
            Model model = renderer.GetModel("Reactor");
            // Shading is matched by mesh name, and index i in MeshesShadingTypes and
            // AdditiveBlendingFactor follows the model's mesh order. Meshes with other names keep
            // whatever the renderer gave them.
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                switch (model.Meshes[i].Name)
                {
                    case "mesh_SpaceShield":
                        renderer.StaticObjects[modelIndex].MeshesShadingTypes[i] = ShadingType.AdditiveBlending_PointStar;
                        renderer.StaticObjects[modelIndex].AdditiveBlendingFactor[i] = 2f;
                        break;
                    case "mesh_ReactorShield":
                        renderer.StaticObjects[modelIndex].MeshesShadingTypes[i] = ShadingType.AdditiveBlending_PointStar;
                        renderer.StaticObjects[modelIndex].AdditiveBlendingFactor[i] = 4f;
                        break;
                    case "mesh_Shadows":
                        renderer.StaticObjects[modelIndex].MeshesShadingTypes[i] = ShadingType.Lambert;
                        break;
                    case "mesh_Tube":
                        renderer.StaticObjects[modelIndex].MeshesShadingTypes[i] = ShadingType.Phong;
                        break;
                    case "mesh_Box01":
                        renderer.StaticObjects[modelIndex].MeshesShadingTypes[i] = ShadingType.Phong;
                        break;
                }
            }

            //Create the spawning points
            Model spawnModel = game.Content.Load<Model>(@"Models\StaticModels\Reactor\ReactorSpawnPoints");
            // Gives one spawn point per mesh of the marker model: the origin moved by the absolute
            // transform of that mesh's parent bone. A mesh whose bone sits at (3, 0, 5) yields the
            // spawn point (3, 0, 5).
            spawnPoints = new Vector3[spawnModel.Meshes.Count];
            // CopyAbsoluteBoneTransformsTo needs one slot per bone and fills each with that bone's
            // transform combined with all of its parents.
            Matrix[] transforms = new Matrix[spawnModel.Bones.Count];
            spawnModel.CopyAbsoluteBoneTransformsTo(transforms);
            for (int i = 0; i < spawnModel.Meshes.Count; i++)
            {
                spawnPoints[i] = Vector3.Transform(Vector3.Zero, transforms[spawnModel.Meshes[i].ParentBone.Index]);
            }
            loader.Unload();
        }

        public override void Update(GameTime gameTime)
        {
        }
    }
}
