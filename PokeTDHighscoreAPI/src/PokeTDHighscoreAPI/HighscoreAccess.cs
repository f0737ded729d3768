/*
 * Binds the highscore reader to one fixed game secret and ID.
 */
namespace PokeTDHighscoreAPI
{
    public class HighscoreAccess : HighscoreReader.PriretoHighscoreReader
    {
        public HighscoreAccess()
            : base("GAME_SECRET_PLACEHOLDER", 3)
        {
        }
    }
}
