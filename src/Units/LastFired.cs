using Microsoft.Xna.Framework;
using ProjectSandLibrary;
using ProjectSandGame.Projectiles;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectSandGame.Units {
    /// <summary>
    /// Holds the state of where the players fired last
    /// </summary>
    public enum LastFired {
        /// <summary>
        /// None means the player has not fired yet.
        /// </summary>
        None,
        NormalLeft,
        NormalRight,
    }
}
