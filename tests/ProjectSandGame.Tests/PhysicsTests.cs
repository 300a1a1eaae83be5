using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using JigLibX.Physics;
using ProjectSandLibrary.Controls.RenderControl;
using ProjectSandLibrary.Controls.RenderControl.Billboards;
using ProjectSandLibrary.PhysicsObjects;
using ProjectSandGame.Projectiles;
using ProjectSandGame.Units;
using Xunit;

namespace ProjectSandGame.Tests
{
    /// <summary>
    /// One Reactor match, started as the main menu starts it, shared by the physics tests.
    /// </summary>
    public sealed class MatchFixture : IDisposable
    {
        public readonly Driver D;

        public MatchFixture()
        {
            D = new Driver();
            D.HostMatch();
        }

        public void Dispose()
        {
            D.Dispose();
        }
    }

    public class PhysicsTests : IClassFixture<MatchFixture>
    {
        // Where the unit spawns, 0.885 above its resting height on the floor (y = -1 plus the ball's radius).
        private static readonly Vector3 Spawn = new Vector3(0, 0, 2.5f);

        private readonly Driver d;
        private readonly ThisMachinePlayerUnit unit;
        private readonly ICamera camera;

        public PhysicsTests(MatchFixture match)
        {
            d = match.D;
            unit = (ThisMachinePlayerUnit)d.Game.RendererState.Units[0];
            camera = (ICamera)d.Game.Services.GetService(typeof(ICamera));

            // Back to the spawn point, looking level along -z, shots gone; gravity brings it down.
            d.Release(Keys.W, Keys.Space);
            d.MouseTo(d.Game.Window.ClientBounds.Width / 2, d.Game.Window.ClientBounds.Height / 2);
            PhysicsSystem.CurrentPhysicsSystem.Gravity = new Vector3(0, -9.81f, 0);
            Assert.True(d.Until(() => Shots.All(s => s == null)));
            camera.Target = camera.Position + Vector3.Forward;
            camera.UpdateNewValues();
            Ball.Body.MoveTo(Spawn, Matrix.Identity);
            Assert.True(d.Until(() => unit.Position.Y < -0.8f && Ball.Body.Velocity.Length() < 0.01f));
            d.Frames(30);
        }

        private T Field<T>(string name)
        {
            return (T)typeof(PlayerUnit).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(unit);
        }

        private ProjectileObject[] Shots { get { return Field<ProjectileObject[]>("projectiles"); } }

        private SphereObject Ball { get { return Field<SphereObject>("sphereObject"); } }

        private float Elevation { get { return MathHelper.ToDegrees((float)Math.Asin(camera.Direction.Y)); } }

        [Fact]
        public void HoldingWRollsTheUnitForwardWhileGravityKeepsItOnTheFloor()
        {
            Vector3 start = unit.Position, forward = unit.Direction;
            Assert.InRange(start.Y, -0.89f, -0.88f);
            float lowest = start.Y, highest = start.Y;

            d.Hold(Keys.W);
            Assert.True(d.Until(() =>
            {
                lowest = Math.Min(lowest, unit.Position.Y);
                highest = Math.Max(highest, unit.Position.Y);
                return Vector3.Dot(unit.Position - start, forward) > 1.5f;
            }));
            d.Release(Keys.W);

            Assert.InRange(lowest, -0.9f, -0.87f);
            Assert.InRange(highest, -0.9f, -0.87f);
        }

        /// <summary>
        /// The world is held still (the 3D view hidden) while the unit steps back between six
        /// clicks: five shots from the two muzzles in turn, the sixth finds no slot. Then they fly
        /// along -z and each one that lands on the far wall frees its slot and leaves an explosion.
        /// </summary>
        [Fact]
        public void ClicksFireFromTheMuzzlesInTurnAtMostFiveAndLandingShotsExplode()
        {
            IBillboardsManager billboards = (IBillboardsManager)d.Game.Services.GetService(typeof(IBillboardsManager));
            I3DRender renderer = (I3DRender)d.Game.Services.GetService(typeof(I3DRender));
            ProjectileObject[] shots = Shots;
            int explosions = billboards.Count;
            Matrix orientation = Field<Matrix>("orientationMatrix");
            Driver.Controls(d.Game.RendererState.Value)[0].Hide(0);

            for (int i = 0; i < 6; i++)
            {
                Vector3 at = unit.Position;
                d.Press();
                d.Lift();
                if (i < 5)
                {
                    Vector3 offset = shots[i].Position - at;
                    Assert.InRange(Vector3.Dot(offset, orientation.Right), i % 2 == 0 ? -0.17f : 0.15f, i % 2 == 0 ? -0.15f : 0.17f);
                    Assert.InRange(Vector3.Dot(offset, orientation.Backward), 0.16f, 0.18f);
                }
                Ball.Body.MoveTo(at - unit.Direction * 0.5f, Matrix.Identity);
            }

            ProjectileObject[] fired = shots.ToArray();
            Assert.All(fired, Assert.NotNull);
            Assert.Equal(fired, renderer.PhysicsObjects.Skip(2).Take(5));
            Assert.Equal(LastFired.NormalRight, unit.LastFiredProjectile);

            Driver.Controls(d.Game.RendererState.Value)[0].Show(0);
            Assert.True(d.Until(() => shots.All(s => s == null)));
            Assert.All(renderer.PhysicsObjects.Skip(2).Take(5), Assert.Null);
            Assert.All(fired, s => Assert.InRange(s.Position.Z, -10f, -9.5f));
            Assert.Equal(explosions + 5, billboards.Count);
        }

        /// <summary>
        /// Without gravity the unit rests where it is put: against an edge of the tubes' curved skin,
        /// whose contact normal there points away from the tube's axis; the unit's up turns to it.
        /// </summary>
        [Fact]
        public void TouchingTheTubesTurnsTheUnitsUpToTheContactNormal()
        {
            d.Tap(Keys.Space);
            Assert.Equal(Vector3.Zero, PhysicsSystem.CurrentPhysicsSystem.Gravity);
            Vector3 normal = new Vector3(-0.382683f, 0.92388f, 0);
            Ball.Body.MoveTo(new Vector3(10, 2, 0) + normal * 3.115f, Matrix.Identity);

            Assert.True(d.Until(() => Vector3.Dot(camera.UpVector, normal) > 0.999f));
            d.Frames(30);
            Assert.True(unit.IsOnCurvedSurface);
            Assert.True(Vector3.Dot(camera.UpVector, normal) > 0.999f);
        }

        /// <summary>
        /// The camera sits 0.8 behind and 0.2 above the unit, unless a wall is in between; the
        /// unit's own bodies never count.
        /// </summary>
        [Fact]
        public void TheCameraStaysInFrontOfTheWallBehindTheUnit()
        {
            Assert.InRange(Vector3.Distance(camera.Position, unit.Position), 0.82f, 0.83f);

            Ball.Body.MoveTo(new Vector3(0, -0.885f, 9.6f), Matrix.Identity);
            d.Frames(2);

            Assert.InRange(camera.Position.Z, 9.8f, 10f);
        }

        [Fact]
        public void ThePitchStaysBetweenMinus69And89Degrees()
        {
            Point centre = new Point(d.Game.Window.ClientBounds.Width / 2, d.Game.Window.ClientBounds.Height / 2);
            d.MouseTo(centre.X, centre.Y - 60);
            Assert.True(d.Until(() => Elevation > 88f));
            d.Frames(10);
            Assert.InRange(Elevation, 88f, 89.1f);
            Assert.True(camera.Direction.Z < 0);

            d.MouseTo(centre.X, centre.Y + 60);
            Assert.True(d.Until(() => Elevation < -68f));
            d.Frames(10);
            Assert.InRange(Elevation, -69.1f, -68f);
            Assert.True(camera.Direction.Z < 0);
        }
    }
}
