/*
 * Holds the state of one head-to-head game and makes the server calls for it. The long constructor
 * parses the string fields of a game listing, maps the lane and tree values onto their two allowed
 * forms, and sets both dial-ins to 11.0 on pro_400 trees. The empty constructor lets XmlSerializer
 * build an object and fill it through the properties. Each network method POSTs a form-encoded
 * body identified by _guid, _gameRef and a user reference, reads the whole reply, and takes its
 * answer from comma-separated lines. PostRound also advances _roundsComplete, which CurrentRound
 * reports plus one.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;
using Xamarin.InAppBilling;
using Android.Content;

namespace ObteBex
{
    public class ObteBexGame
    {
        private bool _myTurn;
        private int _rounds;
        private string _guid;
        private int _roundsComplete;
        private int _gameRef;
        private string _opp = "";
        /// <summary>
        /// These defaults remain only on objects built by the empty constructor; the long
        /// constructor overwrites every field.
        /// </summary>
        private double _myDialin = 11.0d;
        private double _myRollout = .290d;
        private string _myLane = "left";
        private double _oppDialin = 11.0d;
        private double _oppRollout = .290d;
        private string _oppLane = "right";
        private string _treeType = "sportsman_500";


        // Constructor
        public ObteBexGame(string myTurn, string rounds, string guid, string opp_username, string user_dial, string user_roll, string user_lane,
            string opp_dial, string opp_roll, string opp_lane, string tree, string rounds_comp, string game_ref)
        {
            // Only the exact string "1" means it is this player's turn; "0", "true" or anything
            // else gives false.
            _myTurn = myTurn.Equals("1");
            // Convert.ToInt32 throws FormatException on non-numeric text and returns 0 for a null
            // string; rounds_comp and game_ref below follow the same rule.
            _rounds = Convert.ToInt32(rounds);
            _guid = guid;
            _opp = opp_username;
            // Parsed with the invariant culture, so "10.95" reads as 10.95 even where the device
            // locale uses a comma as the decimal separator.
            _myDialin = Convert.ToDouble(user_dial, CultureInfo.InvariantCulture);
            _myRollout = Convert.ToDouble(user_roll, CultureInfo.InvariantCulture);
            // Any value other than "left" becomes "right", so each lane field holds one of the
            // two.
            _myLane = (user_lane.Equals("left"))? "left" : "right";
            _oppDialin = Convert.ToDouble(opp_dial, CultureInfo.InvariantCulture);
            _oppRollout = Convert.ToDouble(opp_roll, CultureInfo.InvariantCulture);
            _oppLane = (opp_lane.Equals("left"))? "left" : "right";
            // Any tree name except sportsman_500 is treated as pro_400.
            _treeType = (tree.Equals("sportsman_500")) ? "sportsman_500" : "pro_400";

            //set dialins to 11.0 for pro trees: (no reaction affect)
            if (_treeType.Equals("pro_400"))
            {
                _myDialin = 11.0;
                _oppDialin = 11.0;
            }

            _roundsComplete = Convert.ToInt32(rounds_comp);
            _gameRef = Convert.ToInt32(game_ref);
        }
        //Xml Constructor
        public ObteBexGame()
        {

        }
        /// <summary>
        /// Reports the purchase token to the server as used, together with the reference of the
        /// user built from parent. The reply is read into msgString but never examined, so the
        /// method either returns normally or throws from the web request.
        /// </summary>
        public void Consume(string token, Context parent)
        {
            User user = new User(parent);

            var URI = "http://www.racetree.example/tools/csv/consume.php";
            string parameters = "application=ObteBex&token=" + token + "&user_ref=" + user.UserRef.ToString();

            System.Net.WebRequest req = System.Net.WebRequest.Create(URI);
            req.Method = "POST";
            byte[] sentData = Encoding.UTF8.GetBytes(parameters);
            req.ContentType = "application/x-www-form-urlencoded";

            Stream sendStream = req.GetRequestStream();
            sendStream.Write(sentData, 0, sentData.Length);
            sendStream.Close();

            System.Net.WebResponse res = req.GetResponse();
            Stream ReceiveStream = res.GetResponseStream();
            StreamReader sr = new StreamReader(ReceiveStream, Encoding.GetEncoding("utf-8"));

            //Read 
            Char[] read = new Char[256];
            //Read first 256 characters
            string msgString = "";
            int count = sr.Read(read, 0, 256);

            do
            {
                msgString += new String(read);
                Array.Clear(read, 0, read.Length); 
                count = sr.Read(read, 0, 256);
            } while (count > 0);

            sr.Close();
            ReceiveStream.Close();
            res.Close();                    
        }

        /// <summary>
        /// Asks the server whether this user's purchase has been consumed. Each reply line longer
        /// than one character is split on commas. A field 0 of "0" means not consumed and any other
        /// value means consumed, and a non-empty field 1 overwrites token. With several lines the
        /// last one wins. With no qualifying line the result stays true and token is left
        /// unchanged. Example: the reply "0,abc" returns false and sets token to "abc". A
        /// qualifying line without a comma throws IndexOutOfRangeException.
        /// </summary>
        public bool IsConsumed(int user, ref string token)
        {
            bool consumed = true;

            var URI = "http://www.racetree.example/tools/csv/is_consumed.php";
            string parameters = "application=ObteBex&user_ref=" + user.ToString();

            System.Net.WebRequest req = System.Net.WebRequest.Create(URI);
            req.Method = "POST";
            byte[] sentData = Encoding.UTF8.GetBytes(parameters);
            req.ContentType = "application/x-www-form-urlencoded";

            Stream sendStream = req.GetRequestStream();
            sendStream.Write(sentData, 0, sentData.Length);
            sendStream.Close();

            System.Net.WebResponse res = req.GetResponse();
            Stream ReceiveStream = res.GetResponseStream();
            StreamReader sr = new StreamReader(ReceiveStream, Encoding.GetEncoding("utf-8"));

            //Read 
            Char[] read = new Char[256];
            //Read first 256 characters
            string msgString = "";
            // Reads in 256-character chunks until Read returns 0; new String(read, 0, count) keeps
            // only the characters actually read in each chunk.
            int count = sr.Read(read, 0, 256);

            do
            {
                msgString += new String(read, 0, count);
                Array.Clear(read, 0, read.Length);
                count = sr.Read(read, 0, 256);
            } while (count > 0);

            sr.Close();
            ReceiveStream.Close();
            res.Close();

            string[] lines = msgString.Split('\n');
            System.Console.WriteLine("msg = " + msgString);
            foreach (string line in lines)
            {
                if (line.Length > 1)
                {
                    var breaksup = line.Split(',');
                    if (breaksup[0].Equals("0"))
                    {
                        consumed = false;
                    }
                    else
                    {
                        consumed = true;
                    }

                    if (breaksup[1].Length > 0)
                    {
                        token = breaksup[1];
                    }
                }
            }
            

            return consumed;
        }
        
        /// <summary>
        /// Reports a rerun purchase for this game. The Purchase is XML-serialized and sent with its
        /// token, order id and product id, the billing response code, _guid, _gameRef and the user
        /// reference. The result is field 1 of the last reply line longer than one character, so
        /// "1,2" gives 2. An empty reply gives 0.
        /// </summary>
        public int PostRerunPurchase(int response, Xamarin.InAppBilling.Purchase purchase, int user)
        {
            int retVal = 0;

            // The serializer is built from the object's runtime type, so any fields a subclass
            // adds are included in purchaseString.
            XmlSerializer reqSerializer = new XmlSerializer(purchase.GetType());
            String purchaseString = "";
            using (StringWriter textWriter = new StringWriter())
            {
                reqSerializer.Serialize(textWriter, purchase);
                purchaseString = textWriter.ToString();
            }

            var URI = "http://www.racetree.example/tools/csv/post_reruns.php";

            string parameters = "application=ObteBex" +
                "&purchase_token=" + purchase.PurchaseToken +
                "&response=" + response.ToString() +
                "&guid=" + _guid +
                "&game_ref=" + _gameRef +
                "&order_id=" + purchase.OrderId +
                "&product_id=" + purchase.ProductId +    
                "&user_ref=" + user.ToString() +
                "&purchase=" + purchaseString;

            System.Net.WebRequest req = System.Net.WebRequest.Create(URI);

            req.Method = "POST";
            byte[] sentData = Encoding.UTF8.GetBytes(parameters);
            req.ContentType = "application/x-www-form-urlencoded";

            Stream sendStream = req.GetRequestStream();
            sendStream.Write(sentData, 0, sentData.Length);
            sendStream.Close();

            System.Net.WebResponse res = req.GetResponse();
            Stream ReceiveStream = res.GetResponseStream();
            StreamReader sr = new StreamReader(ReceiveStream, Encoding.GetEncoding("utf-8"));

            //Read 
            Char[] read = new Char[256];
            //Read first 256 characters
            string msgString = "";
            int count = sr.Read(read, 0, 256);

            do
            {
                msgString += new String(read, 0, count);
                Array.Clear(read, 0, read.Length);
                count = sr.Read(read, 0, 256);
            } while (count > 0);

            sr.Close();
            ReceiveStream.Close();
            res.Close();

            var lines = msgString.Split('\n');

            foreach (var line in lines)
            {
                if (line.Length > 1)
                {
                    var breaksup = line.Split(',');
                    // Convert.ToInt16 throws OverflowException for values above 32767 and
                    // FormatException for non-numeric text; a line with no comma throws
                    // IndexOutOfRangeException.
                    retVal = Convert.ToInt16(breaksup[1]);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the rerun count the server holds for this user in this game, taken from field 0
        /// of the last non-empty reply line, or 0 for an empty reply. The check is Length &gt; 0,
        /// so a one-character reply such as "3" counts here, while the other parsers in this class
        /// need at least two characters.
        /// </summary>
        public int GetReruns(int user)
        {
            int rerunCount = 0;

            var URI = "http://www.racetree.example/tools/csv/get_reruns.php";
            string parameters = "application=ObteBex&guid=" + 
                _guid + 
                "&game_ref=" + _gameRef + 
                "&user_ref=" + user.ToString();

            System.Net.WebRequest req = System.Net.WebRequest.Create(URI);
            req.Method = "POST";
            byte[] sentData = Encoding.UTF8.GetBytes(parameters);
            req.ContentType = "application/x-www-form-urlencoded";

            Stream sendStream = req.GetRequestStream();
            sendStream.Write(sentData, 0, sentData.Length);
            sendStream.Close();

            System.Net.WebResponse res = req.GetResponse();
            Stream ReceiveStream = res.GetResponseStream();
            StreamReader sr = new StreamReader(ReceiveStream, Encoding.GetEncoding("utf-8"));

            //Read 
            Char[] read = new Char[256];
            //Read first 256 characters
            string msgString = "";
            int count = sr.Read(read, 0, 256);

            do
            {
                msgString += new String(read, 0, count);
                Array.Clear(read, 0, read.Length); 
                count = sr.Read(read, 0, 256);
            } while (count > 0);

            sr.Close();
            ReceiveStream.Close();
            res.Close();

            var lines = msgString.Split('\n');

            foreach (var line in lines)
            {
                if (line.Length > 0)
                {
                    var breaksup = line.Split(',');
                    rerunCount = Convert.ToInt16(breaksup[0]);
                }
            }

            return rerunCount;
        }
        /// <summary>
        /// Posts one round's reaction time, formatted to three decimals with the invariant culture,
        /// so 0.0456 is sent as "0.046". A rerun adds rr=1 and leaves _roundsComplete unchanged. A
        /// normal round increments it, which moves CurrentRound on. Returns field 1 of the last
        /// reply line longer than one character, or 0 when there is none.
        /// </summary>
        public int PostRound(double reaction, int user, bool is_rerun)
        {

            int retVal = 0;

            var URI = "http://www.racetree.example/tools/csv/post_round.php";
            string parameters = "application=ObteBex&reaction=" + 
                reaction.ToString("F3", CultureInfo.InvariantCulture) + 
                "&guid=" + 
                _guid + 
                "&game_ref=" + _gameRef + 
                "&user_ref=" + user.ToString();

            if (is_rerun)
            {
                parameters += "&rr=1"; //0 = no rerun, 1 = rerun
            }
            System.Net.WebRequest req = System.Net.WebRequest.Create(URI);
            req.Method = "POST";
            byte[] sentData = Encoding.UTF8.GetBytes(parameters);
            req.ContentType = "application/x-www-form-urlencoded";

            Stream sendStream = req.GetRequestStream();
            sendStream.Write(sentData, 0, sentData.Length);
            sendStream.Close();

            System.Net.WebResponse res = req.GetResponse();
            Stream ReceiveStream = res.GetResponseStream();
            StreamReader sr = new StreamReader(ReceiveStream, Encoding.GetEncoding("utf-8"));

            //Read 
            Char[] read = new Char[256];
            //Read first 256 characters
            string msgString = "";
            int count = sr.Read(read, 0, 256);

            do
            {
                msgString += new String(read, 0, count);
                Array.Clear(read, 0, read.Length); 
                count = sr.Read(read, 0, 256);
            } while (count > 0);

            sr.Close();
            ReceiveStream.Close();
            res.Close();

            // The count is raised only after the reply has been read, so a request that throws
            // leaves it unchanged.
            if (!is_rerun)
            {
                _roundsComplete++;                
            }

            var lines = msgString.Split('\n');

            foreach (var line in lines)
            {
                if (line.Length > 1)
                {
                    var breaksup = line.Split(',');
                    retVal = Convert.ToInt16(breaksup[1]);
                }
            }

            return retVal;
        }

        public bool MyTurn
        {
            get
            {
                return _myTurn;
            }
            set
            {
                _myTurn = value;
            }
        }
        
        /// <summary>
        /// The long constructor stores either "sportsman_500" or "pro_400" here, but the setter
        /// accepts any string.
        /// </summary>
        public string Type
        {
            get
            {
                return _treeType;
            }
            set
            {
                _treeType = value;
            }
        }        
        
        public string Opponent
        {
            get
            {
                return _opp;
            }
            set
            {
                _opp = value;
            }
        }

        /// <summary>
        /// Setting this does not apply the pro_400 rule again; only the long constructor forces
        /// 11.0.
        /// </summary>
        public double MyDialin
        {
            get
            {
                return _myDialin;
            }
            set
            {
                _myDialin = value;
            }
        }

        public double OppDialin
        {
            get
            {
                return _oppDialin;
            }
            set
            {
                _oppDialin = value;
            }
        }
        //"left" or "right"
        public string MyLane
        {
            get
            {
                return _myLane;
            }
            set
            {
                _myLane = value;
            }
        }

        public double MyRollout
        {
            get
            {
                return _myRollout;
            }
            set
            {
                _myRollout = value;
            }
        }

        public int Rounds
        {
            get
            {
                return _rounds;
            }
            set
            {
                _rounds = value;
            }
        }
        
        /// <summary>
        /// One more than the completed count: with 2 rounds done it reads 3, and setting 3 stores 2
        /// back.
        /// </summary>
        public int CurrentRound
        {
            get
            {
                return _roundsComplete + 1;
            }
            set
            {
                 _roundsComplete = value - 1;
            }
        }

        public int Ref
        {
            get
            {
                return _gameRef;
            }
            set
            {
                _gameRef = value;
            }
        }

        public string Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        
    }
}
