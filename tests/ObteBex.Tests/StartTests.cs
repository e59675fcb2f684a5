/*
 * Checks which screen the app opens first, on a fresh phone and after a sign-up.
 */
using Xunit;

namespace ObteBex.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void SplashOnAFreshPhoneOpensTheLogInScreen()
        {
            Assert.IsType<LogInActivity>(Phone.Top);
            Assert.Single(Phone.Stack);
        }

        [Fact]
        public void SplashWithALoggedInUserOpensTheMainScreen()
        {
            SignUp(Phone, "starter");

            // A new phone on the first phone's data directory starts the app again and sees the
            // signed-up user.
            var again = NewPhone(Phone.DataDir);

            Assert.IsType<MainActivity>(again.Top);
        }
    }
}
