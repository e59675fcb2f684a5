/*
 * Plays games to an end through the app's User and ObteBexGame classes and then checks what the
 * invitations, results, round details, rematch and awards screens show. Match pairs two phones by
 * random requests, Computer starts a game against the computer with the form's default choices,
 * and Play posts reactions into the first game where it is the player's turn, then refreshes the
 * main screen. Row builds a list row through the adapter so its texts and background can be read
 * by resource id.
 */
using System.Globalization;
using System.Linq;
using Android;
using Android.Views;
using Android.Widget;
using RacingServer;
using Xunit;
using static ObteBex.Resource;

namespace ObteBex.Tests
{
    public class ResultsTests : PhoneTest
    {
        // The computer reacts in 0.010 to 0.400: these always win or lose a round.
        private static readonly double[] Fast = { 0.001, 0.001, 0.001, 0.001, 0.001 }, Slow = { 0.5, 0.5, 0.5, 0.5, 0.5 };

        // Both ask for a random game on tree 0 (Sportsman) or 1 (Pro), which matches them.
        private static void Match(Device a, Device b, int tree)
        {
            // a asks first and waits, and b's request matches it, so a is player 1 in the new
            // game.
            foreach (Device p in new[] { a, b })
            {
                p.Run("tap btnRandom");
                p.Run("pick spinTrees " + tree);
                p.Run("tap btnOK");
            }
        }

        private static void Computer(Device p, params double[] reactions)
        {
            p.Run("tap btnComputer");
            // A fresh phone's defaults are 5 Sportsman rounds, matching the five entries of Fast
            // and Slow.
            p.Run("tap btnOK");
            Play(p, reactions);
        }

        // Posts rounds in the first game waiting on this player.
        private static void Play(Device p, params double[] reactions)
        {
            var user = new User(p.Top);
            ObteBexGame game = user.GetGameStats().GetGames().First(g => g.MyTurn);
            foreach (double r in reactions)
                game.PostRound(r, user.UserRef, false);
            p.Run("tap btnRefresh");
        }

        /// <summary>
        /// A null convertView makes the adapter build a new row.
        /// </summary>
        private static View Row(Device p, string list, int i) => p.Find<ListView>(list).Adapter.GetView(i, null, null);

        private static string Text(View row, int id) => ((TextView)row.FindViewById(id)).Text;

        private static bool Shown(Device p, int id) => p.Top.FindViewById<View>(id).Visibility == ViewStates.Visible;

        [Fact]
        public void InvitesAreAcceptedOneByOneAndTurnActiveOnAPhoneWithCommaDecimals()
        {
            // German formatting uses a comma for decimals, so the rollout reads 0,290 and 10,50 is
            // typed; PhoneTest puts the culture back on dispose.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Device alice = SignUp(Phone, "alice"), bob = SignUp(NewPhone(), "bob");
            Match(alice, bob, 0);
            Match(alice, bob, 1);
            // Each Play takes bob's first game waiting on him, so the two calls fill both matched
            // games; bob then rematches each of his results, sending alice two invitations with
            // bob as player 1.
            Play(bob, Slow);
            Play(bob, Slow);
            var user = new User(bob.Top);
            foreach (GameResult result in user.GetGameStats().GetResults())
                user.Rematch(result);

            alice.Run("tap btnRefresh");
            alice.Run("tap btnInvite");
            alice.Run("item lvInvites 0");
            Assert.Equal("Sportsman (0.500)", alice.Find<TextView>("txtTree").Text);
            Assert.Equal("5", alice.Find<TextView>("txtRounds").Text);
            Assert.Equal("bob", alice.Find<TextView>("txtOpponent").Text);
            Assert.Equal("0,290", alice.Find<EditText>("txtRollout").Text);
            // Typing nothing empties the dial-in, which OK turns down with a toast.
            alice.Run("type txtDialin");
            alice.Run("tap btnOK");
            Assert.IsType<InviteDetails>(alice.Top);
            Assert.Equal("Please enter a dial-in and a rollout.", alice.Toasts.Last());
            alice.Run("type txtDialin 10,50");
            alice.Run("tap btnOK");
            Assert.Equal(1, alice.Find<ListView>("lvInvites").Adapter.Count);
            alice.Run("item lvInvites 0");
            Assert.Equal("Pro (0.400)", alice.Find<TextView>("txtTree").Text);
            // On Pro the dial-in is disabled and accepting needs none.
            Assert.False(alice.Find<EditText>("txtDialin").Enabled);
            alice.Run("tap btnOK");

            Assert.IsType<MainActivity>(alice.Top);
            // The first two games are the matches; the rest are bob's rematches, now accepted.
            Game[] games = Server.State.Games.Skip(2).ToArray();
            Assert.All(games, g => Assert.True(g.Accepted && g.One.Ref == 2 && g.Two.Ref == 1));
            // The Sportsman invite took the typed 10.5 dial-in and the default rollout.
            Assert.Equal((10.5, 0.29), (games[0].Two.Dialin, games[0].Two.Rollout));
        }

        [Fact]
        public void ResultsShowWinnersBlueWhenLostOrWaitOnOpponent()
        {
            Device alice = SignUp(Phone, "alice"), bob = SignUp(NewPhone(), "bob");
            Match(alice, bob, 0);
            // alice ends with three games: the one with bob, where only she has played, a computer
            // game won in every round and one lost in every round.
            Play(alice, Fast);
            Computer(alice, Fast);
            Computer(alice, Slow);

            alice.Run("tap btnResults");
            View won = Row(alice, "lvResults", 1), lost = Row(alice, "lvResults", 2);
            // The unfinished game has no winner name yet.
            Assert.Equal("Winner: ", Text(Row(alice, "lvResults", 0), Id.grid_item_status));
            Assert.Equal("Winner: alice", Text(won, Id.grid_item_status));
            Assert.Null(won.FindViewById(Id.ll1).Background);
            Assert.Equal("Winner: Computer", Text(lost, Id.grid_item_status));
            Assert.Equal("active_bg_blue", lost.FindViewById(Id.ll1).Background.ToString());
            // Reusing the blue row for the won game clears the background, so a recycled row does
            // not carry it over.
            Assert.Null(alice.Find<ListView>("lvResults").Adapter.GetView(1, lost, null).FindViewById(Id.ll1).Background);

            // Opening the unfinished game only toasts and leaves the list open.
            alice.Run("item lvResults 0");
            Assert.IsType<Results>(alice.Top);
            Assert.Equal("Waiting on Opponent", alice.Toasts.Last());
        }

        [Fact]
        public void DetailsListRoundsWithReactionsAndWinner()
        {
            SignUp(Phone, "alice");
            // Only round 2 is 0.5, which the computer always beats.
            Computer(Phone, 0.001, 0.5, 0.001, 0.001, 0.001);
            Phone.Run("tap btnResults");
            Phone.Run("item lvResults 0");

            Assert.Equal(5, Phone.Find<ListView>("lvDetailedResults").Adapter.Count);
            View first = Row(Phone, "lvDetailedResults", 0), second = Row(Phone, "lvDetailedResults", 1);
            Assert.Equal("Round 1 Winner: alice", Text(first, Id.grid_winner));
            Assert.Equal("You: 0.001", Text(first, Id.grid_user1));
            // The computer's reaction is not fixed, so only its start is checked.
            Assert.StartsWith("Computer: 0.", Text(first, Id.grid_user2));
            Assert.Equal("Round 2 Winner: Computer", Text(second, Id.grid_winner));
        }

        [Fact]
        public void RematchFromTheLoserInvitesTheWinner()
        {
            Device alice = SignUp(Phone, "alice"), bob = SignUp(NewPhone(), "bob");
            Match(alice, bob, 0);
            Play(alice, Fast);
            Play(bob, Slow);

            bob.Run("tap btnResults");
            bob.Run("item lvResults 0");
            bob.Run("tap btnRematch");
            // Find fails if the dialog has no You Lost text; its buttons are tapped by their
            // labels.
            bob.Find<TextView>("You Lost");
            bob.Run("tap Yes!");

            Assert.Null(bob.Dialog);
            Assert.Equal("Rematch submitted!", bob.Toasts.Last());
            Game rematch = Server.State.Games.Last();
            // bob, the loser, is player 1 of the new unaccepted game and alice player 2.
            Assert.True(!rematch.Accepted && rematch.One.Ref == 2 && rematch.Two.Ref == 1);
        }

        [Fact]
        public void RematchIsOfferedOnlyFromRematchNoThanksDeclines()
        {
            SignUp(Phone, "alice");
            Computer(Phone, Fast);
            Phone.Run("tap btnResults");
            Phone.Run("item lvResults 0");
            // Going back from the details opens no dialog; only btnRematch does.
            Phone.Run("back");
            Assert.Null(Phone.Dialog);

            Phone.Run("item lvResults 0");
            Phone.Run("tap btnRematch");
            Phone.Find<TextView>("You Won!");
            Phone.Run("tap No, thanks");
            Assert.Null(Phone.Dialog);
            Assert.Single(Server.State.Games);

            Phone.Run("item lvResults 0");
            Phone.Run("tap btnRematch");
            Phone.Run("tap Yes!");
            Game rematch = Server.State.Games[1];
            // A rematch against the computer is accepted at once.
            Assert.True(rematch.Accepted && rematch.Two.Ref == State.ComputerRef);
        }

        [Fact]
        public void AwardsCountOnlyGamesWon()
        {
            Device alice = SignUp(Phone, "alice"), bob = SignUp(NewPhone(), "bob");
            Match(alice, bob, 0);
            Play(alice, Fast);
            // alice has four wins here: the game with bob is unfinished and one computer game is
            // lost, so the 5-win award stays hidden.
            Computer(alice, Slow);
            for (int i = 0; i < 4; i++)
                Computer(alice, Fast);
            alice.Run("tap btnAwards");
            Assert.False(Shown(alice, Id.img5win));

            alice.Run("back");
            Computer(alice, Fast);
            alice.Run("tap btnAwards");
            Assert.True(Shown(alice, Id.img5win));
            // Five wins show the 5-win award but not the 10-win one.
            Assert.False(Shown(alice, Id.img10win));
        }

        [Fact]
        public void PerfectLightNeedsTheUsersOwnZeroInAFinishedGame()
        {
            Device alice = SignUp(Phone, "alice"), bob = SignUp(NewPhone(), "bob");
            Match(alice, bob, 0);
            // alice's 0 in round 1 does not count while bob has posted only one of five rounds.
            Play(alice, 0, 0.2, 0.2, 0.2, 0.2);
            Play(bob, 0.1);
            alice.Run("tap btnAwards");
            Assert.False(Shown(alice, Id.imgperflight));

            alice.Run("back");
            // bob's four more rounds finish the game; alice gets the award and bob, with no zero,
            // does not.
            Play(bob, 0.1, 0.1, 0.1, 0.1);
            alice.Run("tap btnAwards");
            bob.Run("tap btnAwards");
            Assert.True(Shown(alice, Id.imgperflight));
            Assert.False(Shown(bob, Id.imgperflight));
        }
    }
}
