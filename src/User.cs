/*
 * Keeps track of the signed-in user in two places: a row in a local SQLite table and settings in
 * the app's private shared preferences. It also makes server calls on that user's behalf. The
 * constructor loads the logged-in id from the table. Validate, CreateAccount, ConvertAccount and
 * CreateGuestAccount post to the server and, on success, pass the returned id to SetCurrentUser,
 * which rewrites the table, updates preferences and obtains a push registration. The game and push
 * calls send the current id, so it must be loaded or set first. Every request is a synchronous
 * form-encoded POST whose reply is read once into a 256-character buffer, and most calls treat a
 * leading '1' as success.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Text;
using System.Net;
using Android.Database;
using Android.Database.Sqlite;
using System.IO;

namespace ObteBex
{
    /// <summary>
    /// The in-memory id and login flag are filled from the table by the constructor and changed
    /// afterwards only by SetCurrentUser and Logout. An existing instance doesn't see later table
    /// changes made by other code.
    /// </summary>
    public class User
    {
        private bool _isLoggedIn;
        /// <summary>
        /// Stays 0 until a logged-in row is found or an account call succeeds. It is sent as
        /// user_ref by the game, stats and push requests.
        /// </summary>
        private int _userRef;
        private LocalRepository _dtDb;
        /// <summary>
        /// Kept so that later calls can open the ObteBex.Config preferences file.
        /// </summary>
        private Context _refContext;
        public bool IsLoggedIn { get { return _isLoggedIn; } set { if (_isLoggedIn != value) { _isLoggedIn = value; } } }
        public int UserRef { get { return _userRef; } set { _userRef = value; } }
        public User(Context parent) 
        {
            _dtDb = new LocalRepository(parent);
            _refContext = parent;
            // The flag is stored as the text 'true', not as 0/1. If several rows match, the loop
            // keeps the last one the cursor returns. If none match, the user stays logged out with
            // id 0.
            SQLiteDatabase db = _dtDb.ReadableDatabase;
            ICursor cr = db.RawQuery("SELECT user_ref FROM soldador_users WHERE is_logged_in = 'true'", null);

            while(cr.MoveToNext())
            {
                _userRef = cr.GetInt(0);
                _isLoggedIn = true;
            }
            // Both cursor and database are closed here, so each later method reopens the database
            // itself.
            cr.Close();
            db.Close();
        }

        ~User() 
        { 
        }

        /// <summary>
        /// Clears the flag on every row, not just the current user's. UserRef and the preferences,
        /// including is_guest, are left as they were.
        /// </summary>
        public void Logout() 
        {
            SQLiteDatabase db = _dtDb.ReadableDatabase;
            db.ExecSQL("UPDATE soldador_users SET is_logged_in = 'false'");

            _isLoggedIn = false;
            db.Close();
        }

        /// <summary>
        /// Null becomes an empty string, and the value is percent-escaped so that &amp; or = inside
        /// it can't split the form body. For example, "a b&amp;c" is sent as "a%20b%26c".
        /// </summary>
        private static string FormValue(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }

        /// <summary>
        /// The three statements run in this order so that the user's old row is dropped, every
        /// other row is cleared, and one fresh row with the flag 'true' and the current time is
        /// inserted.
        /// </summary>
        private void SetCurrentUser(string user_ref, bool is_guest = false)
        {
            SQLiteDatabase db = _dtDb.ReadableDatabase;
            db.ExecSQL("DELETE FROM soldador_users WHERE user_ref = ?", new Java.Lang.Object[] { user_ref });
            db.ExecSQL("UPDATE soldador_users SET is_logged_in = 'false'");
            db.ExecSQL("INSERT INTO soldador_users (user_ref, is_logged_in, last_used) VALUES (?, 'true', DATETIME('NOW'))", new Java.Lang.Object[] { user_ref });

            // Throws FormatException if the server's id isn't an integer, after the rows have
            // already been written. It must be set before GetPushRegistration below, which sends
            // it.
            _userRef = Convert.ToInt32(user_ref);
            _isLoggedIn = true;
            ISharedPreferences prefs = _refContext.GetSharedPreferences("ObteBex.Config", FileCreationMode.Private);
            ISharedPreferencesEditor editor = prefs.Edit();
            // "default" is the fallback for a missing key, so the device GUID is created only on
            // the first login and reused afterwards.
            if (prefs.GetString("push_reg_dev", "default").Equals("default"))
            {
                editor.PutString("push_reg_dev", Guid.NewGuid().ToString());
                editor.Commit();
            }
            editor.PutBoolean("is_guest", is_guest);
            editor.Commit();
            // If a registration is already stored, it comes back without a request. "" and
            // "expired" aren't stored, so the server is asked again on the next login.
            string regId = this.GetPushRegistration();
            if (!regId.Equals("") && !regId.Equals("expired"))
            {
                // GetPushRegistration trims whitespace before it strips the null padding, so
                // whitespace in front of the nulls survives there. For example, "abc\n\0\0" comes
                // back as "abc\n", and this Trim makes it "abc".
                editor.PutString("push_registration", regId.Trim());
                editor.Commit();
            }
            db.Close();
        }

        /// <summary>
        /// Posts the game's Guid and GameRef with the current user id. The reply is read and closed
        /// without its content being checked, and the caller gets no result.
        /// </summary>
        public void Rematch(GameResult original)
        {

            string post_data = "application=ObteBex" +
                                                "&guid=" + original.Guid + 
                                                "&user_ref=" + UserRef +
                                                "&game_ref=" + original.GameRef;

            System.Net.WebRequest myReq = System.Net.WebRequest.Create("http://www.racing-stats.example/tools/csv/rematch.php");
            myReq.Method = "POST";
            byte[] send = Encoding.UTF8.GetBytes(post_data);
            myReq.ContentType = "application/x-www-form-urlencoded";
            Stream stream = myReq.GetRequestStream();
            stream.Write(send, 0, send.Length);
            stream.Close();
     
            // GetRequestStream and GetResponse block the calling thread. Nothing here catches
            // network errors, so they reach the caller as exceptions.
            System.Net.WebResponse resp = myReq.GetResponse();
            Stream datas = resp.GetResponseStream();
            StreamReader read = new StreamReader(datas, Encoding.GetEncoding("utf-8"));
            char[] buffer = new char[256];
            int count = read.Read(buffer, 0, buffer.Length);
            read.Close();
            datas.Close();
            resp.Close();
                
        }

        /// <summary>
        /// Asks the server to create a game against the computer. Returns true only if the reply
        /// starts with '1'.
        /// </summary>
        public bool CreateComputerGame(string tree, string rounds, string dialin, string rollout, string oppDialin)
        {
            // Only the exact text "Sportsman (0.500)" maps to sportsman_500. Any other text, even
            // with different case, maps to pro_400, and then both dial-ins are replaced by "11.00"
            // whatever was passed. A null tree throws NullReferenceException.
            string tree_sub = tree.Equals("Sportsman (0.500)") ? "sportsman_500" : "pro_400";
            if (tree_sub.Equals("pro_400"))
            {
                dialin = "11.00";
                oppDialin = "11.00";
            }
            string post_data = "application=ObteBex" +
                        "&dialin=" + FormValue(dialin) +
                        "&rollout=" + FormValue(rollout) + 
                        "&tree_type=" + tree_sub + 
                        "&user_ref=" + _userRef.ToString() + 
                        "&rounds=" + FormValue(rounds) +
                        "&opp_dialin=" + FormValue(oppDialin);
            bool result = false;
            System.Net.WebRequest myReq = System.Net.WebRequest.Create("http://www.racing-stats.example/tools/csv/create_computer_game.php");
            myReq.Method = "POST";
            byte[] send = Encoding.UTF8.GetBytes(post_data);
            myReq.ContentType = "application/x-www-form-urlencoded";
            Stream stream = myReq.GetRequestStream();
            stream.Write(send, 0, send.Length);
            stream.Close();

            System.Net.WebResponse resp = myReq.GetResponse();
            Stream datas = resp.GetResponseStream();
            StreamReader read = new StreamReader(datas, Encoding.GetEncoding("utf-8"));
            char[] buffer = new char[256];
            int count = read.Read(buffer, 0, buffer.Length);
            // count > 0 covers an empty reply. Only the first character is examined, so "1" and
            // "1,anything" both count as success.
            if (count > 0 && buffer[0] == '1')
            {
                result = true;
            }
            read.Close();
            datas.Close();
            resp.Close();

            return result;
        }

        /// <summary>
        /// Reads the flag that SetCurrentUser stores. Returns false if it has never been stored.
        /// </summary>
        public bool IsGuest()
        {
            ISharedPreferences prefs = _refContext.GetSharedPreferences("ObteBex.Config", FileCreationMode.Private);
            return prefs.GetBoolean("is_guest", false);
            
        }

        /// <summary>
        /// Asks the server for a new guest account. A reply of "1,42" logs in user 42 as a guest; a
        /// reply of just "1" has no second field and throws IndexOutOfRangeException.
        /// </summary>
        public bool CreateGuestAccount()
        {
            string post_data = "application=ObteBex&signup_source=obtebex";
            bool result = false;
            System.Net.WebRequest myReq = System.Net.WebRequest.Create("http://www.racing-stats.example/tools/csv/guest_user.php");
            myReq.Method = "POST";
            byte[] send = Encoding.UTF8.GetBytes(post_data);
            myReq.ContentType = "application/x-www-form-urlencoded";
            Stream stream = myReq.GetRequestStream();
            stream.Write(send, 0, send.Length);
            stream.Close();

            System.Net.WebResponse resp = myReq.GetResponse();
            Stream datas = resp.GetResponseStream();
            StreamReader read = new StreamReader(datas, Encoding.GetEncoding("utf-8"));
            char[] buffer = new char[256];
            int count = read.Read(buffer, 0, buffer.Length);
            if (count > 0 && buffer[0] == '1')
            {
                result = true;
                // Only the count characters actually read become the string, so no null padding
                // reaches the split or the id.
                string return_str = new string(buffer, 0, count);
                string[] return_codes = return_str.Split(',');
                this.SetCurrentUser(return_codes[1], true);
            }
            read.Close();
            datas.Close();
            resp.Close();

            return result;
        }

        /// <summary>
        /// The password is posted under the field name "user". A reply of "1,42,1" logs in user 42
        /// as a guest and "1,42,0" as a regular user. A successful reply with fewer than three
        /// fields throws.
        /// </summary>
        public bool Validate(string username, string userpassword)
        {
            string post_data = "application=ObteBex&username=" + FormValue(username) + "&user=" + FormValue(userpassword);
            bool result = false;
            System.Net.WebRequest myReq = System.Net.WebRequest.Create("https://www.racing-stats.example/tools/csv/validate_user.php");
            myReq.Method = "POST";
            byte[] send = Encoding.UTF8.GetBytes(post_data);
            myReq.ContentType = "application/x-www-form-urlencoded";
            Stream stream = myReq.GetRequestStream();
            stream.Write(send, 0, send.Length);
            stream.Close();

            System.Net.WebResponse resp = myReq.GetResponse();
            Stream datas = resp.GetResponseStream();
            StreamReader read = new StreamReader(datas, Encoding.GetEncoding("utf-8"));
            char[] buffer = new char[256];
            int count = read.Read(buffer, 0, buffer.Length);
            if (count > 0 && buffer[0] == '1')
            {
                result = true;
                string return_str = new string(buffer, 0, count);
                string[] return_codes = return_str.Split(',');
                this.SetCurrentUser(return_codes[1], return_codes[2].Equals("1"));
            }
            read.Close();
            datas.Close();
            resp.Close();

            return result;
        }

        /// <summary>
        /// Fields 1 to 5 of the reply become activeMine, activeOther, inviteMine, inviteOther and
        /// openRandoms, in that order. They are wrapped with the user id in a GameManager. If the
        /// reply doesn't start with '1', all five counters are 0.
        /// </summary>
        public GameManager GetGameStats()
        {
            string post_data = "application=ObteBex" +
                        "&user_ref=" + _userRef.ToString();
            System.Net.WebRequest myReq = System.Net.WebRequest.Create("http://www.racing-stats.example/tools/csv/game_stats.php");
            myReq.Method = "POST";
            byte[] send = Encoding.UTF8.GetBytes(post_data);
            myReq.ContentType = "application/x-www-form-urlencoded";
            Stream stream = myReq.GetRequestStream();
            stream.Write(send, 0, send.Length);
            stream.Close();

            System.Net.WebResponse resp = myReq.GetResponse();
            Stream datas = resp.GetResponseStream();
            StreamReader read = new StreamReader(datas, Encoding.GetEncoding("utf-8"));
            char[] buffer = new char[256];
            int count = read.Read(buffer, 0, buffer.Length);
            // The response is closed before parsing because everything needed is already in
            // buffer.
            read.Close();
            datas.Close();
            resp.Close();

            int activeMine = 0;
            int activeOther = 0;
            int inviteMine = 0;
            int inviteOther = 0;
            int openRandoms = 0;
            if (count > 0 && buffer[0] == '1')
            {
                string return_str = new string(buffer);
                string[] return_codes = return_str.Split(',');
                activeMine = Convert.ToInt32(return_codes[1]);
                activeOther = Convert.ToInt32(return_codes[2]);
                inviteMine = Convert.ToInt32(return_codes[3]);
                inviteOther = Convert.ToInt32(return_codes[4]);
                openRandoms = Convert.ToInt32(return_codes[5]);
            }

            return new GameManager(activeMine, activeOther, inviteMine, inviteOther, _userRef, openRandoms);
        }

        /// <summary>
        /// Same request as CreateComputerGame but without an opponent dial-in. For pro_400, only
        /// the player's dial-in is forced to "11.00".
        /// </summary>
        public bool CreateRandomGame(string tree, string rounds, string dialin, string rollout)
        {
            string tree_sub = tree.Equals("Sportsman (0.500)") ? "sportsman_500" : "pro_400";
            if (tree_sub.Equals("pro_400"))
            {
                dialin = "11.00";
            }
            string post_data = "application=ObteBex" +
                        "&dialin=" + FormValue(dialin) +
                        "&rollout=" + FormValue(rollout) + 
                        "&tree_type=" + tree_sub + 
                        "&user_ref=" + _userRef.ToString() + 
                        "&rounds=" + FormValue(rounds);
            bool result = false;
            System.Net.WebRequest myReq = System.Net.WebRequest.Create("http://www.racing-stats.example/tools/csv/create_random_game.php");
            myReq.Method = "POST";
            byte[] send = Encoding.UTF8.GetBytes(post_data);
            myReq.ContentType = "application/x-www-form-urlencoded";
            Stream stream = myReq.GetRequestStream();
            stream.Write(send, 0, send.Length);
            stream.Close();

            System.Net.WebResponse resp = myReq.GetResponse();
            Stream datas = resp.GetResponseStream();
            StreamReader read = new StreamReader(datas, Encoding.GetEncoding("utf-8"));
            char[] buffer = new char[256];
            int count = read.Read(buffer, 0, buffer.Length);
            if (count > 0 && buffer[0] == '1')
            {
                result = true;
            }
            read.Close();
            datas.Close();
            resp.Close();

            return result;
        }

        /// <summary>
        /// True when the server's reply starts with '1'. False for any other reply, including an
        /// empty one.
        /// </summary>
        public bool IsAvailable(string username, string email)
        {
            string post_data = "application=ObteBex&username=" + FormValue(username) + "&email=" + FormValue(email);
            bool result = false;
            System.Net.WebRequest myReq = System.Net.WebRequest.Create("http://www.racing-stats.example/tools/csv/is_available_user.php");
            myReq.Method = "POST";
            byte[] send = Encoding.UTF8.GetBytes(post_data);
            myReq.ContentType = "application/x-www-form-urlencoded";
            Stream stream = myReq.GetRequestStream();
            stream.Write(send, 0, send.Length);
            stream.Close();

            System.Net.WebResponse resp = myReq.GetResponse();
            Stream datas = resp.GetResponseStream();
            StreamReader read = new StreamReader(datas, Encoding.GetEncoding("utf-8"));
            char[] buffer = new char[256];
            int count = read.Read(buffer, 0, buffer.Length);
            if (count > 0 && buffer[0] == '1')
            {
                result = true;
            }
            read.Close();
            datas.Close();
            resp.Close();

            return result;
        }

        /// <summary>
        /// Returns the stored registration if there is one. Otherwise it posts the device id and
        /// current user id and returns the server's reply, which isn't stored here; SetCurrentUser
        /// stores it.
        /// </summary>
        public string GetPushRegistration()
        {
            ISharedPreferences prefs = _refContext.GetSharedPreferences("ObteBex.Config", FileCreationMode.Private);
            string output = prefs.GetString("push_registration", "expired");
            // Is "default" if SetCurrentUser hasn't yet created the device GUID, and is sent
            // unchanged.
            string dev_id = prefs.GetString("push_reg_dev", "default");

            if (output.Equals("expired"))
            {
                string post_data = "application=ObteBex"
                + "&dev_id=" + FormValue(dev_id)
                + "&user_ref=" + _userRef.ToString();
                System.Net.WebRequest myReq = System.Net.WebRequest.Create("https://www.racing-stats.example/tools/csv/get_push_registration.php");
                myReq.Method = "POST";
                byte[] send = Encoding.UTF8.GetBytes(post_data);
                myReq.ContentType = "application/x-www-form-urlencoded";
                Stream stream = myReq.GetRequestStream();
                stream.Write(send, 0, send.Length);
                stream.Close();

                System.Net.WebResponse resp = myReq.GetResponse();
                Stream datas = resp.GetResponseStream();
                StreamReader read = new StreamReader(datas, Encoding.GetEncoding("utf-8"));
                char[] buffer = new char[256];
                int count = read.Read(buffer, 0, buffer.Length);
                read.Close();
                datas.Close();
                resp.Close();

                // new string(buffer) keeps all 256 slots, and the unread ones are '\0'. Trim
                // doesn't treat '\0' as whitespace, so TrimEnd('\0') strips the padding. An empty
                // reply yields "".
                string return_str = new string(buffer);
                output = return_str.Trim().TrimEnd('\0');
            }
            return output;
        }

        /// <summary>
        /// Registers a new account. A reply such as "1,42" logs in user 42 with is_guest set to
        /// false.
        /// </summary>
        public bool CreateAccount(string username, string email, string password)
        {
            string post_data = "application=ObteBex&signup_source=obtebex&username=" + FormValue(username) + "&email=" + FormValue(email) + "&password=" + FormValue(password);
            bool result = false;
            System.Net.WebRequest myReq = System.Net.WebRequest.Create("https://www.racing-stats.example/tools/csv/create_account.php");
            myReq.Method = "POST";
            byte[] send = Encoding.UTF8.GetBytes(post_data);
            myReq.ContentType = "application/x-www-form-urlencoded";
            Stream stream = myReq.GetRequestStream();
            stream.Write(send, 0, send.Length);
            stream.Close();

            System.Net.WebResponse resp = myReq.GetResponse();
            Stream datas = resp.GetResponseStream();
            StreamReader read = new StreamReader(datas, Encoding.GetEncoding("utf-8"));
            char[] buffer = new char[256];
            int count = read.Read(buffer, 0, buffer.Length);
            if (count > 0 && buffer[0] == '1')
            {
                result = true;
                string return_str = new string(buffer, 0, count);
                string[] return_codes = return_str.Split(',');
                this.SetCurrentUser(return_codes[1], false);
            }
            read.Close();
            datas.Close();
            resp.Close();

            return result;
        }

        /// <summary>
        /// Sends the current id as existing_user along with the new credentials, so UserRef must
        /// already hold the account being converted, for example one from CreateGuestAccount. On
        /// success the returned id becomes the logged-in user and is_guest is set to false.
        /// </summary>
        public bool ConvertAccount(string username, string email, string password)
        {
            string post_data = "application=ObteBex&signup_source=obtebex&existing_user=" + this.UserRef + "&username=" + FormValue(username) + "&email=" + FormValue(email) + "&password=" + FormValue(password);
            bool result = false;
            System.Net.WebRequest myReq = System.Net.WebRequest.Create("https://www.racing-stats.example/tools/csv/convert_account.php");
            myReq.Method = "POST";
            byte[] send = Encoding.UTF8.GetBytes(post_data);
            myReq.ContentType = "application/x-www-form-urlencoded";
            Stream stream = myReq.GetRequestStream();
            stream.Write(send, 0, send.Length);
            stream.Close();

            System.Net.WebResponse resp = myReq.GetResponse();
            Stream datas = resp.GetResponseStream();
            StreamReader read = new StreamReader(datas, Encoding.GetEncoding("utf-8"));
            char[] buffer = new char[256];
            int count = read.Read(buffer, 0, buffer.Length);
            if (count > 0 && buffer[0] == '1')
            {
                result = true;
                string return_str = new string(buffer, 0, count);
                string[] return_codes = return_str.Split(',');
                this.SetCurrentUser(return_codes[1], false);
            }
            read.Close();
            datas.Close();
            resp.Close();

            return result;
        }
    }
}
