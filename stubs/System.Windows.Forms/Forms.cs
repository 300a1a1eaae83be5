// Stand-in for the few WinForms pieces the game calls (System.Windows.Forms is not part of .NET on
// Linux, and the game runs on .NET for MonoGame): MessageBox.Show writes to standard error, the
// cursor goes through MonoGame's mouse cursor and the screen's working area is the display mode.
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace System.Windows.Forms
{
    /// <summary>
    /// Shows a message as a line of standard error.
    /// </summary>
    public static class MessageBox
    {
        public static void Show(string text)
        {
            Show(text, string.Empty);
        }

        public static void Show(string text, string caption)
        {
            Console.Error.WriteLine(string.IsNullOrEmpty(caption) ? text : caption + ": " + text);
        }
    }

    /// <summary>
    /// A mouse cursor shape.
    /// </summary>
    public sealed class Cursor
    {
        private static Cursor current;

        internal Cursor(MouseCursor mouseCursor)
        {
            MouseCursor = mouseCursor;
        }

        internal MouseCursor MouseCursor { get; private set; }

        /// <summary>
        /// The cursor shown over the game window.
        /// </summary>
        public static Cursor Current
        {
            get { return current ?? Cursors.Arrow; }
            set
            {
                current = value;
                Mouse.SetCursor(value.MouseCursor);
            }
        }
    }

    /// <summary>
    /// The cursor shapes the game uses.
    /// </summary>
    public static class Cursors
    {
        private static Cursor arrow, iBeam;

        public static Cursor Arrow { get { return arrow ?? (arrow = new Cursor(MouseCursor.Arrow)); } }

        public static Cursor IBeam { get { return iBeam ?? (iBeam = new Cursor(MouseCursor.IBeam)); } }
    }

    /// <summary>
    /// The primary display.
    /// </summary>
    public sealed class Screen
    {
        public static Screen PrimaryScreen { get { return new Screen(); } }

        /// <summary>
        /// The size of the current display mode.
        /// </summary>
        public Drawing.Rectangle WorkingArea
        {
            get
            {
                DisplayMode mode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
                return new Drawing.Rectangle(0, 0, mode.Width, mode.Height);
            }
        }
    }
}
