// Stand-in for the game's 3D renderer, which is not part of the first commit and is not rebuilt:
// a plain forward renderer with BasicEffect lighting, no deferred shading and no motion blur. It
// gives the game what its files call: the world's models, static objects, physics objects and
// billboards drawn into a render target shown in the control's rectangle.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Physics;
using ProjectSandLibrary.Controls.RenderControl.Billboards;
using ProjectSandLibrary.Models;
using ProjectSandLibrary.PhysicsObjects;

namespace ProjectSandLibrary.Controls.RenderControl
{
    /// <summary>
    /// Full-screen control that steps the physics and draws the 3D world; registers itself as the
    /// I3DRender service with an ICamera and an IBillboardsManager service.
    /// </summary>
    public class _3DRender : Control, I3DRender
    {
        #region fields
        private RenderTarget2D renderTarget;
        private Camera camera;
        private BillboardsManager billboards;
        private Dictionary<string, Model> models;
        private Matrix[] boneTransforms;
        private static readonly Color clearColor = new Color(10, 10, 20);
        #endregion

        #region properties
        /// <summary>Kept from the settings; the stand-in always renders forward.</summary>
        public bool UseFullDeferredShading { get; set; }

        /// <summary>What the world is built from, and whether it is built.</summary>
        public WorldSettings WorldSettings { get; private set; }

        /// <summary>Placed model instances, indexed by AddStaticObjectAndGetIndex's result.</summary>
        public List<StaticObject> StaticObjects { get; private set; }

        /// <summary>Physics objects drawn each frame (7 slots); null slots are skipped.</summary>
        public PhysicsObjectPrimitive[] PhysicsObjects { get; private set; }
        #endregion

        /// <summary>
        /// Creates the renderer with a width x height render target and registers the services.
        /// </summary>
        public _3DRender(Game game, int width, int height)
            : base(game, Vector2.Zero, Vector2.One, ControlType.Picture, ControlShape.Rectangle)
        {
            renderTarget = new RenderTarget2D(game.GraphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.Depth24);
            camera = new Camera();
            billboards = new BillboardsManager(game, camera);
            WorldSettings = new WorldSettings();
            StaticObjects = new List<StaticObject>();
            PhysicsObjects = new PhysicsObjectPrimitive[7];
            models = new Dictionary<string, Model>();
            boneTransforms = new Matrix[0];

            game.Services.AddService(typeof(I3DRender), this);
            game.Services.AddService(typeof(ICamera), camera);
            game.Services.AddService(typeof(IBillboardsManager), billboards);
        }

        #region world
        /// <summary>
        /// Builds the world: a new physics system, the models named in WorldSettings, the primitive
        /// models of the physics objects; then sets WorldSettings.IsLoaded. Runs on a loading thread.
        /// </summary>
        public void AddWorld()
        {
            // The new system becomes PhysicsSystem.CurrentPhysicsSystem.
            new PhysicsSystem();
            foreach (string name in WorldSettings.ModelSettings.loadedModels)
            {
                string staticPath = "Models/StaticModels/" + name + "/" + name;
                bool isStatic = File.Exists(Path.Combine(AppContext.BaseDirectory, Game.Content.RootDirectory, staticPath + ".xnb"));
                models[name] = Game.Content.Load<Model>(isStatic ? staticPath : "Models/" + name);
            }
            PhysicsObjectPrimitive.boxModel = Game.Content.Load<Model>("Models/Primitives/Box");
            PhysicsObjectPrimitive.sphereModel = Game.Content.Load<Model>("Models/Primitives/Sphere");
            PhysicsObjectPrimitive.camera = camera;
            WorldSettings.IsLoaded = true;
        }

        /// <summary>
        /// Places the loaded model of that name in the world and returns its index in StaticObjects.
        /// </summary>
        public int AddStaticObjectAndGetIndex(string name, Vector3 position, Matrix orientation, float scale)
        {
            StaticObjects.Add(new StaticObject(GetModel(name), position, orientation, scale));
            return StaticObjects.Count - 1;
        }

        /// <summary>
        /// Returns a model loaded by AddWorld, by its name in WorldSettings.ModelSettings.loadedModels.
        /// </summary>
        public Model GetModel(string name)
        {
            return models[name];
        }
        #endregion

        #region Update & Draw
        /// <summary>
        /// Steps the physics and the billboards once the world is loaded and shown.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The loading thread still adds the units' and arena's bodies after IsLoaded; the view is
            // shown (Opacity above 0) only once they are all in, so the world runs from then on.
            if (WorldSettings.IsLoaded && Opacity > 0)
            {
                PhysicsSystem.CurrentPhysicsSystem.Integrate((float)gameTime.ElapsedGameTime.TotalSeconds);
                billboards.Update(gameTime);
            }
        }

        /// <summary>
        /// Draws the world into the render target and that into the control's rectangle at its opacity.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!WorldSettings.IsLoaded)
                return;

            GraphicsDevice device = Game.GraphicsDevice;
            device.SetRenderTarget(renderTarget);
            device.Clear(clearColor);
            device.DepthStencilState = DepthStencilState.Default;
            device.BlendState = BlendState.Opaque;
            device.RasterizerState = RasterizerState.CullCounterClockwise;
            device.SamplerStates[0] = SamplerState.LinearWrap;

            // Opaque meshes first, then the additive ones over them without writing depth.
            foreach (StaticObject staticObject in StaticObjects)
                DrawStaticObject(staticObject, false);
            device.BlendState = BlendState.Additive;
            device.DepthStencilState = DepthStencilState.DepthRead;
            foreach (StaticObject staticObject in StaticObjects)
                DrawStaticObject(staticObject, true);

            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullCounterClockwise;
            foreach (PhysicsObjectPrimitive physicsObject in PhysicsObjects)
                if (physicsObject != null)
                    physicsObject.Draw();

            billboards.Draw();

            device.SetRenderTarget(null);
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullCounterClockwise;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            spriteBatch.Draw(renderTarget, tempSpace, Color.White * Opacity);
            spriteBatch.End();

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Draws either the additive or the other meshes of a static object with the model's own
        /// BasicEffects.
        /// </summary>
        private void DrawStaticObject(StaticObject staticObject, bool additive)
        {
            Model model = staticObject.Model;
            if (boneTransforms.Length < model.Bones.Count)
                boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
            Matrix objectWorld = Matrix.CreateScale(staticObject.Scale) * staticObject.Orientation *
                Matrix.CreateTranslation(staticObject.Position);

            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ShadingType shading = staticObject.MeshesShadingTypes[i];
                if ((shading == ShadingType.AdditiveBlending_PointStar) != additive)
                    continue;
                ModelMesh mesh = model.Meshes[i];
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = boneTransforms[mesh.ParentBone.Index] * staticObject.MeshTransformations[i] * objectWorld;
                    effect.View = camera.View;
                    effect.Projection = camera.Projection;
                    effect.EnableDefaultLighting();
                    effect.DirectionalLight0.Direction = Vector3.Normalize(WorldSettings.LightSettings.lightDirection);
                    effect.PreferPerPixelLighting = shading == ShadingType.Phong;
                    if (shading != ShadingType.Phong)
                    {
                        effect.DirectionalLight0.SpecularColor = Vector3.Zero;
                        effect.DirectionalLight1.SpecularColor = Vector3.Zero;
                        effect.DirectionalLight2.SpecularColor = Vector3.Zero;
                    }
                    // An additive mesh glows: unlit, its colour scaled by its factor.
                    effect.LightingEnabled = !additive;
                }
                if (additive)
                {
                    Vector3[] colours = new Vector3[mesh.Effects.Count];
                    for (int e = 0; e < colours.Length; e++)
                    {
                        BasicEffect effect = (BasicEffect)mesh.Effects[e];
                        colours[e] = effect.DiffuseColor;
                        effect.DiffuseColor = colours[e] * staticObject.AdditiveBlendingFactor[i];
                    }
                    mesh.Draw();
                    for (int e = 0; e < colours.Length; e++)
                        ((BasicEffect)mesh.Effects[e]).DiffuseColor = colours[e];
                }
                else
                    mesh.Draw();
            }
        }
        #endregion
    }
}
