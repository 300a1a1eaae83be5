/*
 * Abstract base for a player unit. The constructor gets the renderer, camera, input and billboard
 * services and registers the PlayerUnit model with the renderer. It creates a PlayerUnitObject and
 * a SphereObject at the same spot with the same radius, turns off collisions between them and
 * attaches a PhysicsController to the sphere. Position reads from the sphere. Update hands the
 * other body's collisions to the sphere and advances any fired projectiles. Subclasses extend the
 * virtual Update and DrawGUI.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectSandLibrary.Controls.RenderControl;
using ProjectSandLibrary.Controls.RenderControl.Billboards;
using ProjectSandLibrary.Essentials;
using ProjectSandLibrary.Models;
using ProjectSandLibrary.PhysicsObjects;
using ProjectSandGame.Projectiles;

namespace ProjectSandGame.Units
{
    public abstract class PlayerUnit
    {
        protected I3DRender renderer;
        protected ICamera camera;
        protected IInputHandler input;
        protected IBillboardsManager billboards;
        protected ProjectSandGame ourGame;

        protected PhysicsController physicsController;

        //Position Matrices
        protected Vector3 forward;
        protected Vector3 backward;
        protected Vector3 left;
        protected Vector3 right;
        protected Matrix orientationMatrix;

        protected int ballMeshIndex;
        protected int lensMeshIndex;
        protected int objectIndex;
        protected Vector3 groundNormal;
        protected Random rnd;

        public LastFired LastFiredProjectile { get; protected set; }

        public bool IsOnCurvedSurface { get; protected set; }

        protected PlayerUnitObject playerUnitObject;
        protected SphereObject sphereObject;

        protected ProjectileObject[] projectiles;

        public Vector3 Position
        {
            get { return sphereObject.Position; }
        }
        /// <summary>
        /// Rebuilds the movement axes around groundNormal, which must already be set and not
        /// parallel to the value. right is value × normal and forward is normal × right, so forward
        /// is the value flattened onto the ground plane. With normal (0, 1, 0) and value (1, 1, 0),
        /// right is (0, 0, 1) and forward is (1, 0, 0).
        /// </summary>
        public Vector3 Direction
        { 
            get { return forward; }

            set
            {
                right = Vector3.Normalize(Vector3.Cross(value, groundNormal));
                left = -right;
                forward = Vector3.Normalize(Vector3.Cross(groundNormal, right));
                backward = -forward;
            }
        }

        public PlayerUnit(Game game)
        {
            renderer = (I3DRender)game.Services.GetService(typeof(I3DRender));
            camera = (ICamera)game.Services.GetService(typeof(ICamera));
            input = (IInputHandler)game.Services.GetService(typeof(IInputHandler));
            billboards = (IBillboardsManager)game.Services.GetService(typeof(IBillboardsManager));
            ourGame = (ProjectSandGame)game;
            rnd = new Random();

            LastFiredProjectile = LastFired.None;

            //Create objects
            Vector3 location = Vector3.Backward * 2.5f;
            float ballRadius = 0.115f;
            //Unit's body
            objectIndex = renderer.AddStaticObjectAndGetIndex(
                "PlayerUnit",
                location,
                Matrix.Identity,
                1);
            // Both bodies share the 0.115 radius and the start location. That location is (0, 0,
            // 2.5) because Vector3.Backward is (0, 0, 1), the same place the PlayerUnit model was
            // added.
            playerUnitObject = new PlayerUnitObject(location, ballRadius);
            sphereObject = new SphereObject(location, ballRadius);
            // Five projectile slots. Empty ones stay null, and Update skips them.
            projectiles = new ProjectileObject[5];

            Physics.DisableCollisions(playerUnitObject.Body, sphereObject.Body);
            physicsController = new PhysicsController(sphereObject.Body);

            //Setup the move spinning model
            for (int i = 0; i < renderer.GetModel("PlayerUnit").Meshes.Count; i++)
            {
                // If no mesh has one of these names, the matching index keeps its default of 0.
                if (renderer.GetModel("PlayerUnit").Meshes[i].Name == "mesh_Ball")
                    ballMeshIndex = i;
                else if (renderer.GetModel("PlayerUnit").Meshes[i].Name == "mesh_Lens")
                    lensMeshIndex = i;
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            //Assigns all the collision infos to use the spheres
            if (playerUnitObject.Body.CollisionSkin.Collisions.Count > 0)
                foreach (JigLibX.Collision.CollisionInfo collision in playerUnitObject.Body.CollisionSkin.Collisions)
                    collision.SkinInfo.Skin0.Owner = sphereObject.Body;

            foreach (ProjectileObject projectile in projectiles)
                if (projectile != null)
                    projectile.Update(gameTime);
        }

        public virtual void DrawGUI(GameTime gameTime, SpriteBatch spriteBatch, PresentationParameters presentationParameters)
        {

        }
    }
}
