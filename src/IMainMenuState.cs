using ProjectSandLibrary;

namespace ProjectSandGame
{
    /// <summary>
    /// The top-bar main menu, pushed over the renderer at start and with Escape in a match.
    /// </summary>
    public interface IMainMenuState : IGameState
    {
    }
}
