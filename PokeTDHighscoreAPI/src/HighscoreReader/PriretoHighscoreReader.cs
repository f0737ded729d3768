/*
 * Fetches and submits game highscores over HTTP. Get requests the list for the configured game and
 * deserializes the JSON into HighscoreData; if the request or the parsing throws, it returns a
 * value with status false. Submit builds a query string and signs the score and the current Unix
 * time with a checksum keyed by the game secret. It sends the query through HttpRequest and counts
 * any reply other than the exact false-status JSON as success. The secret and game ID are set once
 * in the constructor and used by both calls.
 */
namespace HighscoreReader
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json;

    /// <summary>
    /// Newtonsoft maps JSON properties onto these public fields by name, so renaming a field stops
    /// it being filled.
    /// </summary>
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

    public struct HighscoreData
    {
        /// <summary>
        /// Keyed by the integer keys of the JSON list object. It is null when the reply carried no
        /// list.
        /// </summary>
        public Dictionary<int, HighscoreEntry> list;
        public bool status;
    }

    public class PriretoHighscoreReader : IHighscoreAccess
    {

        /// <summary>
        /// Read once, when the type is initialized. Environment changes made later are not seen
        /// unless this field is reassigned.
        /// </summary>
        public static string Url = Environment.GetEnvironmentVariable("PRIRETO_HIGHSCORE_URL") ?? "http://api.prireto.net/highscores";
        private string GameSecret;
        private int GameID;


        public PriretoHighscoreReader(string gameSecret, int gameID)
        {
            this.GameSecret = gameSecret;
            this.GameID = gameID;
        }

        public HighscoreData Get()
        {
            HighscoreData data;
            string response;
            try
            {
                response = HttpRequest(Url + "?mode=get&game=" + GameID.ToString(), "get");
            }
            catch (Exception)
            {
                data = new HighscoreData();
                data.status = false;
                return data;
            }
            try
            {
                data = Newtonsoft.Json.JsonConvert.DeserializeObject<HighscoreData>(response);
            }
            catch (Exception)
            {
                data = new HighscoreData();
                data.status = false;
                return data;
            }
            return data;
        }

        public bool Submit(HighscoreEntry Data)
        {
            // Fractional seconds are dropped by the int cast. The same value is sent as log_time
            // and fed to the checksum.
            int now = (int)(System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds; // Unix timestamp
            string data = "mode=post&game=" + GameID.ToString();
            data = data + "&member=" + Data.highscore_member.ToString() + "&user_id=" + Data.highscore_member.ToString();
            // Guest name is sent, escaped, only when it is non-null and non-empty.
            if (!(Data.highscore_guestname == "" || Data.highscore_guestname == null))
                data = data + "&guestname=" + Uri.EscapeDataString(Data.highscore_guestname);

            data = data + "&score=" + Data.highscore_score.ToString();
            // Sent empty to match the empty ip passed to calc_checksum. The server's checksum can
            // only agree if both use the same value.
            data = data + "&log_ip=";
            data = data + "&log_time=" + now.ToString();
            data = data + "&checksum=" + calc_checksum(Data.highscore_score, "", now);
            // A null value passes this test and is sent as an empty "&data=".
            if (!(Data.highscore_data == ""))
                data = data + "&data=" + Uri.EscapeDataString(Data.highscore_data ?? "");
            // Errors from HttpRequest are not caught here and reach the caller.
            string ret = HttpRequest(Url + "?" + data, "get");
            // Exact text match. Any other body, even the same JSON with different spacing, returns
            // true.
            if(ret == "{\"status\":false}")
            {
                // Highscore Fail
                return false;
            }
            else return true;
        }

        private string calc_checksum(int score, string ip, int time)
        {
            // With score 50 and time 1000, the key is the secret followed by "501000". Its MD5 hex
            // is joined without dashes, cut to the first 16 of 32 characters and lowercased.
            string key = this.GameSecret + score.ToString() + ip + time.ToString();
            MD5 md5 = MD5.Create();
            return BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(key))).Replace("-", "").Substring(0, 16).ToLower();
        }


        /// <summary>
        /// A body is written only when the method is "post", in any case. For other methods, data
        /// is ignored. The whole response is read as one string.
        /// </summary>
        private string HttpRequest(string url, string method, string data = "")
        {
            string ret = "";
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            if (method.ToLower() == "post")
            {
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = data.Length;
                Stream output = req.GetRequestStream();
                output.Write(Encoding.Default.GetBytes(data), 0, data.Length);
                output.Close();
            }
            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            Stream resStream = response.GetResponseStream();
            using (StreamReader reader = new StreamReader(resStream))
            {
                ret = reader.ReadToEnd();
            }
            return ret;
        }
    }

}
