/*
 * Drives the locally controlled player unit: keys become movement forces and mouse motion becomes
 * yaw and pitch, which the next Update turns into a facing direction around the ground normal.
 * Update then places a third-person camera and the drawn meshes. The ground normal follows contact
 * with skins named "_Curved", otherwise the opposite of gravity, and blends toward a new value
 * over time. Yaw and pitch set in InputUpdate are used by CameraUpdate and then reset to zero by
 * Update. Left clicks fire projectiles into free slots, and a projectile collision frees its slot
 * and spawns an explosion billboard.
 */
using System;
using System.Linq;
using ProjectSandLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using JigLibX.Physics;
using JigLibX.Collision;
using ProjectSandLibrary.PhysicsObjects;
using ProjectSandGame.Projectiles;
using JigLibX.Geometry;

namespace ProjectSandGame.Units
{
	public class ThisMachinePlayerUnit : PlayerUnit
	{
		#region Fields
		
		Vector3 currentGroundNormal, previousGroundNormal;
		float   currentLerpAmount;
		float   maxChangeTime;
		float   changeFactor;
		bool    striveToLeft;
		
		float dist;
		
		CollisionSkin skin;
		Vector3 normal;
		
		CameraSkinPredicate pred;
		Segment seg;
		
		Texture2D aimTexture;
		
		float cameraYaw;
		float cameraPitch;
		float currentVerticalDegrees;
		
		#endregion
		
		#region Constructor
		
		public ThisMachinePlayerUnit(Microsoft.Xna.Framework.Game game)
			: base(game)
		{
			renderer.StaticObjects[objectIndex].ApplyMotionBlur = false;
			
			// Starts with the ground normal opposite to gravity and nothing to blend, so the first
			// frames keep that up direction.
			groundNormal = previousGroundNormal = currentGroundNormal = -Vector3.Normalize(PhysicsSystem.CurrentPhysicsSystem.Gravity);
			currentLerpAmount = 0;
			
			changeFactor = 1;
			maxChangeTime = 1f;
			
			striveToLeft = true;
			
			cameraYaw = cameraPitch = 0;
			currentVerticalDegrees = 0;
			
			// The camera ray must ignore the unit's own body and ball, or it would hit them and
			// pull the camera into the player.
			pred = new CameraSkinPredicate(new Body[] { playerUnitObject.Body, sphereObject.Body });
			
			aimTexture = game.Content.Load<Texture2D>("Textures\\Extra\\Aim");
		}
		
		#endregion
		
		#region Update & DrawGUI	
		
		public override void Update (GameTime gameTime)
		{
			// With zero gravity and no curved contact, UpdateGroundNormal keeps the current
			// normal, so the unit holds its last up direction.
			if (input.WasPressed(Keys.Space))
				PhysicsSystem.CurrentPhysicsSystem.Gravity = Vector3.Zero;
				
			CameraUpdate(gameTime);
			// Yaw and pitch are per-frame deltas, so they are cleared after use; if they were
			// kept, the camera would keep turning with no mouse motion.
			cameraYaw = cameraPitch = 0;
			
			base.Update (gameTime);
		}
		
		public override void DrawGUI (GameTime gameTime, SpriteBatch spriteBatch, PresentationParameters presentationParameters)
		{
			int aimWidth = (int)(presentationParameters.BackBufferWidth * 0.08f);
			// On a 1280-wide back buffer the crosshair is 102 px wide; it is drawn 5% of the
			// height below the screen centre.
			int aimHeight = (int)(presentationParameters.BackBufferHeight * 0.08f * Settings.AspectRatio);
			int aimYOffset = (int)(presentationParameters.BackBufferHeight * 0.05f);
			
			spriteBatch.Begin (SpriteSortMode.Immediate, BlendState.Additive);
			
			spriteBatch.Draw(aimTexture, new Rectangle (presentationParameters.BackBufferWidth / 2 - aimWidth / 2,
				presentationParameters.BackBufferHeight / 2 - aimHeight / 2 + aimYOffset, aimWidth, aimHeight), Color.Blue);
			
			spriteBatch.End();
			
			base.DrawGUI (gameTime, spriteBatch, presentationParameters);
		}
		
		#endregion
		
		#region Overloaded Methods
		
		public void InputUpdate (GameTime gameTime)
		{
			// Forces are cleared each call so they don't build up; opposite keys cancel each other
			// out.
			physicsController.ClearForces();
			
			if (input.KeyboardState.IsHoldingKey(Keys.W))
				physicsController.AddForce (forward * 10);
			if (input.KeyboardState.IsHoldingKey(Keys.A))
				physicsController.AddForce (left * 10);
			if (input.KeyboardState.IsHoldingKey(Keys.D))
				physicsController.AddForce (right * 10);
			if (input.KeyboardState.IsHoldingKey(Keys.S))
				physicsController.AddForce (backward * 10);
			
			// Fires only on the frame the button goes down, not while it is held.
			if (input.MouseState.LeftButton == ButtonState.Pressed && input.PreviousMouseState.LeftButton == ButtonState.Released)
				FireProjectile ();
			
			float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
			
			// Each branch works out (previous - current) times elapsed time times SpinRate, so
			// moving the mouse left gives a positive yaw.
			if (input.PreviousMouseState.X    > input.MouseState.X)
				cameraYaw      = (float)Math.Abs (input.PreviousMouseState.X - input.MouseState.X) * elapsedTime * camera.SpinRate;
			
			if (input.PreviousMouseState.X    < input.MouseState.X)
				cameraYaw      = -((float)Math.Abs (input.PreviousMouseState.X - input.MouseState.X) * elapsedTime * camera.SpinRate);
			
			if (input.PreviousMouseState.Y    > input.MouseState.Y)
				cameraPitch = (float)Math.Abs (input.PreviousMouseState.Y - input.MouseState.Y) * elapsedTime * camera.SpinRate;
			
			if (input.PreviousMouseState.Y    < input.MouseState.Y)
				cameraPitch    = -((float)Math.Abs (input.PreviousMouseState.Y - input.MouseState.Y) * elapsedTime * camera.SpinRate);
			
			// Angle between the ground normal and the view direction, shifted so 0 means level
			// with the ground.
			currentVerticalDegrees = MathHelper.ToDegrees((float)Math.Acos(Vector3.Dot(groundNormal, -camera.Direction))) - 90;
			
			float totalPitch = cameraPitch + currentVerticalDegrees;
			// Keeps the total pitch within -69..89 degrees: at 85 degrees with a 10-degree input,
			// the total is 95, and cameraPitch drops to 4.
			if (totalPitch > 89)
				cameraPitch    -= (totalPitch - 89);
			if (totalPitch < -69)
				cameraPitch    -= (totalPitch + 69);
		}
		
		#endregion
		
		#region Private Methods
		
		void CameraUpdate (GameTime gameTime)
		{	
			// Yaw is scaled by the cosine of the vertical angle, so at 60 degrees of pitch the
			// same mouse motion turns half as far.
			Quaternion quat = Quaternion.CreateFromYawPitchRoll(
				MathHelper.ToRadians(cameraYaw * (float)Math.Cos(MathHelper.ToRadians(currentVerticalDegrees))),
				MathHelper.ToRadians(-cameraPitch),
				0);
			
			Matrix transformMat = Matrix.CreateFromQuaternion(quat) * Matrix.CreateWorld(Vector3.Zero, -camera.Direction, groundNormal);
			
			Vector3 dir = Vector3.Normalize(Vector3.Transform (Vector3.Forward, transformMat));

			// Builds the unit's orientation from the new direction with the ground normal as up;
			// Direction is the negative of that direction.
			orientationMatrix = Matrix.CreateWorld(Vector3.Zero, dir, groundNormal);
			Direction = -dir;
			
			UpdateGroundNormal (gameTime);
			UpdateDrawingMeshes (gameTime);
			
			// The camera ray runs from just above the unit to a spot 0.8 along the orientation's
			// forward axis, and the camera looks back along -dir.
			Vector3 p0 = Position + Vector3.Transform((Vector3.Up * 0.14f) + (Vector3.Backward * 0.07f), orientationMatrix);
			Vector3 p1 = Position + Vector3.Transform((Vector3.Up * 0.2f) + (Vector3.Forward * 0.8f), orientationMatrix);
			
			Vector3 p = p1 - p0;
			
			seg = new Segment(p0, p);
	
			if (PhysicsSystem.CurrentPhysicsSystem.CollisionSystem.SegmentIntersect(out dist, out skin, out Vector3 pos, out normal, seg, pred))
			{
				// Only surfaces facing the ray start count. The camera moves to just short of the
				// hit: a hit at 0.5 of the segment puts it at 0.42.
				if (Vector3.Dot (normal, seg.Delta) < 0f)
					camera.Position = p0 + (p * (dist - 0.08f));
				else
					camera.Position = p1;
			}else
				camera.Position = p1;

			camera.Target = camera.Position - dir;
			camera.UpVector = groundNormal;
			camera.UpdateNewValues();
		}
		
		void UpdateGroundNormal(GameTime gameTime)
		{
			Vector3 newGroundNormal = currentGroundNormal;
			
			IsOnCurvedSurface = false;
			
			// Only the first curved contact is used; its direction toward the ball becomes the new
			// up direction.
			if (sphereObject.Body.CollisionSkin.Collisions.Count > 0)
			{
				foreach (CollisionInfo collision in sphereObject.Body.CollisionSkin.Collisions)
				{
					if (collision.SkinInfo.Skin1.name.Contains ("_Curved"))
					{
						newGroundNormal = collision.DirToBody0;
						newGroundNormal.Normalize();

						IsOnCurvedSurface = true;
						
						break;
					}
				}
			}
			
			if (!IsOnCurvedSurface)
			{
				if (PhysicsSystem.CurrentPhysicsSystem.Gravity.Length() > 0f)
					newGroundNormal = -Vector3.Normalize(PhysicsSystem.CurrentPhysicsSystem.Gravity);
			}
			
			if (newGroundNormal != currentGroundNormal)
			{
				// The blend restarts from the normal as it is shown now, not from the old target,
				// so a change in the middle of a blend doesn't jump.
				previousGroundNormal = groundNormal;
				
				// If the new normal turns more than about 143 degrees (dot -0.8), the unit blends
				// first toward its left or right side, so the blend never has to pass through a
				// zero-length vector.
				if (Vector3.Dot (previousGroundNormal, newGroundNormal) > -0.8f)
					currentGroundNormal  = newGroundNormal;
				else
					currentGroundNormal = striveToLeft ? left : right;
				
				// Maps the dot product to a blend-time factor: a 90-degree turn gives 0.5, a
				// near-opposite one 0.9, and small turns stay at the 0.3 minimum.
				changeFactor = (Vector3.Dot (previousGroundNormal, currentGroundNormal) + 1) / 2;
				changeFactor = MathHelper.Clamp (1 - changeFactor, 0.3f, 1);
				
				currentLerpAmount = 0f;
			}else
				striveToLeft = rnd.Next(2) < 1;
			
			float elapsedSeconds = gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
			// At 60 fps with changeFactor 0.5, each frame adds about 0.033, so the blend finishes
			// in about 30 frames.
			float normalChangeAmt = elapsedSeconds / (maxChangeTime * changeFactor);
			currentLerpAmount += normalChangeAmt;
			
			currentLerpAmount = MathHelper.Clamp (currentLerpAmount, 0, 1f);
			groundNormal = Vector3.Lerp(previousGroundNormal, currentGroundNormal, currentLerpAmount);
			groundNormal.Normalize();
		}
		
		void UpdateDrawingMeshes(GameTime gameTime)
		{
			renderer.StaticObjects[objectIndex].Position = Position;

			for (int i = 0; i < renderer.GetModel ("PlayerUnit").Meshes.Count; i++) 
			{
				// Every mesh except the ball follows the facing; the ball uses the sphere body's
				// orientation, so it is seen rolling.
				if (i != ballMeshIndex)
					renderer.StaticObjects[objectIndex].MeshTransformations[i] = orientationMatrix;
				else
					renderer.StaticObjects[objectIndex].MeshTransformations[i] = sphereObject.Body.Orientation;
			}
			
			playerUnitObject.Body.MoveTo (Position, orientationMatrix);
		}
		
		void FireProjectile ()
		{
			int projectileIndex = -1;
			
			// Uses the first free slot; when all slots are taken, the click fires nothing.
			for (int i=0; i<projectiles.Length; i++)
			{
				if (projectiles[i] == null)
				{
					projectileIndex = i;
					break;
				}
			}
			
			if (projectileIndex != -1)
			{
				Vector3 pos = Vector3.Zero;
				
				// Sides take turns; None and NormalLeft both fire from the left offset at -0.16,
				// then the next shot comes from the right.
				switch (LastFiredProjectile)
				{
					case LastFired.None:
					case LastFired.NormalLeft:
						pos = Position + Vector3.Transform(new Vector3(-0.16f, 0f, 0.17f), orientationMatrix);
						LastFiredProjectile = LastFired.NormalRight;
						break;
						
					case LastFired.NormalRight:
						pos = Position + Vector3.Transform(new Vector3(0.16f, 0f, 0.17f), orientationMatrix);
						LastFiredProjectile = LastFired.NormalLeft;
						break;
				}
				
				
				// Renderer physics slot 2 + i mirrors projectile slot i; both are set here and
				// cleared together on collision.
				renderer.PhysicsObjects[2 + projectileIndex] = (projectiles[projectileIndex] =
					new ProjectileObject(projectileIndex, pos, Vector3.Transform(Vector3.Backward*40, orientationMatrix),
					0.01f)
				);
				
				projectiles[projectileIndex].CollisionEvents += OnProjectileCollision;
			}
		}
		
		void OnProjectileCollision (ProjectileCollisionEventArgs e)
		{
			renderer.PhysicsObjects[2 + e.projectileIndex] = null;
			projectiles[e.projectileIndex] = null;
			
			// The explosion is drawn 0.1 units toward the camera from the first contact point.
			billboards.AddBillboardsAndGetIndex (BlendState.Additive, "BlueExplosion_W4_H5", Vector3.Up, e.info.PointInfo[0].Position + (Vector3.Normalize (camera.Position - e.info.PointInfo[0].Position)*0.1f),
			                                     0.3f, false, 0.8f);
		}
		
		#endregion Private Methods
		
		#region Helper Classes
		
		class CameraSkinPredicate : CollisionSkinPredicate1
		{
			Body[] bodies;
			
			public CameraSkinPredicate (Body[] bodies)
			{
				this.bodies = bodies;
			}
			
			/// <summary>
			/// A null skin or one owned by the unit's own bodies is skipped; any other skin can
			/// block the camera ray.
			/// </summary>
			public override bool ConsiderSkin(CollisionSkin skin0)
			{
				if (skin0 != null)
				{
					if (bodies.Contains (skin0.Owner))
						return false;
					else
						return true;
				}else
					return false;
			}
		}
		
		#endregion Helper Classes
	}
}
