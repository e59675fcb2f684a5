/*
 * Holds a user reference and invite and game counts, answers simple questions about those counts,
 * and exchanges plain-text records with a remote server over HTTP POST. Each network method builds
 * a form-encoded body that starts with application=ObteBex and posts it to its own endpoint. It
 * then reads the whole reply as UTF-8 text and splits it into records and comma-separated fields,
 * which become GameResult, ObteBexGame or GameRoundSummary objects. The constructor sets the only
 * shared state, and no shown method changes it. Every call is synchronous and blocks until the
 * server replies or the request throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Net;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.IO;

namespace ObteBex
{
    public class GameManager
    {
        /// <summary>
        /// The six counts are fixed at construction, so the Has methods show a snapshot and never
        /// reflect later server changes.
        /// </summary>
        int _userRef;
        int _openRandoms;
        int _activeMine;
        int _activeOther;
        int _inviteMine;
        int _inviteOther;

        /// <summary>
        /// The user reference is the fifth parameter and the random-invite count the sixth, so
        /// positional callers must keep that order.
        /// </summary>
        public GameManager(int activeMine, int activeOther, int inviteMine, int inviteOther, int user_ref, int openRandoms)
        {
            _activeMine = activeMine;
            _activeOther = activeOther;
            _inviteMine = inviteMine;
            _inviteOther = inviteOther;
            _openRandoms = openRandoms;
            _userRef = user_ref;
        }

        /// <summary>
        /// True when either active count is positive: counts of (0, 2) give true, and (0, 0) gives
        /// false, as would negative values.
        /// </summary>
        public bool HasActiveGames()
        {
            return ( _activeMine > 0 || _activeOther > 0 );
        }

        public bool HasRandomInvites()
        {
            return _openRandoms > 0;
        }

        /// <summary>
        /// Checks only the count of the user's own invites and ignores the other invite count.
        /// </summary>
        public bool HasMyInvites()
        {
            return _inviteMine > 0;
        }

        public int RandomInvites()
        {
            return _openRandoms;
        }

        /// <summary>
        /// Posts the user's dial-in and rollout for the given game, with accepted set to 1. The
        /// server's reply is read in full but not returned or inspected, and any network failure
        /// escapes as an exception.
        /// </summary>
        public void AcceptGame(ObteBexGame game)
        {
            // Invariant-culture formatting keeps a dot as the decimal separator on any device
            // locale: a dial-in of 12.5 is sent as 12.50, and a rollout of 0.1 as 0.100.
            string paramString = "application=ObteBex" +
                "&player2_dialin=" + game.MyDialin.ToString("F2", CultureInfo.InvariantCulture) + 
                "&player2_rollout=" + game.MyRollout.ToString("F3", CultureInfo.InvariantCulture) + 
                "&player2_accepted=1" + 
                "&player2_ref=" + _userRef.ToString() + 
                "&game_ref=" + game.Ref.ToString() +
                "&guid=" + game.Guid;

            WebRequest wr = WebRequest.Create("http://www.racing-server.example/tools/csv/accept_game.php");
            wr.Method = "POST";
            Byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(paramString);
            wr.ContentType = "application/x-www-form-urlencoded";
            // The body must be fully written and the request stream closed before GetResponse,
            // which sends the request and waits for the reply.
            Stream os = wr.GetRequestStream();
            os.Write(requestBytes, 0, requestBytes.Length);
            os.Close();
            WebResponse response = wr.GetResponse();
            Stream s = response.GetResponseStream();
            StreamReader sr = new StreamReader(s, System.Text.Encoding.GetEncoding("utf-8"));
            char[] readbuff = new char[256];
            string fileContents = "";
            // The first read happens before the loop, so when the reply is empty the loop appends
            // a zero-length chunk and then stops on the next read of 0.
            int n = sr.Read(readbuff, 0, 256);
            do
            {
                fileContents += new string(readbuff, 0, n);
                Array.Clear(readbuff, 0, readbuff.Length);
                n = sr.Read(readbuff, 0, 256);
            } while (n > 0);
            // Closing the reader, the stream and the response releases the connection that
            // GetResponse opened.
            sr.Close();
            s.Close();
            response.Close();
        }

        /// <summary>
        /// Asks the server for the user's finished-game results, one record per line, and keeps
        /// each line that has at least five comma-separated fields.
        /// </summary>
        public List<GameResult> GetResults() {
            List<GameResult> results = new List<GameResult>();

            string paramString = "application=ObteBex" +
                "&user_ref=" + _userRef.ToString();

            WebRequest wr = WebRequest.Create("http://www.racing-server.example/tools/csv/game_results.php");
            wr.Method = "POST";
            Byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(paramString);
            wr.ContentType = "application/x-www-form-urlencoded";
            Stream os = wr.GetRequestStream();
            os.Write(requestBytes, 0, requestBytes.Length);
            os.Close();
            WebResponse response = wr.GetResponse();
            Stream s = response.GetResponseStream();
            StreamReader sr = new StreamReader(s, System.Text.Encoding.GetEncoding("utf-8"));
            char[] readbuff = new char[256];
            string fileContents = "";
            int n = sr.Read(readbuff, 0, 256);
            do
            {
                fileContents += new string(readbuff, 0, n);
                Array.Clear(readbuff, 0, readbuff.Length);
                n = sr.Read(readbuff, 0, 256);
            } while (n > 0);
            sr.Close();
            s.Close();
            response.Close();

            // Splitting on newline alone leaves any carriage return attached to the last field of
            // a CRLF line, because fields here are not trimmed.
            string[] rows = fileContents.Split ('\n');

            foreach (string row in rows) {
                // Skips empty and one-character lines, such as the empty string after a trailing
                // newline or a lone carriage return.
                if (row.Length > 1) {
                    string[] str = row.Split (',');

                    // Lines with fewer than five fields are dropped silently, and any fields past
                    // the fifth are ignored.
                    if (str.Length > 4) {
                        results.Add(new GameResult(str[0], str[1], str[2], str[3], str[4]));
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Fetches the user's active games, with records separated by semicolons rather than
        /// newlines.
        /// </summary>
        public List<ObteBexGame> GetGames() {
            List<ObteBexGame> games = new List<ObteBexGame>();

            string paramString = "application=ObteBex" +
                "&user_ref=" + _userRef.ToString();

            WebRequest wr = WebRequest.Create("http://www.racing-server.example/tools/csv/active_games.php");
            wr.Method = "POST";
            Byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(paramString);
            wr.ContentType = "application/x-www-form-urlencoded";
            Stream os = wr.GetRequestStream();
            os.Write(requestBytes, 0, requestBytes.Length);
            os.Close();
            WebResponse response = wr.GetResponse();
            Stream s = response.GetResponseStream();
            StreamReader sr = new StreamReader(s, System.Text.Encoding.GetEncoding("utf-8"));
            char[] readbuff = new char[256];
            string fileContents = "";
            int n = sr.Read(readbuff, 0, 256);
            do
            {
                fileContents += new string(readbuff, 0, n);
                Array.Clear(readbuff, 0, readbuff.Length);
                n = sr.Read(readbuff, 0, 256);
            } while (n > 0);
            sr.Close();
            s.Close();
            response.Close();

            // A reply ending in ";" yields a final empty element, which the length check below
            // then skips.
            string[] games_raw = fileContents.Split(';');
            foreach( string gr in games_raw ) {
                if ( gr.Length > 1 ) {
                    // Trimming removes line breaks and spaces around each record before splitting,
                    // so "\n a,b,...,m " parses like "a,b,...,m".
                    string[] row = gr.Trim().Split(',');

                    // At least thirteen fields are needed, and indices 0 through 12 go to
                    // ObteBexGame in order. Shorter records are skipped without error.
                    if ( row.Length > 12 ) {
                        games.Add(new ObteBexGame(row[0], row[1], row[2], row[3], row[4], row[5], row[6], row[7], row[8], row[9], row[10], row[11], row[12]));
                    }
                }
            }

            return games;
        }

        /// <summary>
        /// Fetches the per-round summaries of one game, identified by the guid and game reference
        /// strings, which are placed into the body as given.
        /// </summary>
        public List<GameRoundSummary> GetDetails(string guid, string game_ref) {
            List<GameRoundSummary> gamedetails = new List<GameRoundSummary>();

            string paramString = "application=ObteBex" +
                "&guid=" + guid +
                "&game_ref=" + game_ref +
                "&user_ref=" + _userRef.ToString();


            WebRequest wr = WebRequest.Create("http://www.racing-server.example/tools/csv/get_rounds.php");
            wr.Method = "POST";
            Byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(paramString);
            wr.ContentType = "application/x-www-form-urlencoded";
            Stream os = wr.GetRequestStream();
            os.Write(requestBytes, 0, requestBytes.Length);
            os.Close();
            WebResponse response = wr.GetResponse();
            Stream s = response.GetResponseStream();
            StreamReader sr = new StreamReader(s, System.Text.Encoding.GetEncoding("utf-8"));
            char[] readbuff = new char[256];
            string fileContents = "";
            int n = sr.Read(readbuff, 0, 256);
            do
            {
                fileContents += new string(readbuff, 0, n);
                Array.Clear(readbuff, 0, readbuff.Length);
                n = sr.Read(readbuff, 0, 256);
            } while (n > 0);
            sr.Close();
            s.Close();
            response.Close();

            string[] details_raw = fileContents.Split(';');
            foreach( string gr in details_raw ) {
                if ( gr.Length > 1 ) {
                    string[] row = gr.Trim().Split(',');

                    // Each round needs at least five fields, in the order round, my reaction,
                    // opponent reaction, winner, opponent.
                    if ( row.Length > 4 ) {
                        gamedetails.Add(new GameRoundSummary(row[0], row[1], row[2], row[3], row[4]));
                    }
                }
            }

            return gamedetails;
        }

        /// <summary>
        /// Uses the same request and parsing steps as GetGames against the invites endpoint, so
        /// invites come back as ObteBexGame objects with the same thirteen-field layout.
        /// </summary>
        public List<ObteBexGame> GetInvites() {
            List<ObteBexGame> games = new List<ObteBexGame>();

            string paramString = "application=ObteBex" +
                "&user_ref=" + _userRef.ToString();

            WebRequest wr = WebRequest.Create("http://www.racing-server.example/tools/csv/game_invites.php");
            wr.Method = "POST";
            Byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(paramString);
            wr.ContentType = "application/x-www-form-urlencoded";
            Stream os = wr.GetRequestStream();
            os.Write(requestBytes, 0, requestBytes.Length);
            os.Close();
            WebResponse response = wr.GetResponse();
            Stream s = response.GetResponseStream();
            StreamReader sr = new StreamReader(s, System.Text.Encoding.GetEncoding("utf-8"));
            char[] readbuff = new char[256];
            string fileContents = "";
            int n = sr.Read(readbuff, 0, 256);
            do
            {
                fileContents += new string(readbuff, 0, n);
                Array.Clear(readbuff, 0, readbuff.Length);
                n = sr.Read(readbuff, 0, 256);
            } while (n > 0);
            sr.Close();
            s.Close();
            response.Close();

            string[] games_raw = fileContents.Split(';');
            foreach( string gr in games_raw ) {
                if ( gr.Length > 1 ) {
                    string[] row = gr.Trim().Split(',');

                    if ( row.Length > 12 ) {
                        games.Add(new ObteBexGame(row[0], row[1], row[2], row[3], row[4], row[5], row[6], row[7], row[8], row[9], row[10], row[11], row[12]));
                    }
                }
            }

            return games;
        }
    }

    /// <summary>
    /// Stores the five fields of one result line in the server's order as raw strings, with no
    /// parsing or validation.
    /// </summary>
    public class GameResult {
        public string Type { get; set; }
        public string Opponent { get; set; }
        public string Status { get; set; }
        public string Guid { get; set; }
        public string GameRef { get; set; }

        public GameResult(string type, string opponent, string status, string guid, string game_ref)
        {
            Type = type;
            Opponent = opponent;
            Status = status;
            Guid = guid;
            GameRef = game_ref;
        }
    }

    /// <summary>
    /// Stores one round's fields as raw strings, so callers must parse reactions or compare winners
    /// themselves.
    /// </summary>
    public class GameRoundSummary {
        public string Round { get; set; }
        public string MyReaction { get; set; }
        public string OppReaction { get; set; }
        public string Winner { get; set; }
        public string Opponent { get; set; }

        public GameRoundSummary(string round, string my_reaction, string opp_reaction, string winner, string opponent)
        {
            Round = round;
            MyReaction = my_reaction;
            OppReaction = opp_reaction;
            Winner = winner;
            Opponent = opponent;
        }
    }
}
