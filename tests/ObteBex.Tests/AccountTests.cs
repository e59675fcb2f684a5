/*
 * Walks the account screens with the phone's scripted taps, typing and menu picks, then checks
 * which activity is on top, the toasts and the accounts the server holds. Every test builds a new
 * server through PhoneTest, so refs start at 1 and a guest takes the name Guest plus its ref,
 * which is why Guest1 and Guest2 are looked up below. Requests that carry credentials are also
 * checked not to have been posted without TLS.
 */
using System.Linq;
using Android.Views;
using Android.Widget;
using Xunit;

namespace ObteBex.Tests
{
    public class AccountTests : PhoneTest
    {
        /// <summary>Plays as a guest and opens ConvertAccount from the guest message on the main screen.</summary>
        private void OpenConvert()
        {
            Phone.Run("tap btnGuest");
            Phone.Run("tap guestMsg");
            // Later steps type into ConvertAccount's fields, so stop here if the guest message
            // opened anything else.
            Assert.IsType<ConvertAccount>(Phone.Top);
        }

        /// <summary>
        /// Always uses the password pw; passing an empty name and email gives a submit that is
        /// turned down.
        /// </summary>
        private void Convert(string name, string email)
        {
            Phone.Run("type txtUsername " + name);
            Phone.Run("type txtEmail " + email);
            Phone.Run("type txtPassword pw");
            Phone.Run("tap btnOK");
        }

        [Fact]
        public void LogInWithAWrongPasswordStaysThenTheRightOneOpensTheMainScreen()
        {
            // The account is made on a second phone, so the test's own Phone is still on the
            // log-in screen it started on.
            SignUp(NewPhone(), "racer");
            Phone.Run("type txtUsername racer");
            Phone.Run("type txtPassword wrong");
            Phone.Run("tap btnOK");
            Assert.IsType<LogInActivity>(Phone.Top);
            Assert.Equal("Invalid account credentials", Phone.Toasts.Last());

            // Only the password is retyped; the username racer stays in its field.
            Phone.Run("type txtPassword secret");
            Phone.Run("tap btnOK");
            Assert.IsType<MainActivity>(Phone.Top);
            Assert.False(InCleartext("validate_user"));
        }

        [Fact]
        public void CreateAccountLogsInAndOpensTheMainScreen()
        {
            SignUp(Phone, "maker");

            Assert.IsType<MainActivity>(Phone.Top);
            Assert.Contains("Account created!", Phone.Toasts);
            Assert.False(Server.State.FindUser("maker").Guest);
            Assert.False(InCleartext("create_account"));
        }

        [Fact]
        public void CreateAccountCancelOrATakenNameDoesNotOpenTheMainScreen()
        {
            Phone.Run("tap btnCreate");
            Phone.Run("tap btnCancel");
            Assert.IsType<LogInActivity>(Phone.Top);

            SignUp(NewPhone(), "taken");
            SignUp(Phone, "taken");
            Assert.IsType<CreateAccount>(Phone.Top);
            // Single holds because the first account's toasts went to the other phone.
            Assert.Equal("Username or email is taken.  Please try a different one.", Assert.Single(Phone.Toasts));
        }

        [Fact]
        public void PlayAsGuestOpensTheMainScreenWithTheGuestMessage()
        {
            Phone.Run("tap btnGuest");

            Assert.IsType<MainActivity>(Phone.Top);
            Assert.Equal(ViewStates.Visible, Phone.Find<RelativeLayout>("guestMsgLayout").Visibility);
            Assert.True(Server.State.FindUser("Guest1").Guest);
        }

        [Fact]
        public void ConvertAccountTurnsTheGuestIntoAnAccountAndHidesTheGuestMessage()
        {
            OpenConvert();
            Convert("convert", "convert@example.com");

            Assert.IsType<MainActivity>(Phone.Top);
            Assert.Equal("Account converted!", Phone.Toasts.Last());
            Assert.Throws<Android.DeviceException>(() => Phone.Find<TextView>("guestMsg"));
            // The guest was the only account, so it has ref 1; converting keeps that ref and
            // replaces the Guest1 name.
            var user = Server.State.FindUser(1);
            Assert.Equal("convert", user.Name);
            Assert.False(user.Guest);
            Assert.False(InCleartext("convert_account"));
        }

        [Fact]
        public void ConvertAccountWithATakenNameOrAFailedConversionStaysAndCancelCloses()
        {
            // The other phone takes ref 1, so the guest made next is Guest2.
            SignUp(NewPhone(), "taken");
            OpenConvert();
            int toasts = Phone.Toasts.Count;

            Convert("taken", "other@example.com");
            Assert.IsType<ConvertAccount>(Phone.Top);
            Convert("", "");
            Assert.IsType<ConvertAccount>(Phone.Top);
            // Each turned-down submit adds one toast; counting from the snapshot ignores earlier
            // ones.
            Assert.Equal(2, Phone.Toasts.Count - toasts);
            Assert.True(Server.State.FindUser("Guest2").Guest);

            Phone.Run("tap btnCancel");
            Assert.IsType<MainActivity>(Phone.Top);
            Assert.Equal(ViewStates.Visible, Phone.Find<RelativeLayout>("guestMsgLayout").Visibility);
        }

        [Fact]
        public void LogOutClosesTheMainScreenAndTheNextStartOpensTheLogInScreen()
        {
            SignUp(Phone, "leaver");

            Phone.Run("menu mnuLogout");
            Assert.IsType<LogInActivity>(Phone.Top);

            // Passing the data folder restarts the same phone, so the saved session is gone after
            // log out.
            Assert.IsType<LogInActivity>(NewPhone(Phone.DataDir).Top);
        }
    }
}
