using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectSandLibrary;
using ProjectSandLibrary.Controls;
using ProjectSandLibrary.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProjectSandGame.Tests
{
    /// <summary>
    /// Starts the game as Program does (under Xvfb) and steps it frame by frame, feeding the input
    /// handler the keyboard and mouse states a test sets.
    /// </summary>
    public sealed class Driver : IDisposable
    {
        public readonly ProjectSandGame Game;
        public readonly InputHandler Input;
        private Keys[] keys = new Keys[0];
        private int mouseX, mouseY, wheel;
        private ButtonState left = ButtonState.Released;
        private TimeSpan total;
        private readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        private static readonly MethodInfo threadingRun = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
            .GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);

        public Driver(bool keepSettings = false)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (!keepSettings && File.Exists(Settings.FileName))
                File.Delete(Settings.FileName);
            Game = new ProjectSandGame();
            Game.IsFixedTimeStep = false;
            Game.RunOneFrame();
            Input = Game.Components.OfType<InputHandler>().Single();
            Game.Components.Remove(Input);
            MouseTo(Game.Window.ClientBounds.Width / 2, Game.Window.ClientBounds.Height / 2);
            Frames(2);
        }

        public GameStateManager Manager
        {
            get { return (GameStateManager)typeof(ProjectSandGame).GetField("gameManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
        }

        public static Control[] Controls(GameState state)
        {
            return (Control[])typeof(GameState).GetField("controls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(state);
        }

        /// <summary>
        /// Runs n frames with the input as it stands.
        /// </summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                // At most 60 frames a second, so the game's own clock moves as the fed input's.
                System.Threading.Thread.Sleep(Math.Max(0, 16 - (int)clock.ElapsedMilliseconds));
                clock.Restart();
                TimeSpan step = TimeSpan.FromSeconds(1 / 60.0);
                total += step;
                Input.Update(new GameTime(total, step), new KeyboardState(keys),
                    new MouseState(mouseX, mouseY, wheel, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
                Game.RunOneFrame();
                // Run's loop also runs what the loader thread queued for the game thread.
                threadingRun.Invoke(null, null);
            }
        }

        /// <summary>
        /// Runs frames until the condition holds; false when it never does.
        /// </summary>
        public bool Until(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
                Frames(1);
            return condition();
        }

        public void Hold(params Keys[] held) { keys = keys.Union(held).ToArray(); }

        public void Release(params Keys[] released) { keys = keys.Except(released).ToArray(); }

        /// <summary>
        /// Presses the keys for one frame and releases them for the next.
        /// </summary>
        public void Tap(params Keys[] tapped)
        {
            Hold(tapped);
            Frames(1);
            Release(tapped);
            Frames(1);
        }

        /// <summary>
        /// Types plain lower-case letters, digits and spaces one key at a time.
        /// </summary>
        public void Type(string text)
        {
            foreach (char c in text)
                Tap(c == ' ' ? Keys.Space : char.IsDigit(c) ? Keys.D0 + (c - '0') : Keys.A + (char.ToUpper(c) - 'A'));
        }

        public void MouseTo(int x, int y) { mouseX = x; mouseY = y; }

        public void MouseTo(Control control) { MouseTo(control.TempSpace.Center.X, control.TempSpace.Center.Y); }

        public void Wheel(int delta) { wheel += delta; }

        public void Press() { left = ButtonState.Pressed; Frames(1); }

        public void Lift() { left = ButtonState.Released; Frames(1); }

        /// <summary>
        /// Presses over the control (or the point) for one frame and releases the next.
        /// </summary>
        public void Click(Control control) { MouseTo(control); Frames(1); Press(); Lift(); }

        public void Click(int x, int y) { MouseTo(x, y); Frames(1); Press(); Lift(); }

        /// <summary>
        /// The state's fade, 0 to 1.
        /// </summary>
        public static float Fade(GameState state)
        {
            object fade = typeof(GameState).GetProperty("AnimationProperties", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(state);
            return ((AnimationProperties)fade).AnimationFraction;
        }

        /// <summary>
        /// Waits until the state is on top and faded in, plus a frame: the main menu places its
        /// controls from the fade before advancing it.
        /// </summary>
        public void Settle(IGameState state)
        {
            Assert.True(Until(() => Manager.State == state.Value && Fade(state.Value) == 1));
            Frames(1);
        }

        /// <summary>
        /// Connects as "host", hosts the first arena as a user does, and waits until the match is
        /// loaded and its view faded in, with the mouse at the window centre.
        /// </summary>
        public void HostMatch()
        {
            Control[] main = Controls(Game.MainMenuState.Value);
            Settle(Game.MainMenuState);
            Click(main[0]);
            Settle(Game.ConnectMenuState);
            Click(Controls(Game.ConnectMenuState.Value)[2]);
            Type("host");
            Click(Controls(Game.ConnectMenuState.Value)[6]);
            Settle(Game.MainMenuState);
            Click(main[1]);
            Settle(Game.DropdownMenuState);
            Tap(Keys.Down);
            Tap(Keys.Down);
            Tap(Keys.Enter);
            Settle(Game.MainMenuState);
            Click(main[2]);
            Settle(Game.HostGameMenuState);
            Click(Controls(Game.HostGameMenuState.Value)[5]);
            MouseTo(Game.Window.ClientBounds.Width / 2, Game.Window.ClientBounds.Height / 2);
            GameState renderer = Game.RendererState.Value;
            Assert.True(Until(() => Manager.State == renderer && Controls(renderer)[0].Opacity == 1, 1200));
            var loader = (System.Threading.Thread)renderer.GetType().GetField("loader", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(renderer);
            Assert.False(loader.IsAlive);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
