/*
 * Receives Google Cloud Messaging broadcasts and handles them on a background service. ObteBexBR
 * passes each broadcast to RunIntentInService, which takes a shared partial wake lock and starts
 * DTIntentService with the same intent. OnHandleIntent sends a registration ID to the racetimer
 * server together with the stored device ID and the user's reference. It forwards push messages as
 * a broadcast to MainActivity.MyBroadcastReceiver. The wake lock is released in a finally block
 * after each intent.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Util;
using Android.OS;
using Android.Widget;
using Android.Net;
using Android.Database;
using Android.Database.Sqlite;

namespace ObteBex
{
    /// <summary>
    /// Only senders that hold the C2DM SEND permission can deliver to this receiver, and each
    /// filter also requires the app's package category.
    /// </summary>
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new[] { "com.fenrenex.obtebex" })]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new[] { "com.fenrenex.obtebex" })]
    [IntentFilter(new[] { "com.google.android.gcm.intent.RETRY" }, Categories = new[] { "com.fenrenex.obtebex" })]
    public class ObteBexBR : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            DTIntentService.RunIntentInService(context, intent);
            // Reports success to the broadcast sender; the actual work goes on in the service.
            SetResult(Result.Ok, null, null);
        }
    }

    [Service]
    public class DTIntentService : IntentService
    {
        /// <summary>
        /// One lock shared by every intent and created lazily under LOCK. Android wake locks are
        /// reference-counted by default, so each Acquire here is matched by one Release in
        /// OnHandleIntent.
        /// </summary>
        private static Android.OS.PowerManager.WakeLock sWakeLock;
        private static object LOCK = new Object();
        public static string PARAM_IN_MSG = "imsg";
        public static string PARAM_OUT_MSG = "omsg";

        public static void RunIntentInService(Context context, Intent intent)
        {
            lock (LOCK)
            {
                if (sWakeLock == null)
                {
                    Android.OS.PowerManager pm = Android.OS.PowerManager.FromContext(context);
                    sWakeLock = pm.NewWakeLock(Android.OS.WakeLockFlags.Partial, "My WakeLock Tag");
                }
            }

            // Acquired before StartService so the device stays awake between the broadcast
            // returning and the service taking the intent.
            sWakeLock.Acquire();
            // Retargets the received intent itself, so its action and extras reach OnHandleIntent
            // unchanged.
            intent.SetClass(context, typeof(DTIntentService));
            context.StartService(intent);
        }

        protected override void OnHandleIntent(Android.Content.Intent intent)
        {
            try
            {
                Context context = this.ApplicationContext;
                
                String action = intent.Action;

                // REGISTER is accepted as well as REGISTRATION; RETRY and any other action fall
                // through and only release the wake lock.
                if (action.Equals("com.google.android.c2dm.intent.REGISTRATION") ||
                    action.Equals("com.google.android.c2dm.intent.REGISTER"))
                {
                    HandleRegistration(context, intent);
                }
                else if (action.Equals("com.google.android.c2dm.intent.RECEIVE"))
                {
                    HandleMessage(context, intent);
                }
            }
            catch (WebException)
            {
                // The server could not be reached: the registration is dropped, and the main screen
                // asks GCM again at its next start, as the server then still has none.
            }
            finally
            {
                // Runs on success, after a caught WebException and on any other exception, so each
                // started intent gives back its hold.
                lock (LOCK)
                {
                    if (sWakeLock != null) sWakeLock.Release();
                }
            }
        }

        private void HandleMessage(Context context, Intent intent)
        {
            string message = intent.GetStringExtra("message");

            // An explicit intent for the nested receiver; the "message" extra is forwarded under
            // PARAM_OUT_MSG and is null if the push carried none.
            Intent i = new Intent(this, typeof(MainActivity.MyBroadcastReceiver));
            i.SetAction(MainActivity.MyBroadcastReceiver.ACTION_RESP);
            i.AddCategory(Intent.CategoryDefault);
            i.PutExtra(DTIntentService.PARAM_OUT_MSG, message);
            this.SendBroadcast(i);
        }

        void HandleRegistration(Context context, Intent intent)
        {
            string registration = intent.GetStringExtra("registration_id");
            string error = intent.GetStringExtra("error");
            string unregistration = intent.GetStringExtra("unregistered");

            if (registration != null)
            {
                SendRegistration(registration, context);
            }

            if (error != null)
            {
                if (error.Equals("SERVICE_NOT_AVAILABLE"))
                {
                }
            }
        }

        private void SendRegistration(string registrationId, Context context)
        {
            User player = new User(context);
            ISharedPreferences preferences = context.GetSharedPreferences("ObteBex.Config", FileCreationMode.Private);
 
            // Falls back to "default" when push_reg_dev was never stored.
            string deviceID = preferences.GetString("push_reg_dev", "default");

            string postContent = "application=ObteBex"
                                + "&dev_id=" + deviceID
                                + "&registrationId=" + registrationId   
                                + "&user_ref=" + player.UserRef;

            WebRequest webRequest = WebRequest.Create("https://www.racetimer.example/tools/csv/register_push.php");
            webRequest.Method = "POST";

            byte[] byteArray = Encoding.UTF8.GetBytes(postContent);
            webRequest.ContentType = "application/x-www-form-urlencoded";

            Stream newStream = webRequest.GetRequestStream();
            newStream.Write(byteArray, 0, byteArray.Length);
            newStream.Close();

            // A WebException thrown here or by GetRequestStream propagates to the catch in
            // OnHandleIntent.
            WebResponse webResponse = webRequest.GetResponse();

            Stream responseStream = webResponse.GetResponseStream();
            StreamReader responseReader = new StreamReader(responseStream, System.Text.Encoding.GetEncoding("utf-8"));

            char[] content = new char[256];
            string pageContent = "";

            // Each pass appends the whole 256-character buffer, which is cleared to NUL characters
            // after use. A 10-character reply therefore becomes a 256-character string padded with
            // '\0'.
            int count = responseReader.Read(content, 0, 256);
            do
            {
                pageContent += new string(content);
                Array.Clear(content, 0, content.Length);

                count = responseReader.Read(content, 0, 256);
            }
            while (count > 0);

            responseReader.Close();
            responseStream.Close();
            webResponse.Close();        
        }
    }
}
