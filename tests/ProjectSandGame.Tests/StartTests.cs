/*
 * Each test starts the game through a Driver and checks the first screen: the main menu over a
 * visible renderer, the window title, the Connect label, a loaded menu texture and the renderer's
 * control 1 fading in. The second test opens the Connect menu and then resizes the window through
 * reflection into MonoGame's SDL window. It checks the saved size, the back buffer and the return
 * to the main menu, then starts a second Driver that must open at the saved size.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using ProjectSandGame.Controls;
using Xunit;

namespace ProjectSandGame.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMainMenuOverTheRenderer()
        {
            using (var d = new Driver())
            {
                Assert.Equal("ProjectSandGame v0.0.0", d.Game.Window.Title);
                Assert.Same(d.Game.MainMenuState.Value, d.Manager.State);
                Assert.True(d.Game.RendererState.Value.Visible);
                Assert.Equal("Connect", ((Label)Driver.Controls(d.Game.MainMenuState.Value)[5]).Text);
                Assert.Contains("MainMenuPicture-768x1280", d.Game.guiTextures.Keys);
                Assert.True(d.Until(() => Driver.Controls(d.Game.RendererState.Value)[1].Opacity > 0.5f));
            }
        }

        /// <summary>
        /// The user drags the window's height: the handler keeps the ratio, resets the device,
        /// closes the open Connect panel and saves the size that the next start opens at.
        /// </summary>
        [Fact]
        public void ResizingKeepsTheRatioAndTheNextStartOpensAtTheSavedSize()
        {
            using (var d = new Driver())
            {
                d.Click(Driver.Controls(d.Game.MainMenuState.Value)[0]);
                Assert.True(d.Until(() => d.Manager.State == d.Game.ConnectMenuState.Value));

                Resize(d.Game, 1024, 700);

                // Only the height of 700 counts: 700 × 16 / 9 = 1244.4, so the width becomes 1244
                // and the requested 1024 is dropped; the settings, the back buffer and the saved
                // file all carry 1244.
                Assert.Equal(new Point(1244, 700), new Point(Settings.WindowWidth, Settings.WindowHeight));
                Assert.Equal(1244, d.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Contains("WindowWidth=1244", File.ReadAllText(Settings.FileName));
                Assert.True(d.Until(() => d.Manager.State == d.Game.MainMenuState.Value));
            }
            // With keepSettings: true the second Driver starts from the settings file written
            // above, which the size checks below depend on.
            using (var d = new Driver(keepSettings: true))
            {
                Assert.Equal(700, d.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                Assert.Equal(1244, d.Game.Window.ClientBounds.Width);
            }
        }

        /// <summary>
        /// Resizes the window and lets MonoGame report it as the window system would.
        /// </summary>
        private static void Resize(Game game, int width, int height)
        {
            // Sdl+Window is the reflection name of the nested Window type inside MonoGame's
            // internal Sdl class; its static SetSize field holds a delegate that sets the native
            // window size.
            Type sdlWindow = typeof(Game).Assembly.GetType("Sdl+Window");
            ((Delegate)sdlWindow.GetField("SetSize").GetValue(null)).DynamicInvoke(game.Window.Handle, width, height);
            // ClientResize, found on the window's runtime type, gets the same width and height, so
            // the game sees the new size just set on the native window.
            game.Window.GetType().GetMethod("ClientResize").Invoke(game.Window, new object[] { width, height });
        }
    }
}
