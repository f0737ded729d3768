/*
 * Signs a player in through a web sign-in form and keeps the resulting user id in the
 * application's settings. VerifyLogin posts the e-mail and password as a form and reads the id
 * back from the user_id cookie the server sets. SaveUserID stores that id encrypted, and
 * ReadUserID decrypts and parses it again.
 */
namespace PokeTDHighscoreAPI
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
    public class LoginType
    {
        public static string GetName()
        {
            return "Prireto";
        }

        public static int VerifyLogin(String mail, String password)
        {
            // An address from the environment variable takes precedence; the built-in address is
            // used only when the variable is unset.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Environment.GetEnvironmentVariable("PRIRETO_LOGIN_URL") ?? "https://user.prireto.net/anmeldung.php");
            // The container collects the cookies the response sets, and the id is read from it
            // once GetResponse has returned.
            CookieContainer cc = new CookieContainer();
            req.CookieContainer = cc;
            // Both values are percent-escaped so that characters such as & or = in a password
            // can't split the form, and null becomes an empty field.
            string postData = "do=login&email="+Uri.EscapeDataString(mail ?? "")+"&passwort="+Uri.EscapeDataString(password ?? "")+"&return=&dauer=1";
            byte[] send = new ASCIIEncoding().GetBytes(postData);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = send.Length;
            Stream sout = req.GetRequestStream();
            sout.Write(send, 0, send.Length);
            sout.Close();
            using WebResponse rsp = req.GetResponse();
            // Only the user_id cookie counts. A value that doesn't parse as an int is dropped by
            // the empty catch, and 0 is returned when no cookie yields an id.
            foreach (Cookie c in cc.GetCookies(req.RequestUri))
            {
                try
                {
                    if (c.Name == "user_id")
                        return int.Parse(c.Value);
                }
                catch (Exception)
                {
                }
            }
            return 0;
        }

        public static void SaveUserID(int userid)
        {
            try
            {
                // Any failure to encrypt or save is swallowed, so the id may simply not be kept.
                string encryptedId = PokeTDHighscoreAPI.EncryptionHelper.Encrypt(userid.ToString());
                PokeTDHighscoreAPI.Properties.Settings.Default.prireto_user_id = encryptedId;
                PokeTDHighscoreAPI.Properties.Settings.Default.Save();
            }
            catch
            {
            }
        }

        public static int ReadUserID()
        {
            string storedId = PokeTDHighscoreAPI.Properties.Settings.Default.prireto_user_id;
            // An empty setting means no id was saved. It returns 1, as it also does when
            // decryption or parsing fails below.
            if (storedId == "")
            {
                return 1;
            }
            try
            {
                storedId = PokeTDHighscoreAPI.EncryptionHelper.Decrypt(storedId);
                return int.Parse(storedId);
            }
            catch
            {
                return 1;
            }
        }
    }

}
