using ProjectSandLibrary;

namespace ProjectSandGame
{
    /// <summary>
    /// The leaderboard overlay, pushed over the renderer with Tab.
    /// </summary>
    public interface ILeaderboardMenuState : IGameState
    {
    }
}
