/*
 * Bridges the game to an optional add-on library, HighscoreAPI.dll, reaching its types only
 * through reflection so the game runs without it. Each call first checks that the file exists and
 * otherwise returns a neutral value: false, -1 or null. A shared static user_id holds the
 * logged-in member, where 1 or less means guest, and login, guest checks and submission read or
 * fill it. Entries fetched from the library are copied field by field into the local
 * HighscoreEntry struct.
 */
using System;
using System.IO;

using System.Reflection;

namespace PokeTD
{
    class Highscore
    {
        /// <summary>
        /// A value of 1 marks an unknown or guest user; IsGuest and submitHighscore read the stored
        /// id again while it is still 1.
        /// </summary>
        public static int user_id = 1;
        public static string HighscoreName = "";

        /// <summary>
        /// Runs once, before the first use of Highscore; without the library, HighscoreName keeps
        /// its initial value.
        /// </summary>
        static Highscore()
        {
            if (!isHighscoreAPIAvailable()) return;


            Assembly HighscoreAPIAssembly = Assembly.LoadFrom("HighscoreAPI.dll");
            Type LoginType = HighscoreAPIAssembly.GetType("PokeTDHighscoreAPI.LoginType");
            MethodInfo getHighscoreName = LoginType.GetMethod("GetName");
            // GetName is invoked as a static method, hence the null target and no arguments.
            HighscoreName = (String)getHighscoreName.Invoke(null, null);
        }

        public static bool IsGuest()
        {
            // Only a still-default id triggers a read, so if the library keeps returning 1 it is
            // asked again on every call.
            if (user_id == 1) ReadUserId();
            return user_id <= 1;
        }

        public static void ReadUserId()
        {
            if (!isHighscoreAPIAvailable()) return;

            Assembly HighscoreAPIAssembly = Assembly.LoadFrom("HighscoreAPI.dll");
            Type LoginType = HighscoreAPIAssembly.GetType("PokeTDHighscoreAPI.LoginType");
            MethodInfo readUserID = LoginType.GetMethod("ReadUserID");
            user_id = (int)readUserID.Invoke(null, null);
        }

        public static bool LoginUser(string mail, string password, bool keep)
        {
            if (!isHighscoreAPIAvailable()) return false;

            Assembly HighscoreAPIAssembly = Assembly.LoadFrom("HighscoreAPI.dll");
            Type LoginType = HighscoreAPIAssembly.GetType("PokeTDHighscoreAPI.LoginType");
            MethodInfo verifyLogin = LoginType.GetMethod("VerifyLogin");
            // VerifyLogin returns the member id, which overwrites user_id even when the login
            // fails.
            user_id = (int)verifyLogin.Invoke(null, new object[] { mail, password });

            if (user_id <= 1) return false; // LoginFailed ("No" indicates that login failed or the guest account was used)

            if (keep) // Login successfull: If option is given and login is successfull, save for next time
            {
                MethodInfo saveUserID = LoginType.GetMethod("SaveUserID");
                saveUserID.Invoke(null, new object[] { user_id });
            }

            // Login successfull!
            return true;
        }

        public static bool isHighscoreAPIAvailable()
        {
            // The path is relative, so it resolves against the current working directory, not
            // necessarily the executable's folder.
            return File.Exists("HighscoreAPI.dll");
        }

        public static int submitHighscore(int userid, String username, int score, String data="")
        {
            if (!isHighscoreAPIAvailable()) return -1;

            // Refreshes the shared id if it is still the default, although the entry's member
            // field comes from the userid argument.
            if (user_id == 1) ReadUserId();

            Assembly HighscoreAPIAssembly = Assembly.LoadFrom("HighscoreAPI.dll");
            Type HighscoreAccessType = HighscoreAPIAssembly.GetType("PokeTDHighscoreAPI.HighscoreAccess");
            Type HighscoreEntryType = HighscoreAPIAssembly.GetType("HighscoreReader.HighscoreEntry");

            MethodInfo submit = HighscoreAccessType.GetMethod("Submit");
            
            Object highscore_entry = Activator.CreateInstance(HighscoreEntryType);

            HighscoreEntryType.GetField("highscore_score").SetValue(highscore_entry, score);
            HighscoreEntryType.GetField("highscore_guestname").SetValue(highscore_entry, username);
            HighscoreEntryType.GetField("highscore_member").SetValue(highscore_entry, userid);
            // When data is empty, the library entry keeps its default highscore_data.
            if (data != "") HighscoreEntryType.GetField("highscore_data").SetValue(highscore_entry, data);

            Object highscoreaccess = Activator.CreateInstance(HighscoreAccessType);

            if (!(bool)submit.Invoke(highscoreaccess, new Object[] { highscore_entry })) return -1; // submitting failed

            return 0;
        }

        public static HighscoreEntry[] getHighscore()
        {
            if (!isHighscoreAPIAvailable()) return null;

            Assembly HighscoreAPIAssembly = Assembly.LoadFrom("HighscoreAPI.dll");
            Type HighscoreAccessType = HighscoreAPIAssembly.GetType("PokeTDHighscoreAPI.HighscoreAccess");
            MethodInfo get = HighscoreAccessType.GetMethod("Get");
            Type HighscoreDataType = HighscoreAPIAssembly.GetType("HighscoreReader.HighscoreData");
            Type HighscoreEntryType = HighscoreAPIAssembly.GetType("HighscoreReader.HighscoreEntry");

            Object highscoreaccess = Activator.CreateInstance(HighscoreAccessType);

            // Get takes no arguments and returns the library's data object, whose list field holds
            // the entries.
            Object highscoredata = get.Invoke(highscoreaccess, new object[] {});

            Object dictionary = HighscoreDataType.GetField("list").GetValue(highscoredata);
            Object dictionaryValues = dictionary.GetType().GetMethod("get_Values").Invoke(dictionary, new object[] { });
            // The entry count comes from the collection's Values, reached through property getters
            // by name.
            int countHighscore = (int)dictionaryValues.GetType().GetMethod("get_Count").Invoke(dictionaryValues, new Object[] { });
            HighscoreEntry[] highscores = new HighscoreEntry[countHighscore];
            for (int i = 0; i < countHighscore; i++)
            {
                highscores[i] = new HighscoreEntry();
                Object entry;
                try
                {
                    // Entries are looked up by key i + 1, so keys are expected to run 1..count; if
                    // a lookup throws, for example with keys 1, 2 and 4, slot 2 stays a default
                    // entry of zeros and nulls.
                    entry = dictionary.GetType().GetMethod("get_Item").Invoke(dictionary, new object[] { i + 1 });
                }
                catch (Exception)
                {
                    continue;
                }
                // Each field is cast to the local type, so a library field of a different type
                // throws InvalidCastException here.
                highscores[i].highscore_id = (int)HighscoreEntryType.GetField("highscore_id").GetValue(entry);
                highscores[i].highscore_game = (int)HighscoreEntryType.GetField("highscore_game").GetValue(entry);
                highscores[i].highscore_member = (int)HighscoreEntryType.GetField("highscore_member").GetValue(entry);
                highscores[i].highscore_guestname = (string)HighscoreEntryType.GetField("highscore_guestname").GetValue(entry);
                highscores[i].highscore_score = (int)HighscoreEntryType.GetField("highscore_score").GetValue(entry);
                highscores[i].highscore_log_ip = (string)HighscoreEntryType.GetField("highscore_log_ip").GetValue(entry);
                highscores[i].highscore_log_time = (int)HighscoreEntryType.GetField("highscore_log_time").GetValue(entry);
                highscores[i].user_id = (int)HighscoreEntryType.GetField("user_id").GetValue(entry);
                highscores[i].username = (string)HighscoreEntryType.GetField("username").GetValue(entry);
                highscores[i].user_colour = (string)HighscoreEntryType.GetField("user_colour").GetValue(entry);
                highscores[i].user_avatar_mini = (string)HighscoreEntryType.GetField("user_avatar_mini").GetValue(entry);
                highscores[i].highscore_data = (string)HighscoreEntryType.GetField("highscore_data").GetValue(entry);
            }
            return highscores;
        }
    }
}
