/*
 * Exercises the main screen and the screens it opens: the random and computer game forms, about
 * and feedback. Tests sign up, drive the phone by scripted commands and read back button
 * backgrounds, field texts, toasts, opened links and what Server.State recorded. Some tests put
 * games into Server.State directly, holding its Sync lock, and then tap btnRefresh to see how the
 * main screen reacts.
 */
using System.Linq;
using Android;
using Android.Widget;
using RacingServer;
using Xunit;

namespace ObteBex.Tests
{
    public class MainScreenTests : PhoneTest
    {
        /// <summary>
        /// Takes the device so buttons on a second phone can be read too; Text reads only the
        /// test's own Phone.
        /// </summary>
        private static string Bg(Device p, string name) => p.Find<Button>(name).Background.ToString();
        private string Text(string name) => Phone.Find<TextView>(name).Text;

        [Fact]
        public void MainScreenDimsEmptyButtonsToastsAndLightsThemOnRefresh()
        {
            SignUp(Phone, "mia");
            foreach (var b in new[] { "btnActive", "btnInvite", "btnResults" })
                Assert.Equal("menu_button_disabled", Bg(Phone, b));
            Phone.Run("tap btnActive");
            Phone.Run("tap btnInvite");
            Phone.Run("tap btnResults");
            // Skip(1) drops the Account created! toast left by SignUp.
            Assert.Equal(new[] { "No Active Games!", "No Invitations!", "No Results to Show!" }, Phone.Toasts.Skip(1));
            Assert.IsType<MainActivity>(Phone.Top);

            int me = Server.State.FindUser("mia").Ref;
            // User ref 99 has no account; an unaccepted game naming mia as player 2 is an
            // invitation, so only btnInvite lights.
            lock (Server.State.Sync)
                Server.State.AddGame("sportsman_500", 3, new GamePlayer(99, 11, 0.29, "left"), new GamePlayer(me, 11, 0.29, "right"), false);
            Phone.Run("tap btnRefresh");
            Assert.Equal("menu_button", Bg(Phone, "btnInvite"));
            Assert.Equal("menu_button_disabled", Bg(Phone, "btnActive"));
            Assert.Equal("menu_button_disabled", Bg(Phone, "btnResults"));

            // A one-round accepted game against the computer in which only mia has posted:
            // Finished is false since the computer has no reaction, yet both btnActive and
            // btnResults light.
            lock (Server.State.Sync)
                Server.State.AddGame("sportsman_500", 1, new GamePlayer(me, 11, 0.29, "left"), new GamePlayer(State.ComputerRef, 11, 0.29, "right"), true).One.Reactions.Add(0.1);
            Phone.Run("tap btnRefresh");
            Assert.Equal("menu_button", Bg(Phone, "btnActive"));
            Assert.Equal("menu_button", Bg(Phone, "btnResults"));

            Phone.Run("tap imgMasthead");
            Phone.Run("tap txtInstructions");
            // Links lists opened URLs in order: the masthead's first, then the instructions page.
            Assert.Equal(new[] { "http://www.racetree.example", "http://www.racetree.example/ptree/fenrenex_challenge_how_it_works/" }, Phone.Links);
        }

        [Fact]
        public void TheMainScreenRefreshesOnceAMinuteAfterAPauseAndResume()
        {
            SignUp(Phone, "rex");
            // Opening About and closing it pauses and resumes the main screen.
            Phone.Run("menu mnuAbout");
            Phone.Run("tap btnOK");
            int Refreshes() => Server.State.Posts.Count(p => p.Path == "/tools/csv/game_stats.php");
            int before = Refreshes();

            // After 61 seconds exactly one more game_stats post is expected.
            Phone.Run("wait 61");

            Assert.Equal(before + 1, Refreshes());
        }

        [Fact]
        public void RandomRequestWaitsOnTheMainScreenUntilASecondUserMatchesIt()
        {
            SignUp(Phone, "ria");
            Phone.Run("tap btnRandom");
            Assert.Equal(new[] { "11.00", "0.290" }, new[] { Text("txtDialin"), Text("txtRollout") });
            Assert.Equal("5", Phone.Find<Spinner>("spinRounds").SelectedItem.ToString());
            Assert.Equal("Sportsman (0.500)", Phone.Find<Spinner>("spinTrees").SelectedItem.ToString());
            Phone.Run("tap btnOK");
            Assert.Equal("Successfully submitted request!", Phone.Toasts.Last());
            Assert.IsType<MainActivity>(Phone.Top);
            Assert.Equal("Waiting on 1 Random Game Requests", Text("txtRands"));
            // ria is ref 1; record equality checks the tree key, 5 rounds, dial-in 11 and rollout
            // 0.29 together.
            Assert.Equal(new RandomRequest(1, "sportsman_500", 5, 11, 0.29), Server.State.RandomRequests.Single());

            // sam sends the same default choices, which match ria's waiting request instead of
            // adding a second one.
            var sam = SignUp(NewPhone(), "sam");
            sam.Run("tap btnRandom");
            sam.Run("tap btnOK");
            Assert.Empty(Server.State.RandomRequests);
            var game = Server.State.Games.Single();
            Assert.True(game.Accepted);
            // The waiting user becomes player 1 and the one who matched becomes player 2.
            Assert.Equal((1, 2), (game.One.Ref, game.Two.Ref));
            Assert.Equal("menu_button", Bg(sam, "btnActive"));

            // ria's screen shows the game only after a refresh; then the waiting-requests line is
            // gone, so Find throws.
            Phone.Run("tap btnRefresh");
            Assert.Equal("menu_button", Bg(Phone, "btnActive"));
            Assert.Throws<DeviceException>(() => Text("txtRands"));
        }

        [Fact]
        public void ComputerGameSendsBothDialinsAndShowsAnActiveGame()
        {
            SignUp(Phone, "cal");
            Phone.Run("tap btnComputer");
            Phone.Run("pick spinTrees 1");
            // The Pro tree disables the computer's dial-in field, so Sportsman is picked back
            // before typing it.
            Assert.False(Phone.Find<EditText>("txtOppDialin").Enabled);
            Phone.Run("pick spinTrees 0");
            Phone.Run("type txtDialin 9.80");
            Phone.Run("type txtOppDialin 10.50");
            // Index 0 is 3 rounds, as the game checked below shows.
            Phone.Run("pick spinRounds 0");
            Phone.Run("tap btnOK");
            Assert.Equal("Successfully submitted request!", Phone.Toasts.Last());
            var game = Server.State.Games.Single();
            // Tree key, rounds, both dial-ins and the computer as player 2 are checked in one
            // tuple.
            Assert.Equal(("sportsman_500", 3, 9.8, State.ComputerRef, 10.5), (game.Tree, game.Rounds, game.One.Dialin, game.Two.Ref, game.Two.Dialin));
            Assert.IsType<MainActivity>(Phone.Top);
            Assert.Equal("menu_button", Bg(Phone, "btnActive"));
        }

        [Theory]
        [InlineData("btnRandom")]
        [InlineData("btnComputer")]
        public void ProSwapsTheStockRolloutBothWaysAndKeepsATypedOne(string screen)
        {
            SignUp(Phone, "pat");
            Phone.Run("tap " + screen);
            // Pro sets its own stock rollout 0.190 and disables the dial-in; Sportsman restores
            // 0.290 and enables it. A typed rollout is not a stock one, so switching to Pro keeps
            // it.
            Phone.Run("pick spinTrees 1");
            Assert.Equal("0.190", Text("txtRollout"));
            Assert.False(Phone.Find<EditText>("txtDialin").Enabled);
            Phone.Run("pick spinTrees 0");
            Assert.Equal("0.290", Text("txtRollout"));
            Assert.True(Phone.Find<EditText>("txtDialin").Enabled);
            Phone.Run("type txtRollout 0.310");
            Phone.Run("pick spinTrees 1");
            Assert.Equal("0.310", Text("txtRollout"));
        }

        [Theory]
        [InlineData("btnRandom")]
        [InlineData("btnComputer")]
        public void SavedChoicesAreRestoredOnTheNextOpen(string screen)
        {
            SignUp(Phone, "sue");
            Phone.Run("tap " + screen);
            // Each submit saves the form's choices; index 2 of spinRounds is 7 rounds. The second
            // submit saves the Pro tree, and reopening restores it with the dial-in disabled.
            Phone.Run("type txtDialin 9.50");
            Phone.Run("type txtRollout 0.250");
            Phone.Run("pick spinRounds 2");
            Phone.Run("tap btnOK");
            Phone.Run("tap " + screen);
            Assert.Equal(new[] { "9.50", "0.250" }, new[] { Text("txtDialin"), Text("txtRollout") });
            Assert.Equal("7", Phone.Find<Spinner>("spinRounds").SelectedItem.ToString());
            Phone.Run("pick spinTrees 1");
            Phone.Run("tap btnOK");
            Phone.Run("tap " + screen);
            Assert.Equal("Pro (0.400)", Phone.Find<Spinner>("spinTrees").SelectedItem.ToString());
            Assert.False(Phone.Find<EditText>("txtDialin").Enabled);
        }

        [Fact]
        public void AboutShowsTheSiteLinkOpensItAndCloses()
        {
            SignUp(Phone, "abe");
            Phone.Run("menu mnuAbout");
            Assert.Equal("http://www.racetimer.example", Text("textView6"));
            Phone.Run("tap imageMasthead");
            Assert.Equal("http://www.racetimer.example", Phone.Links.Last());
            Phone.Run("tap btnOK");
            Assert.IsType<MainActivity>(Phone.Top);
        }

        [Fact]
        public void FeedbackPostsTheFormThanksAndCloses()
        {
            SignUp(Phone, "fay");
            Phone.Run("menu mnuFeedback");
            Phone.Run("tap imageMasthead");
            Assert.Equal("http://www.racetimer.example", Phone.Links.Last());
            Phone.Run("type txtName Fay Lo");
            Phone.Run("type txtEmail fay@example.com");
            // The message holds &, = and %, characters with their own meaning in URL-encoded data,
            // and must be stored unchanged.
            Phone.Run("type txtMsg fast & fun = 100%");
            Phone.Run("tap btnOK");
            Assert.Equal(new FeedbackEntry("Fay Lo", "fay@example.com", "fast & fun = 100%"), Server.State.Feedback.Single());
            Assert.Equal("Thank you! Your time is appreciated", Phone.Toasts.Last());
            Assert.IsType<MainActivity>(Phone.Top);
        }

        [Fact]
        public void FeedbackCancelOrAnUnreachableServerPostsNothingAndAnEmptyFormStillPosts()
        {
            SignUp(Phone, "gus");
            Phone.Run("menu mnuFeedback");
            Phone.Run("tap btnCancel");
            Assert.IsType<MainActivity>(Phone.Top);
            Assert.Empty(Server.State.Feedback);
            Phone.Run("menu mnuFeedback");
            // With the proxy on a closed port the submit fails: the form stays open with an error
            // toast and nothing is stored.
            Offline(() => Phone.Run("tap btnOK"));
            Assert.IsType<Feedback>(Phone.Top);
            Assert.Equal("Unable to send feedback.  Please try again.", Phone.Toasts.Last());
            Assert.Empty(Server.State.Feedback);
            // Retrying with the fields left empty still posts an entry of three empty strings and
            // closes the form.
            Phone.Run("tap btnOK");
            Assert.Equal(new FeedbackEntry("", "", ""), Server.State.Feedback.Single());
            Assert.IsType<MainActivity>(Phone.Top);
        }
    }
}
