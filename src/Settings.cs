using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectSandGame
{
    /// <summary>
    /// The game's settings, kept in one plain "Name=value" file beside the game; defaults are used
    /// when the file or a line of it is missing.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The settings file, relative to the working directory.
        /// </summary>
        public static string FileName = "Settings.cfg";

        public static GraphicsProfile GraphicsProfile { get; set; }
        public static int WindowWidth { get; set; }
        public static int WindowHeight { get; set; }
        public static bool fullScreen { get; set; }
        /// <summary>
        /// "?" means no remembered name.
        /// </summary>
        public static string Username { get; set; }
        public static bool UseFullDeferredShading { get; set; }

        /// <summary>
        /// WindowWidth / WindowHeight as read at start; resizing keeps it.
        /// </summary>
        public static float AspectRatio { get; private set; }

        /// <summary>
        /// Reads the settings file, or takes the defaults: no remembered name and a 16:9 window.
        /// </summary>
        public static void Initialize()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FileName))
                foreach (string line in File.ReadAllLines(FileName))
                    if (line.Contains("="))
                        values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();

            GraphicsProfile = values.ContainsKey("GraphicsProfile") ? (GraphicsProfile)Enum.Parse(typeof(GraphicsProfile), values["GraphicsProfile"]) : GraphicsProfile.HiDef;
            WindowWidth = values.ContainsKey("WindowWidth") ? int.Parse(values["WindowWidth"], CultureInfo.InvariantCulture) : 1024;
            WindowHeight = values.ContainsKey("WindowHeight") ? int.Parse(values["WindowHeight"], CultureInfo.InvariantCulture) : 576;
            fullScreen = values.ContainsKey("FullScreen") && bool.Parse(values["FullScreen"]);
            Username = values.ContainsKey("Username") ? values["Username"] : "?";
            UseFullDeferredShading = values.ContainsKey("UseFullDeferredShading") && bool.Parse(values["UseFullDeferredShading"]);
            AspectRatio = (float)WindowWidth / WindowHeight;
        }

        /// <summary>
        /// Writes every setting to the settings file.
        /// </summary>
        public static void SaveSettings()
        {
            File.WriteAllLines(FileName, new string[]
            {
                "GraphicsProfile=" + GraphicsProfile,
                "WindowWidth=" + WindowWidth.ToString(CultureInfo.InvariantCulture),
                "WindowHeight=" + WindowHeight.ToString(CultureInfo.InvariantCulture),
                "FullScreen=" + fullScreen,
                "Username=" + Username,
                "UseFullDeferredShading=" + UseFullDeferredShading,
            });
        }
    }
}
