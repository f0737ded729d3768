/*
 * Starts the game: Main creates a Game1, runs its loop until the game exits, and then disposes it.
 */
namespace PokeTD
{
    #region Entry Point

    /// <summary>
    /// Die Hauptklasse, die den Einstiegspunkt für den Anwendungsstart darstellt.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game and its resources once Run returns.
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }

    #endregion
}
