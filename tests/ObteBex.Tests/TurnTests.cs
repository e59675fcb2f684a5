/*
 * Drives simulated phones through the drag-race game screens and checks what they show against
 * what the shared test server records. Most tests reach a game's row on the Active list through
 * ComputerGame, then tap Go with timed waits to run the lights and record reactions. Image reads a
 * bulb's drawable name from the screen dump, and Text reads a TextView's text. Some tests write to
 * Server.State directly to seed reruns or purchases before the phone acts.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Android;
using Android.Widget;
using Xamarin.InAppBilling;
using Xunit;

namespace ObteBex.Tests
{
    public class TurnTests : PhoneTest
    {
        /// <summary>From the main screen: a 3-round computer game (tree 0 Sportsman, 1 Pro), then its row on Active.</summary>
        private static Device ComputerGame(Device phone, int tree = 0)
        {
            phone.Run("tap btnComputer");
            phone.Run("pick spinTrees " + tree);
            phone.Run("pick spinRounds 0");
            phone.Run("tap btnOK");
            phone.Run("tap btnActive");
            // Opening the row lands on BuyReruns or PracticeTree, and each caller asserts which
            // one.
            phone.Run("item lvResults 0");
            return phone;
        }

        /// <summary>
        /// If no ImageView with that id appears in the dump, the failed Match gives an empty group,
        /// so the result is "" rather than an exception.
        /// </summary>
        private static string Image(Device phone, string id) =>
            Regex.Match(phone.Screen(), "ImageView " + id + " image=(\\w+)").Groups[1].Value;

        /// <summary>
        /// Find throws DeviceException when the id is absent, as the rerun test relies on.
        /// </summary>
        private static string Text(Device phone, string id) => phone.Find<TextView>(id).Text;

        [Fact]
        public void ActiveGamesShowWhoseTurnAndOpenTheTreeOrBuyReruns()
        {
            var ann = SignUp(Phone, "ann");
            var ben = SignUp(NewPhone(), "ben");
            // Both users ask for a random opponent with the first round choice, so the server can
            // pair them into one shared game.
            foreach (var phone in new[] { ann, ben })
            {
                phone.Run("tap btnRandom");
                phone.Run("pick spinRounds 0");
                phone.Run("tap btnOK");
            }

            ann.Run("tap btnRefresh");
            // A green row marks a game where it is ann's turn; after her rounds it turns gray, and
            // tapping it only shows a toast.
            Assert.Contains("background=active_bg_green", ann.Run("tap btnActive"));
            ann.Run("item lvResults 0");
            Assert.IsType<BuyReruns>(ann.Top);
            // Next skips buying and goes straight to the tree.
            ann.Run("tap btnNext");
            Assert.IsType<PracticeTree>(ann.Top);
            // Seven taps are two per round for three rounds (one to start the lights, one to
            // react) plus a final tap that leaves the tree.
            for (int i = 0; i < 7; i++)
                ann.Run("tap btnGo");
            Assert.IsType<ActiveGames>(ann.Top);
            Assert.Contains("background=active_bg_gray", ann.Screen());
            ann.Run("item lvResults 0");
            Assert.Equal("It is not your turn!", ann.Toasts[^1]);
            Assert.IsType<ActiveGames>(ann.Top);

            // ben, the later request, drives the right lane
            Server.State.FindUser("ben").Reruns = 6;
            ben.Run("tap btnActive");
            ben.Run("item lvResults 0");
            Assert.IsType<PracticeTree>(ben.Top);
            Assert.Equal("ann", Text(ben, "txtLane1"));
            Assert.Equal("You", Text(ben, "txtLane2"));
            ben.Run("tap btnGo");
            // After one Go, only the stage-1 bulb in ben's own lane, lane 2, is lit.
            Assert.Equal("yellowminibulbon", Image(ben, "s1_l2"));
            Assert.Equal("yellowminibulb", Image(ben, "s1_l1"));
        }

        [Fact]
        public void AComputerGamePlayedToTheEndOnAPhoneWithCommaDecimalsShowsItsWinnerInResults()
        {
            // The German culture formats decimals with a comma, so the dial reads "11,00" and the
            // F3 text below is formatted in the same culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Phone.Run("tap btnGuest");
            ComputerGame(Phone);
            Assert.IsType<PracticeTree>(Phone.Top);
            Assert.Equal("11,00", Text(Phone, "txtDial1"));
            // Player One of the first game is this phone's side, and its Reactions gain one entry
            // per round.
            var me = Server.State.Games[0].One;
            for (int round = 1; round <= 3; round++)
            {
                Assert.Contains("\"Round " + round + " of 3\"", Phone.Run("tap btnGo"));
                // The two-second wait lets the light sequence reach green before the second Go
                // records the reaction.
                Phone.Run("wait 2");
                Phone.Run("tap btnGo");
                Assert.Equal(round, me.Reactions.Count);
                Assert.Equal(me.Reactions[round - 1].ToString("F3"), Text(Phone, "lblReaction"));
            }

            // This extra tap after round 3 ends the game and returns to the main screen.
            Phone.Run("tap btnGo");
            Assert.IsType<MainActivity>(Phone.Top);
            string winner = Server.State.NameOf(Server.State.Games[0].Winner().Ref);
            Assert.Contains("\"Winner: " + winner + "\"", Phone.Run("tap btnResults"));
        }

        [Fact]
        public void ALaunchBeforeTheGreenIsARedLightPostedNegative()
        {
            Phone.Run("tap btnGuest");
            ComputerGame(Phone);
            // Go starts the lights, and after 0.2 s only the first amber is lit, so the next Go
            // lands before green.
            Phone.Run("tap btnGo");
            Phone.Run("wait 0.2");
            Assert.Equal("yellowbulbon", Image(Phone, "y1_l1"));
            Assert.Equal("yellowbulb", Image(Phone, "y2_l1"));
            Phone.Run("tap btnGo");
            Phone.Run("wait 2");

            // The early launch lights red and never green, and the reaction is stored and shown as
            // negative.
            Assert.Equal("redbulbon", Image(Phone, "r1"));
            Assert.Equal("greenbulb", Image(Phone, "g1"));
            Assert.Equal("yellowbulb", Image(Phone, "y2_l1"));
            Assert.True(Server.State.Games[0].One.Reactions[0] < 0);
            Assert.StartsWith("-", Text(Phone, "lblReaction"));
        }

        [Fact]
        public void AProTreeLightsTheAmbersAtOnceAndTheGreenAfterThem()
        {
            Phone.Run("tap btnGuest");
            ComputerGame(Phone, 1);
            Phone.Run("tap btnGo");
            Phone.Run("wait 0.2");
            // On the Pro tree, the third amber is already lit at 0.2 s, while green comes on only
            // after another 0.5 s.
            Assert.Equal("yellowbulbon", Image(Phone, "y3_l1"));
            Assert.Equal("greenbulb", Image(Phone, "g1"));
            Phone.Run("wait 0.5");
            Assert.Equal("greenbulbon", Image(Phone, "g1"));
            Phone.Run("tap btnGo");

            // The bounds evaluate to 0.49 and 1.19.
            Assert.InRange(Server.State.Games[0].One.Reactions[0], 0.19 + 0.3, 0.19 + 1);
            Assert.Equal("redbulb", Image(Phone, "r1"));
        }

        [Fact]
        public void ARerunReplacesTheLastRoundAndTheRoundCountStays()
        {
            Phone.Run("tap btnGuest");
            var guest = Server.State.Users[0];
            guest.Reruns = 1;
            ComputerGame(Phone);
            // These two Go taps play round 1, and the rerun that follows replays that round.
            Phone.Run("tap btnGo");
            Phone.Run("tap btnGo");
            Phone.Run("tap btnRerun");
            Phone.Run("wait 2");
            Phone.Run("tap btnGo");

            var me = Server.State.Games[0].One;
            // Reactions still hold one positive entry, the single rerun is spent, its button is
            // gone, and the next Go announces round 2.
            Assert.True(Assert.Single(me.Reactions) > 0);
            Assert.Equal(0, guest.Reruns);
            Assert.Throws<DeviceException>(() => Phone.Find<Button>("btnRerun"));
            Assert.Contains("\"Round 2 of 3\"", Phone.Run("tap btnGo"));
        }

        [Fact]
        public void BuyingRerunsNeedsAPaidPurchaseWhichIsAddedAndConsumed()
        {
            SignUp(Phone, "buyer");
            int me = Server.State.FindUser("buyer").Ref;
            // By the time BuyReruns shows, this seeded purchase is marked consumed.
            Server.State.Purchases.Add(new RacingServer.RerunPurchase(me, "left-over", "o1", "reruns_6", true));
            ComputerGame(Phone);
            Assert.IsType<BuyReruns>(Phone.Top);
            Assert.True(Server.State.Purchases[0].Consumed);

            // Without PayForTests the purchase fails, leaving reruns at 0 and adding no new
            // purchase.
            Phone.Run("tap btn6Reruns");
            Assert.Equal("Purchase was not completed!", Phone.Toasts[^1]);
            Assert.IsType<BuyReruns>(Phone.Top);
            Assert.Equal(0, Server.State.FindUser("buyer").Reruns);
            Assert.Single(Server.State.Purchases);

            // The finally block resets the static flag so that later tests see unpaid purchases.
            InAppBillingHandler.PayForTests = true;
            try
            {
                Phone.Run("tap btn14Reruns");
            }
            finally
            {
                InAppBillingHandler.PayForTests = false;
            }
            // The 14-rerun purchase is added as the second entry and consumed, and BuyReruns is
            // removed from the stack.
            Assert.Equal(14, Server.State.FindUser("buyer").Reruns);
            Assert.True(Server.State.Purchases[1].Consumed);
            Assert.IsType<PracticeTree>(Phone.Top);
            Assert.DoesNotContain(Phone.Stack, a => a is BuyReruns);
        }
    }
}
