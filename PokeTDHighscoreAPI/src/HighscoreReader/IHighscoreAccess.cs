/*
 * Contract for fetching the full highscore list and submitting one entry.
 */
namespace HighscoreReader
{
    public interface IHighscoreAccess
    {
        HighscoreData Get();
        bool Submit(HighscoreEntry Data);
    }
}
