// Stand-in of the game's server: ObteBex's RacingServer stand-in, state in memory per instance.
// The accounts, games, open random requests, rerun purchases, push registrations, feedback and posts
// taken (path, and whether over TLS) that one Server holds; read and change them only under Sync.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RacingServer
{
    public sealed class State
    {
        public const int ComputerRef = 0;
        public const string ComputerName = "Computer";

        public object Sync { get; } = new object();
        public List<Account> Users { get; } = new List<Account>();
        public List<Game> Games { get; } = new List<Game>();
        public List<RandomRequest> RandomRequests { get; } = new List<RandomRequest>();
        public List<RerunPurchase> Purchases { get; } = new List<RerunPurchase>();
        public Dictionary<string, string> PushRegistrations { get; } = new Dictionary<string, string>();
        public List<FeedbackEntry> Feedback { get; } = new List<FeedbackEntry>();
        public List<Post> Posts { get; } = new List<Post>();
        public Random Random { get; } = new Random();

        public Account FindUser(int userRef) => Users.FirstOrDefault(u => u.Ref == userRef);

        public Account FindUser(string name) =>
            Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool NameTaken(string name) =>
            string.Equals(name, ComputerName, StringComparison.OrdinalIgnoreCase) || FindUser(name) != null;

        public bool EmailTaken(string email) =>
            email.Length > 0 && Users.Any(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

        public string NameOf(int userRef) => userRef == ComputerRef ? ComputerName : FindUser(userRef)?.Name ?? "";

        public Game FindGame(string guid, int gameRef) => Games.FirstOrDefault(g => g.Ref == gameRef && g.Guid == guid);

        public Account AddUser(string name, string email, string password, bool guest)
        {
            var user = new Account { Ref = Users.Count + 1, Email = email, Password = password, Guest = guest };
            user.Name = guest ? "Guest" + user.Ref : name;
            Users.Add(user);
            return user;
        }

        public Game AddGame(string tree, int rounds, GamePlayer one, GamePlayer two, bool accepted)
        {
            var game = new Game(Games.Count + 1, Guid.NewGuid().ToString("N"), tree, rounds, one, two) { Accepted = accepted };
            Games.Add(game);
            return game;
        }
    }

    /// <summary>A player's account; a guest has no password and is named Guest&lt;ref&gt;.</summary>
    public sealed class Account
    {
        public int Ref { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool Guest { get; set; }
        public int Reruns { get; set; }
    }

    /// <summary>One side of a game; Ref is State.ComputerRef for the computer.</summary>
    public sealed class GamePlayer
    {
        public GamePlayer(int userRef, double dialin, double rollout, string lane)
        {
            Ref = userRef;
            Dialin = dialin;
            Rollout = rollout;
            Lane = lane;
        }

        public int Ref { get; }
        public double Dialin { get; set; }
        public double Rollout { get; set; }
        public string Lane { get; }
        public List<double> Reactions { get; } = new List<double>();
    }

    /// <summary>A game: One is player 1 (left lane, who asked first), Two is player 2 (right lane).</summary>
    public sealed class Game
    {
        public Game(int gameRef, string guid, string tree, int rounds, GamePlayer one, GamePlayer two)
        {
            Ref = gameRef;
            Guid = guid;
            Tree = tree;
            Rounds = rounds;
            One = one;
            Two = two;
        }

        public int Ref { get; }
        public string Guid { get; }
        public string Tree { get; }
        public int Rounds { get; }
        public GamePlayer One { get; }
        public GamePlayer Two { get; }
        public bool Accepted { get; set; }

        public bool Finished => One.Reactions.Count >= Rounds && Two.Reactions.Count >= Rounds;
        public int RoundsBothPosted => Math.Min(One.Reactions.Count, Two.Reactions.Count);

        public GamePlayer Side(int userRef) => One.Ref == userRef ? One : Two.Ref == userRef ? Two : null;
        public GamePlayer Other(GamePlayer side) => side == One ? Two : One;

        /// <summary>The lower reaction that is not negative wins; null when both red-lit or equal.</summary>
        public GamePlayer RoundWinner(int round)
        {
            double one = One.Reactions[round], two = Two.Reactions[round];
            if ((one < 0 && two < 0) || one == two)
            {
                return null;
            }
            return two < 0 || (one >= 0 && one < two) ? One : Two;
        }

        /// <summary>More rounds won, then the lower total reaction; player 1 on a full tie.</summary>
        public GamePlayer Winner()
        {
            int one = Enumerable.Range(0, Rounds).Count(i => RoundWinner(i) == One);
            int two = Enumerable.Range(0, Rounds).Count(i => RoundWinner(i) == Two);
            if (one != two)
            {
                return one > two ? One : Two;
            }
            return Two.Reactions.Take(Rounds).Sum() < One.Reactions.Take(Rounds).Sum() ? Two : One;
        }
    }

    public sealed record RandomRequest(int UserRef, string Tree, int Rounds, double Dialin, double Rollout);

    public sealed record RerunPurchase(int UserRef, string Token, string OrderId, string ProductId, bool Paid)
    {
        public bool Consumed { get; set; }
    }

    public sealed record FeedbackEntry(string Name, string Email, string Msg);

    public sealed record Post(string Path, bool Tls);
}
