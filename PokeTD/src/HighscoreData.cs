/*
 * Highscore entries keyed by an int, plus a status flag.
 */
namespace PokeTD
{
    public struct HighscoreData
    {
        public System.Collections.Generic.Dictionary<int, HighscoreEntry> list;
        public bool status;
    }
}
