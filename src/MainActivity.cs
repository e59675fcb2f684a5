/*
 * Runs the game's main menu screen. On creation it connects each menu control to a handler, builds
 * a User, and calls SetButtons, which reloads game stats through that user and restyles the
 * buttons and labels from them. A background thread re-runs SetButtons on the UI thread once a
 * minute until OnPause sets _abortThread, and OnResume restarts it. The click handlers read the
 * _games and _results that SetButtons last stored, so SetButtons must run before any of them. A
 * nested receiver turns processed-message broadcasts into a toast and a status-bar notification
 * that reopens this screen.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Preferences;
using System.IO;

namespace ObteBex
{
    [Activity(Label = "FenreNex Challenge", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme="@android:style/Theme.NoTitleBar")]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Registered in OnCreate for the processed-message action; this instance shows the toasts
        /// and posts the notifications.
        /// </summary>
        MyBroadcastReceiver Receiver;
        
        /// <summary>
        /// Filled by FindViewById in OnCreate. Some views are null-checked before use, but
        /// btnActive, btnInvite, btnResults, txtInstructions and txtRands are used directly, so the
        /// layout must contain them.
        /// </summary>
        ImageView imgMasthead;
        RelativeLayout guestMsgLayout;
        TextView guestMsg;
        Button btnOther;
        Button btnInvite;
        Button btnRandom;
        Button btnComputer;
        Button btnActive;
        Button btnResults;
        Button btnRefresh;
        Button btnAwards;
        TextView txtInstructions;
        TextView txtRands;

        /// <summary>
        /// Every notification is posted under this one id, so a new message replaces the
        /// notification still showing instead of adding a second one.
        /// </summary>
        private static readonly int NotificationId = 1320;

        /// <summary>
        /// Snapshot taken by the last SetButtons call; the invite and active handlers test it
        /// instead of querying again.
        /// </summary>
        private GameManager _games;
        /// <summary>
        /// Taken from _games in SetButtons; btnResults_Click opens Results only when this list is
        /// non-empty.
        /// </summary>
        private List<GameResult> _results;
        private User _user;
        /// <summary>
        /// Background loop started by StartRefreshThread; _abortThread is its only stop signal and
        /// is checked after each sleep.
        /// </summary>
        private Thread _refresher;
        private bool _abortThread;


        /// <summary>
        /// Order matters: _user must exist before SetButtons and GCMRegistration, which both read
        /// it, and SetButtons fills _games and _results before any button handler can use them.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Main);

            // Matches only the action string declared on MyBroadcastReceiver, in the default
            // category.
            IntentFilter filter = new IntentFilter(MyBroadcastReceiver.ACTION_RESP);
            filter.AddCategory(Intent.CategoryDefault);
            Receiver = new MyBroadcastReceiver();
            RegisterReceiver(Receiver, filter);

            imgMasthead = FindViewById<ImageView>(Resource.Id.imgMasthead);
            if (imgMasthead != null)
            {
                imgMasthead.Click += imgMasthead_Click;
            }

            btnOther = FindViewById<Button>(Resource.Id.btnOther);
            btnInvite = FindViewById<Button>(Resource.Id.btnInvite);
            btnRandom = FindViewById<Button>(Resource.Id.btnRandom);
            btnComputer = FindViewById<Button>(Resource.Id.btnComputer);
            btnActive = FindViewById<Button>(Resource.Id.btnActive);
            btnResults = FindViewById<Button>(Resource.Id.btnResults);
            btnRefresh = FindViewById<Button>(Resource.Id.btnRefresh);
            btnAwards = FindViewById<Button>(Resource.Id.btnAwards);
            guestMsgLayout = FindViewById<RelativeLayout>(Resource.Id.guestMsgLayout);
            guestMsg = FindViewById<TextView>(Resource.Id.guestMsg);
            if (btnRandom != null) { btnRandom.Click += btnRandom_Click; }
            if (btnAwards != null) { btnAwards.Click += btnAwards_Click; }
            if (btnComputer != null) { btnComputer.Click += btnComputer_Click; }

            if (btnActive != null) { btnActive.Click += btnActive_Click; }
            if (btnInvite != null) { btnInvite.Click += btnInvite_Click; }
            if (btnResults != null) { btnResults.Click += btnResults_Click; }
            if (btnRefresh != null) { btnRefresh.Click += btnRefresh_Click; }
            txtInstructions = FindViewById<TextView>(Resource.Id.txtInstructions);
            // The text is shown as a styled HTML link, but the tap is handled by
            // txtInstructions_Click, which opens the same page through a view intent.
            txtInstructions.TextFormatted = Android.Text.Html.FromHtml("<a style='color: #fff;' href='http://www.racetree.example/ptree/fenrenex_challenge_how_it_works/'>Instructions</a>");
            txtInstructions.Click += txtInstructions_Click;
            if (guestMsg != null) { guestMsg.Click += guestMsg_Click; }
            txtRands = FindViewById<TextView>(Resource.Id.txtRands);

            _user = new User(this);

            SetButtons();
            GCMRegistration(this); //<-- Android Push Notes via GCM
            
            // Starts the first refresh loop; OnResume also calls StartRefreshThread, which returns
            // early while this thread is alive.
            StartRefreshThread();

        }
        /// <summary>
        /// Sends the register intent only when the stored push registration equals "expired"; any
        /// other value sends nothing. Equals is called on the returned value, so
        /// GetPushRegistration must not return null.
        /// </summary>
        private void GCMRegistration(Context context)
        {
            if (_user.GetPushRegistration().Equals("expired"))
            {
                string SenderId = "YOUR_GCM_SENDER_ID";
                var intent = new Intent("com.google.android.c2dm.intent.REGISTER");
                intent.SetPackage("com.google.android.gsf");
                intent.PutExtra("app", PendingIntent.GetBroadcast(context, 0, new Intent(), 0));
                intent.PutExtra("sender", SenderId);
                context.StartService(intent);
            }

        }
        private bool isRegistrationExpired()
        {
            return false;
        }
        private void StartRefreshThread()
        {
            // The flag is cleared before the liveness check, so a thread paused less than a minute
            // ago sees false when it wakes and keeps looping instead of exiting.
            _abortThread = false;
            // A refresher still sleeping from before a pause goes on; only one runs at a time.
            if (_refresher != null && _refresher.IsAlive)
            {
                return;
            }
            _refresher = new Thread(new ThreadStart(RefresherThread));
            _refresher.Start();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            SetButtons();
        }
        /// <summary>
        /// Sleeps first, so the first refresh comes 60 seconds after the thread starts. SetButtons
        /// is run on the UI thread because it changes views. If _abortThread is set during a sleep,
        /// the thread skips that refresh and exits when it wakes, up to a minute later.
        /// </summary>
        private void RefresherThread()
        {
            do
            {
                Thread.Sleep(60000);
                if (_abortThread == false)
                {
                    RunOnUiThread(() =>
                    {
                        SetButtons();
                    });
                }
            } while(_abortThread == false);
        }

        /// <summary>
        /// Uses the _games snapshot from the last SetButtons. The invitations screen opens only
        /// when invites exist; otherwise a toast says there are none.
        /// </summary>
        void btnInvite_Click(object sender, EventArgs e)
        {
            if (_games.HasMyInvites())
            {
                StartActivity(typeof(Invitations));
                OverridePendingTransition(Resource.Animation.push_left_enter, Resource.Animation.push_left_exit);
            }
            else
            {
                Toast.MakeText(Application, "No Invitations!", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Slides this screen out to the right, the reverse of the left push used when other
        /// screens are opened from here.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            OverridePendingTransition(Resource.Animation.push_right_enter, Resource.Animation.push_right_exit);
        }

        /// <summary>
        /// Only raises the flag; the refresher ends by itself once its current sleep is over.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            _abortThread = true;
        }
        /// <summary>
        /// Refreshes at once, so returning from another screen shows current stats without waiting
        /// for the next tick, then makes sure the refresher is running.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            SetButtons();
            StartRefreshThread();
        }

        void btnResults_Click(object sender, EventArgs e)
        {
            if (_results.Count > 0)
            {
                StartActivity(typeof(Results));
                OverridePendingTransition(Resource.Animation.push_left_enter, Resource.Animation.push_left_exit);
            }
            else
            {
                Toast.MakeText(Application, "No Results to Show!", ToastLength.Long).Show();
            }
        }

        void btnActive_Click(object sender, EventArgs e)
        {
            if (_games.HasActiveGames())
            {
                StartActivity(typeof(ActiveGames));
                OverridePendingTransition(Resource.Animation.push_left_enter, Resource.Animation.push_left_exit);
            }
            else
            {
                Toast.MakeText(Application, "No Active Games!", ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Each call reloads stats through _user.GetGameStats and then marks the active, invite and
        /// results buttons with an enabled or disabled background. The disabled look does not block
        /// clicks; the handlers repeat the check. txtRands shows the random request count and is
        /// hidden otherwise, e.g. a count of 3 gives "Waiting on 3 Random Game Requests". The guest
        /// banner appears only for guest users and only when the layout has it.
        /// </summary>
        private void SetButtons()
        {
            _games = _user.GetGameStats();
            _results = _games.GetResults();
            if (_games.HasActiveGames())
            {
                btnActive.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.menu_button));
            }
            else
            {
                btnActive.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.menu_button_disabled));
            }

            if (_games.HasMyInvites())
            {
                btnInvite.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.menu_button));
            }
            else
            {
                btnInvite.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.menu_button_disabled));
            }

            if (_games.HasRandomInvites())
            {
                txtRands.Visibility = ViewStates.Visible;
                txtRands.Text = "Waiting on " + _games.RandomInvites().ToString() + " Random Game Requests";
            }
            else
            {
                txtRands.Visibility = ViewStates.Gone;
                txtRands.Text = "";
            }

            if (_results.Count == 0)
            {
                btnResults.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.menu_button_disabled));
            }
            else
            {
                btnResults.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.menu_button));
            }

            if (_user.IsGuest() && guestMsgLayout != null)
            {
                guestMsgLayout.Visibility = ViewStates.Visible;
            }
            else if (guestMsgLayout != null)
            {
                guestMsgLayout.Visibility = ViewStates.Gone;
            }

        }

        void btnRandom_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(RandomGame));
            OverridePendingTransition(Resource.Animation.push_left_enter, Resource.Animation.push_left_exit);
        }

        void btnAwards_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(Badges));
            OverridePendingTransition(Resource.Animation.push_left_enter, Resource.Animation.push_left_exit);
        }

        void btnComputer_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(ComputerGame));
            OverridePendingTransition(Resource.Animation.push_left_enter, Resource.Animation.push_left_exit);
        }

        /// <summary>
        /// Opens the site's home page in whichever app handles a view intent for that URI.
        /// </summary>
        void imgMasthead_Click(object sender, EventArgs e)
        {
            var uri = Android.Net.Uri.Parse ("http://www.racetree.example");
            var intent = new Intent (Intent.ActionView, uri);
            this.StartActivity (intent);
        }

        void txtInstructions_Click(object sender, EventArgs e)
        {
            var uri = Android.Net.Uri.Parse("http://www.racetree.example/ptree/fenrenex_challenge_how_it_works/");
            var intent = new Intent(Intent.ActionView, uri);
            this.StartActivity(intent);
        }

        void guestMsg_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(ConvertAccount));
            OverridePendingTransition(Resource.Animation.push_left_enter, Resource.Animation.push_left_exit);
        }

        /// <summary>
        /// Inflates the UserMenu resource; returning true lets the menu be shown.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater inflater = new Android.Views.MenuInflater(this);
            inflater.Inflate(Resource.Layout.UserMenu, menu);

            return true;
        }

        /// <summary>
        /// About and Feedback open their screens with the left slide and return true. Every other
        /// item reaches the else branch, including Logout after _user.Logout has run. That branch
        /// finishes this activity and then returns the base handler's result.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent act = null;
            switch (item.ItemId)
            {
                case Resource.Id.mnuAbout: act = new Intent(this, typeof(About)); break;
                case Resource.Id.mnuLogout: _user.Logout(); break;
                case Resource.Id.mnuFeedback: act = new Intent(this, typeof(Feedback)); break;
            }
            if (act != null)
            {
                this.StartActivity(act);
                OverridePendingTransition(Resource.Animation.push_left_enter, Resource.Animation.push_left_exit);
                return true;
            }
            else
            {
                RunOnUiThread(() =>
                {
                    Finish();
                });
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The attribute registers the receiver type with Android; the instance registered in
        /// OnCreate is the one these broadcasts reach.
        /// </summary>
        [BroadcastReceiver]
        public class MyBroadcastReceiver : BroadcastReceiver
        {
            /// <summary>
            /// The IntentFilter in OnCreate matches this exact action string, so a sender must
            /// broadcast this value.
            /// </summary>
            public static readonly string ACTION_RESP = "Mono_For_Android_Intent_Service.Intent.Action.MESSAGE_PROCESSED";


            /// <summary>
            /// Reads the output message extra named by DTIntentService, shows it as a toast, then
            /// posts the same text as a notification whose tap reopens MainActivity. ToString is
            /// called on the extra, so a broadcast without it throws.
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                String text = intent.GetStringExtra(DTIntentService.PARAM_OUT_MSG).ToString();
                Toast.MakeText(context, text, ToastLength.Long).Show();
                //let's make the notification 
                var resultIntent = new Intent(Android.App.Application.Context, typeof(MainActivity));
                // AddParentStack puts MainActivity's declared parent chain ahead of the activity
                // itself, so Back from the screen opened by the notification follows that chain.
                Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(Android.App.Application.Context);
                stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(MainActivity)));
                stackBuilder.AddNextIntent(resultIntent);
                // UpdateCurrent with request code 0 reuses a matching pending intent and replaces
                // its extras instead of creating another one.
                var notificationPendingIntentFromStackBuilder = stackBuilder.GetPendingIntent(0, (int)PendingIntentFlags.UpdateCurrent);

                NotificationCompat.Builder builder = new NotificationCompat.Builder(Android.App.Application.Context);
                // With AutoCancel set, the notification is removed once it is tapped.
                builder.SetContentTitle("FenreNex Challenge")
                    .SetSmallIcon(Resource.Drawable.littletrieye)
                    .SetContentIntent(notificationPendingIntentFromStackBuilder)
                    .SetAutoCancel(true)
                    .SetContentText(text);

                NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Android.Content.Context.NotificationService);
                notificationManager.Notify(NotificationId, builder.Build());
            }
        }
    }
}
