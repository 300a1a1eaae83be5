namespace ProjectSandLibrary
{
    /// <summary>
    /// Lets a state be held through an interface (IMainMenuState, IDialogMenuState...) and still be
    /// handed to the GameStateManager.
    /// </summary>
    public interface IGameState
    {
        /// <summary>
        /// The state itself.
        /// </summary>
        GameState Value { get; }
    }
}
