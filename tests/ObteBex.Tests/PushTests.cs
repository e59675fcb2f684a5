/*
 * Checks the push side of the app: registering the phone with the server when the main screen
 * opens, turning a pushed message into a toast and a notification, and releasing every wake lock a
 * GCM broadcast takes. The server keys registrations by the device id the app keeps under
 * push_reg_dev in its ObteBex.Config preferences.
 */
using Android.App;
using Android.Content;
using Xunit;

namespace ObteBex.Tests
{
    public class PushTests : PhoneTest
    {
        private string DeviceId() =>
            Phone.Top.GetSharedPreferences("ObteBex.Config", FileCreationMode.Private).GetString("push_reg_dev", "default");

        [Fact]
        public void TheMainScreenRegistersWithGcmAndTheNextLogInKeepsTheRegistration()
        {
            SignUp(Phone, "pusher");

            string registration = Server.State.PushRegistrations[DeviceId()];
            Assert.StartsWith("gcm-", registration);
            Assert.True(Phone.WakeLocksAcquired > 0);
            // Each wake lock taken while registering has been released.
            Assert.Equal(Phone.WakeLocksAcquired, Phone.WakeLocksReleased);

            Phone.Run("menu mnuLogout");
            Phone.Run("type txtUsername pusher");
            Phone.Run("type txtPassword secret");
            Phone.Run("tap btnOK");

            Assert.IsType<MainActivity>(Phone.Top);
            // After log-out and log-in the stored registration is still the first one, and the
            // server entry is unchanged.
            Assert.Equal(registration, Phone.Top.GetSharedPreferences("ObteBex.Config", FileCreationMode.Private).GetString("push_registration", "expired"));
            Assert.Equal(registration, Server.State.PushRegistrations[DeviceId()]);
            Assert.False(InCleartext("register_push") || InCleartext("get_push_registration"));
        }

        [Fact]
        public void APushMessageShowsAToastAndANotification()
        {
            Phone.Run("tap btnGuest");

            Phone.Run("push Your turn!");

            Assert.Equal("Your turn!", Phone.Toasts[^1]);
            var notification = Assert.Single(Phone.Notifications);
            Assert.Equal("FenreNex Challenge", notification.Title);
            Assert.Equal("Your turn!", notification.Text);
        }

        [Fact]
        public void AnotherGcmActionOrAnUnreachableServerPostsNothingAndStillReleasesTheWakeLock()
        {
            Phone.Run("tap btnGuest");
            int acquired = Phone.WakeLocksAcquired, toasts = Phone.Toasts.Count;
            string registration = Server.State.PushRegistrations[DeviceId()];

            // A RETRY broadcast and a REGISTRATION broadcast with a new id each take one wake
            // lock; the second is handled offline, so the new id never reaches the server and no
            // toast or notification follows.
            Phone.Top.SendBroadcast(new Intent("com.google.android.gcm.intent.RETRY").AddCategory("com.fenrenex.obtebex"));
            Phone.Run("show");
            Phone.Top.SendBroadcast(new Intent("com.google.android.c2dm.intent.REGISTRATION").AddCategory("com.fenrenex.obtebex").PutExtra("registration_id", "gcm-lost"));
            Offline(() => Phone.Run("show"));

            Assert.Equal(acquired + 2, Phone.WakeLocksAcquired);
            Assert.Equal(Phone.WakeLocksAcquired, Phone.WakeLocksReleased);
            Assert.Equal(toasts, Phone.Toasts.Count);
            Assert.Empty(Phone.Notifications);
            Assert.Equal(registration, Server.State.PushRegistrations[DeviceId()]);
        }
    }
}
