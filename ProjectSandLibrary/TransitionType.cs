namespace ProjectSandLibrary
{
    /// <summary>
    /// The change to the GameStateManager's stack that every remaining state is told about.
    /// </summary>
    public enum TransitionType
    {
        /// <summary>A state was pushed on top.</summary>
        PUSHED,
        /// <summary>The top state was popped.</summary>
        POPPED,
        /// <summary>The stack was emptied and a state pushed.</summary>
        CHANGED
    }
}
