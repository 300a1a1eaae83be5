/*
 * Each test starts its own Driver and hosts a match, then checks the renderer state that results.
 * Hosting leaves one unit, fades the 3D view in and loads its static objects. Escape opens the
 * main menu and Tab opens the leaderboard, each taking the mouse out of its fixed mode until the
 * renderer state is back.
 */
using System;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;
using ProjectSandLibrary.Controls.RenderControl;
using Xunit;

namespace ProjectSandGame.Tests
{
    /// <summary>
    /// Issue 6: loading a match into the renderer state, and the menus over a running match.
    /// </summary>
    public class RendererTests
    {
        [Fact]
        public void HostingLoadsTheArenaAndFadesTheViewIn()
        {
            using (var d = new Driver())
            {
                d.HostMatch();
                Control[] c = Driver.Controls(d.Game.RendererState.Value);
                Assert.Single(d.Game.RendererState.Units);
                // The 3D view fades in while the splash and the loading circle fade out.
                Assert.True(d.Until(() => c[0].Opacity == 1 && c[1].Opacity == 0 && c[2].Opacity == 0));
                // The cast needs control 0 of the renderer state to be the 3D view, and after
                // hosting it holds exactly two static objects.
                Assert.Equal(2, ((_3DRender)c[0]).StaticObjects.Count);
            }
        }

        [Fact]
        public void EscapeAndTabOpenMenusOverTheMatchAndReleaseTheMouse()
        {
            using (var d = new Driver())
            {
                d.HostMatch();
                GameState renderer = d.Game.RendererState.Value;
                Assert.True(d.Input.FixateMouse);

                d.Tap(Keys.Escape);
                Assert.Equal(d.Game.MainMenuState.Value, d.Manager.State);
                Assert.False(d.Input.FixateMouse);
                // After 30 frames a second Escape closes the menu; the return is awaited with
                // Until rather than checked at once, as the opening was.
                d.Frames(30);
                d.Tap(Keys.Escape);
                Assert.True(d.Until(() => d.Manager.State == renderer));
                Assert.True(d.Input.FixateMouse);

                d.Tap(Keys.Tab);
                Assert.Equal(d.Game.LeaderboardMenuState.Value, d.Manager.State);
                Assert.False(d.Input.FixateMouse);
                d.Frames(30);
                // A click near the top-left corner, at (5, 5), closes the leaderboard, as the wait
                // for the renderer state below shows.
                d.Click(5, 5);
                Assert.True(d.Until(() => d.Manager.State == renderer));
                Assert.True(d.Input.FixateMouse);
            }
        }
    }
}
