// Stand-in of the game's server: ObteBex's RacingServer stand-in, state in memory per instance.
// An ASP.NET Core minimal API answering the app's form posts in plain text, routed by path only
// (the app reaches it through an HTTP proxy setting, so requests come in absolute form; an https call
// comes as a CONNECT, tunnelled to the server's own TLS endpoint, whose certificate is made at start).
using System;
using System.Buffers;
using System.Globalization;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using static System.FormattableString;

namespace RacingServer
{
    public sealed class Server : IDisposable
    {
        private readonly WebApplication _app;
        private readonly int _tlsPort;

        public string Url { get; }
        public State State { get; } = new State();

        /// <summary>The self-signed certificate of the TLS endpoint, made for the app's server host names.</summary>
        public X509Certificate2 Certificate { get; } = SelfSigned("www.racing-stats.example", "www.racetimer.example");

        /// <summary>Builds and starts the server on an http url; port 0 picks a free port. The TLS endpoint takes a free port.</summary>
        public Server(string urls)
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(Server).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.ClearProviders();
            var address = new Uri(urls);
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                kestrel.Listen(IPAddress.Parse(address.Host), address.Port, http => http.Use(next => connection => Tunnel(connection, next)));
                kestrel.Listen(IPAddress.Loopback, 0, tls => tls.UseHttps(Certificate));
            });
            _app = builder.Build();

            Tool("validate_user", ValidateUser);
            Tool("is_available_user", IsAvailableUser);
            Tool("create_account", CreateAccount);
            Tool("guest_user", GuestUser);
            Tool("convert_account", ConvertAccount);
            Tool("get_push_registration", GetPushRegistration);
            Tool("register_push", RegisterPush);
            Tool("create_random_game", CreateRandomGame);
            Tool("create_computer_game", CreateComputerGame);
            Tool("game_stats", GameStats);
            Tool("active_games", ActiveGames);
            Tool("game_invites", GameInvites);
            Tool("accept_game", AcceptGame);
            Tool("rematch", Rematch);
            Tool("post_round", PostRound);
            Tool("get_reruns", GetReruns);
            Tool("post_reruns", PostReruns);
            Tool("is_consumed", IsConsumed);
            Tool("consume", Consume);
            Tool("game_results", GameResults);
            Tool("get_rounds", GetRounds);
            Map("/feedback/post.php", PostFeedback);

            _app.StartAsync().GetAwaiter().GetResult();
            Url = _app.Urls.First(u => u.StartsWith("http:"));
            _tlsPort = new Uri(_app.Urls.First(u => u.StartsWith("https:"))).Port;
        }

        private static X509Certificate2 SelfSigned(params string[] hosts)
        {
            using RSA key = RSA.Create(2048);
            var request = new CertificateRequest("CN=RacingServer stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            foreach (string host in hosts)
            {
                names.AddDnsName(host);
            }
            request.CertificateExtensions.Add(names.Build());
            using X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
        }

        /// <summary>A proxy's CONNECT is answered and its bytes carried to the TLS endpoint; anything else goes on to HTTP.</summary>
        private async Task Tunnel(ConnectionContext connection, ConnectionDelegate next)
        {
            var input = connection.Transport.Input;
            while (true)
            {
                ReadResult read = await input.ReadAsync();
                string head = Encoding.ASCII.GetString(read.Buffer.ToArray());
                if (!"CONNECT ".StartsWith(head.Substring(0, Math.Min(8, head.Length))) || read.IsCompleted)
                {
                    input.AdvanceTo(read.Buffer.Start);
                    await next(connection);
                    return;
                }
                int end = head.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (end >= 0)
                {
                    input.AdvanceTo(read.Buffer.GetPosition(end + 4));
                    break;
                }
                input.AdvanceTo(read.Buffer.Start, read.Buffer.End);
            }
            await connection.Transport.Output.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
            using var tls = new TcpClient();
            await tls.ConnectAsync(IPAddress.Loopback, _tlsPort);
            Stream stream = tls.GetStream();
            await Task.WhenAny(input.CopyToAsync(stream), stream.CopyToAsync(connection.Transport.Output));
        }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }

        internal void WaitForShutdown() => _app.WaitForShutdown();

        private void Tool(string name, Func<IFormCollection, string> answer) => Map("/tools/csv/" + name + ".php", answer);

        private void Map(string path, Func<IFormCollection, string> answer)
        {
            _app.MapPost(path, async (HttpContext ctx) =>
            {
                IFormCollection form = await ctx.Request.ReadFormAsync();
                string text;
                lock (State.Sync)
                {
                    State.Posts.Add(new Post(path, ctx.Request.IsHttps));
                    text = answer(form);
                }
                return Results.Text(text, "text/plain; charset=utf-8", Encoding.UTF8);
            });
        }

        private static string Text(IFormCollection form, string key) => form[key].ToString();

        private static int Int(IFormCollection form, string key)
        {
            int.TryParse(Text(form, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
            return value;
        }

        private static double Number(IFormCollection form, string key)
        {
            double.TryParse(Text(form, key), NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
            return value;
        }

        // Accounts and push registrations

        /// <summary>A guest has no password, so only accounts with one can log in.</summary>
        private string ValidateUser(IFormCollection form)
        {
            Account user = State.FindUser(Text(form, "username"));
            return user == null || user.Password != Text(form, "user") ? "0" : Invariant($"1,{user.Ref},{(user.Guest ? 1 : 0)}");
        }

        private string IsAvailableUser(IFormCollection form) =>
            State.NameTaken(Text(form, "username")) || State.EmailTaken(Text(form, "email")) ? "0" : "1";

        private string CreateAccount(IFormCollection form)
        {
            string name = Text(form, "username");
            if (name.Length == 0 || State.NameTaken(name))
            {
                return "0";
            }
            Account user = State.AddUser(name, Text(form, "email"), Text(form, "password"), false);
            return Invariant($"1,{user.Ref}");
        }

        private string GuestUser(IFormCollection form) => Invariant($"1,{State.AddUser(null, "", null, true).Ref}");

        private string ConvertAccount(IFormCollection form)
        {
            Account user = State.FindUser(Int(form, "existing_user"));
            string name = Text(form, "username");
            if (user == null || !user.Guest || name.Length == 0 || (State.NameTaken(name) && State.FindUser(name) != user))
            {
                return "0";
            }
            user.Name = name;
            user.Email = Text(form, "email");
            user.Password = Text(form, "password");
            user.Guest = false;
            return Invariant($"1,{user.Ref}");
        }

        private string GetPushRegistration(IFormCollection form) =>
            State.PushRegistrations.TryGetValue(Text(form, "dev_id"), out string id) ? id : "expired";

        private string RegisterPush(IFormCollection form)
        {
            State.PushRegistrations[Text(form, "dev_id")] = Text(form, "registrationId");
            return "1";
        }

        private string PostFeedback(IFormCollection form)
        {
            State.Feedback.Add(new FeedbackEntry(Text(form, "name"), Text(form, "email"), Text(form, "msg")));
            return "1";
        }

        // Games

        private string CreateRandomGame(IFormCollection form)
        {
            Account user = State.FindUser(Int(form, "user_ref"));
            if (user == null)
            {
                return "0";
            }
            var request = new RandomRequest(user.Ref, Text(form, "tree_type"), Int(form, "rounds"), Number(form, "dialin"), Number(form, "rollout"));
            RandomRequest match = State.RandomRequests.FirstOrDefault(r => r.UserRef != user.Ref && r.Tree == request.Tree && r.Rounds == request.Rounds);
            if (match == null)
            {
                State.RandomRequests.Add(request);
                return "1";
            }
            State.RandomRequests.Remove(match);
            State.AddGame(request.Tree, request.Rounds,
                new GamePlayer(match.UserRef, match.Dialin, match.Rollout, "left"),
                new GamePlayer(user.Ref, request.Dialin, request.Rollout, "right"), true);
            return "1";
        }

        private string CreateComputerGame(IFormCollection form)
        {
            Account user = State.FindUser(Int(form, "user_ref"));
            if (user == null)
            {
                return "0";
            }
            double rollout = Number(form, "rollout");
            State.AddGame(Text(form, "tree_type"), Int(form, "rounds"),
                new GamePlayer(user.Ref, Number(form, "dialin"), rollout, "left"),
                new GamePlayer(State.ComputerRef, Number(form, "opp_dialin"), rollout, "right"), true);
            return "1";
        }

        private string GameStats(IFormCollection form)
        {
            int me = Int(form, "user_ref");
            int myTurn = 0, theirTurn = 0;
            foreach (Game game in State.Games.Where(g => g.Accepted && g.Side(me) != null))
            {
                GamePlayer side = game.Side(me);
                if (side.Reactions.Count < game.Rounds)
                {
                    myTurn++;
                }
                else if (game.Other(side).Reactions.Count < game.Rounds)
                {
                    theirTurn++;
                }
            }
            int invitesToMe = State.Games.Count(g => !g.Accepted && g.Two.Ref == me);
            int invitesFromMe = State.Games.Count(g => !g.Accepted && g.One.Ref == me);
            int openRandoms = State.RandomRequests.Count(r => r.UserRef == me);
            return Invariant($"1,{myTurn},{theirTurn},{invitesToMe},{invitesFromMe},{openRandoms}");
        }

        private string ActiveGames(IFormCollection form) =>
            GameRecords(Int(form, "user_ref"), (g, me) => g.Accepted && !g.Finished && g.Side(me) != null);

        private string GameInvites(IFormCollection form) =>
            GameRecords(Int(form, "user_ref"), (g, me) => !g.Accepted && g.Two.Ref == me);

        /// <summary>A record per chosen game, from the asker's side.</summary>
        private string GameRecords(int me, Func<Game, int, bool> chosen) =>
            string.Concat(State.Games.Where(g => chosen(g, me)).Select(g => GameRecord(g, me)));

        private string GameRecord(Game game, int me)
        {
            GamePlayer mine = game.Side(me), theirs = game.Other(mine);
            int posted = mine.Reactions.Count;
            return Invariant($"{(posted < game.Rounds ? 1 : 0)},{game.Rounds},{game.Guid},{State.NameOf(theirs.Ref)},") +
                Invariant($"{mine.Dialin:F2},{mine.Rollout:F3},{mine.Lane},{theirs.Dialin:F2},{theirs.Rollout:F3},{theirs.Lane},") +
                Invariant($"{game.Tree},{posted},{game.Ref};");
        }

        private string AcceptGame(IFormCollection form)
        {
            Game game = State.FindGame(Text(form, "guid"), Int(form, "game_ref"));
            if (game == null || game.Accepted || game.Two.Ref != Int(form, "player2_ref"))
            {
                return "0";
            }
            game.Two.Dialin = Number(form, "player2_dialin");
            game.Two.Rollout = Number(form, "player2_rollout");
            game.Accepted = true;
            return "1";
        }

        /// <summary>The posted game (guid, game_ref) and the asker's (user_ref) side of it, or null.</summary>
        private GamePlayer MySide(IFormCollection form, out Game game)
        {
            game = State.FindGame(Text(form, "guid"), Int(form, "game_ref"));
            return game?.Side(Int(form, "user_ref"));
        }

        private string Rematch(IFormCollection form)
        {
            GamePlayer mine = MySide(form, out Game game);
            if (mine == null)
            {
                return "0";
            }
            GamePlayer theirs = game.Other(mine);
            State.AddGame(game.Tree, game.Rounds,
                new GamePlayer(mine.Ref, mine.Dialin, mine.Rollout, "left"),
                new GamePlayer(theirs.Ref, theirs.Dialin, theirs.Rollout, "right"), theirs.Ref == State.ComputerRef);
            return "1";
        }

        /// <summary>Records the asker's next round, or with rr=1 replaces the last one for a rerun.</summary>
        private string PostRound(IFormCollection form)
        {
            Account user = State.FindUser(Int(form, "user_ref"));
            GamePlayer mine = MySide(form, out Game game);
            if (user == null || mine == null || !game.Accepted)
            {
                return Invariant($"0,{user?.Reruns ?? 0}\n");
            }
            bool rerun = Text(form, "rr") == "1";
            if (rerun ? user.Reruns <= 0 || mine.Reactions.Count == 0 : mine.Reactions.Count >= game.Rounds)
            {
                return Invariant($"0,{user.Reruns}\n");
            }
            double reaction = Number(form, "reaction");
            if (rerun)
            {
                mine.Reactions[mine.Reactions.Count - 1] = reaction;
                user.Reruns--;
            }
            else
            {
                mine.Reactions.Add(reaction);
                GamePlayer theirs = game.Other(mine);
                if (theirs.Ref == State.ComputerRef)
                {
                    theirs.Reactions.Add(Math.Round(0.010 + State.Random.NextDouble() * 0.390, 3));
                }
            }
            return Invariant($"1,{user.Reruns}\n");
        }

        private string GameResults(IFormCollection form)
        {
            int me = Int(form, "user_ref");
            var text = new StringBuilder();
            foreach (Game game in State.Games.Where(g => g.Accepted && g.Side(me) != null && g.Side(me).Reactions.Count >= g.Rounds))
            {
                string status = game.Finished ? State.NameOf(game.Winner().Ref) : "";
                string opponent = State.NameOf(game.Other(game.Side(me)).Ref);
                text.Append(Invariant($"{game.Tree},{opponent},{status},{game.Guid},{game.Ref}\n"));
            }
            return text.ToString();
        }

        private string GetRounds(IFormCollection form)
        {
            GamePlayer mine = MySide(form, out Game game);
            if (mine == null)
            {
                return "";
            }
            GamePlayer theirs = game.Other(mine);
            string opponent = State.NameOf(theirs.Ref);
            var text = new StringBuilder();
            for (int i = 0; i < game.RoundsBothPosted; i++)
            {
                GamePlayer winner = game.RoundWinner(i);
                string winnerName = winner == null ? "" : State.NameOf(winner.Ref);
                text.Append(Invariant($"{i + 1},{mine.Reactions[i]:F3},{theirs.Reactions[i]:F3},{winnerName},{opponent};"));
            }
            return text.ToString();
        }

        // Reruns and their purchases

        private string GetReruns(IFormCollection form) => Invariant($"{State.FindUser(Int(form, "user_ref"))?.Reruns ?? 0}\n");

        private string PostReruns(IFormCollection form)
        {
            Account user = State.FindUser(Int(form, "user_ref"));
            if (user == null)
            {
                return "0,0\n";
            }
            bool paid = Text(form, "response") == "0";
            string product = Text(form, "product_id");
            State.Purchases.Add(new RerunPurchase(user.Ref, Text(form, "purchase_token"), Text(form, "order_id"), product, paid));
            if (paid)
            {
                user.Reruns += product switch { "reruns_6" => 6, "reruns_14" => 14, "reruns_30" => 30, "reruns_63" => 63, _ => 0 };
            }
            return Invariant($"1,{user.Reruns}\n");
        }

        private string IsConsumed(IFormCollection form)
        {
            int me = Int(form, "user_ref");
            RerunPurchase purchase = State.Purchases.FirstOrDefault(p => p.UserRef == me && p.Paid && !p.Consumed);
            return purchase == null ? "1,\n" : "0," + purchase.Token + "\n";
        }

        private string Consume(IFormCollection form)
        {
            int me = Int(form, "user_ref");
            string token = Text(form, "token");
            RerunPurchase purchase = State.Purchases.FirstOrDefault(p => p.UserRef == me && p.Token == token && !p.Consumed);
            if (purchase == null)
            {
                return "0";
            }
            purchase.Consumed = true;
            return "1";
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            string urls = "http://127.0.0.1:8765", cert = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--urls")
                {
                    urls = args[i + 1];
                }
                else if (args[i] == "--cert")
                {
                    cert = args[i + 1];
                }
            }
            using (var server = new Server(urls))
            {
                if (cert != null)
                {
                    File.WriteAllText(cert, server.Certificate.ExportCertificatePem());
                }
                Console.WriteLine("RacingServer listening on " + server.Url);
                server.WaitForShutdown();
            }
        }
    }
}
