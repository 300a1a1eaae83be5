using Microsoft.Xna.Framework;

namespace ProjectSandGame.Arenas
{
    /// <summary>
    /// An arena that is updated with the match.
    /// </summary>
    public interface IBaseArena
    {
        void Update(GameTime gameTime);
    }
}
