/*
 * One highscore record: ids for the record, game and member, a guest name, the score, logged ip,
 * time and checksum, and user display data.
 */
namespace PokeTD
{
    public struct HighscoreEntry
    {
        public int highscore_id;
        public int highscore_game;
        public int highscore_member;
        public string highscore_guestname;
        public int highscore_score;
        public string highscore_log_ip;
        public int highscore_log_time;
        public string highscore_log_checksum;
        public int user_id;
        public string username;
        public string user_colour;
        public string user_avatar_mini;
        public string highscore_data;
    }
}
