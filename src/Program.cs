namespace ProjectSandGame
{
    #region Using Statements
    #endregion

    /// <summary>
    /// <para>Summary description for Program.</para>
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main(string[] args)
        {
            // Disposing the game on exit releases its graphics device and content once Run
            // returns.
            using (var game = new ProjectSandGame())
                game.Run();
        }
    }
}
