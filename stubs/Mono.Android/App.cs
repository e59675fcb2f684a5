// Stand-in of Mono.Android's Android.App types: activities, the application, services, dialogs and notifications.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    public class Application : Context
    {
        public static Context Context => Device.Current.Application;
    }

    /// <summary>A screen; the phone calls its lifecycle in Android's order and keeps the back stack.</summary>
    public class Activity : Context
    {
        internal Device Device;
        internal View Content;
        internal bool Finishing, Resumed;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal readonly List<Action> PendingResults = new List<Action>();

        internal override Device Phone => Device ?? Device.Current;

        public Intent Intent { get; set; }

        public Application Application => Phone.Application;

        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>
        /// OnCreate always gets a null bundle here, whereas Android passes the saved state when it
        /// recreates an activity.
        /// </summary>
        internal void PerformCreate() => OnCreate(null);
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void SetContentView(int layoutResID) => Content = Phone.Inflate(layoutResID, this);

        public T FindViewById<T>(int id) where T : View => (T)Content?.FindViewById(id);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void StartActivity(Intent intent) => Phone.StartActivity(intent, null, -1);

        public void StartActivityForResult(Type type, int requestCode) => Phone.StartActivity(new Intent(this, type), this, requestCode);

        public void StartActivityForResult(Intent intent, int requestCode) => Phone.StartActivity(intent, this, requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish()
        {
            if (Finishing)
                return;
            Finishing = true;
            Phone.Post(() => Phone.FinishActivity(this));
        }

        /// <summary>Both animations must exist, as Android loads them.</summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
            if (enterAnim != 0) Phone.ResourceFile(enterAnim, "anim");
            if (exitAnim != 0) Phone.ResourceFile(exitAnim, "anim");
        }

        public void RunOnUiThread(Action action) => Phone.RunOnUiThread(action);
    }

    public abstract class Service : Context { }

    /// <summary>StartService with its class runs OnHandleIntent.</summary>
    public abstract class IntentService : Service
    {
        protected abstract void OnHandleIntent(Intent intent);

        internal void HandleIntent(Intent intent) => OnHandleIntent(intent);
    }

    /// <summary>A dialog is shown on the phone until it is dismissed.</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { }

        internal string Title;
        internal View Content;

        public void SetTitle(string title) => Title = title;

        public void SetContentView(View view) => Content = view;

        public void Show() => Device.Current.Dialog = this;

        public void Dismiss()
        {
            if (Device.Current.Dialog == this)
                Device.Current.Dialog = null;
        }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        internal PendingIntent() { }

        /// <summary>
        /// The context, request code, intent and flags are all ignored, so the result fires
        /// nothing. On Android it wraps the intent so it can be broadcast later.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; internal set; }
        public string Text { get; internal set; }

        public override string ToString() => Title + ": " + Text;
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// The id is ignored, so a second Notify with the same id adds another entry. On Android it
        /// replaces the notification already shown under that id.
        /// </summary>
        public void Notify(int id, Notification notification) => Device.Current.Notifications.Add(notification);
    }
}

namespace Android.Support.V4.App
{
    using Android.App;

    public class TaskStackBuilder : Java.Lang.Object
    {
        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder();

        public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass) => this;

        /// <summary>
        /// The intent is dropped, and the pending intent built from this builder starts nothing,
        /// unlike Android's, which opens the added activities.
        /// </summary>
        public TaskStackBuilder AddNextIntent(Intent nextIntent) => this;

        public PendingIntent GetPendingIntent(int requestCode, int flags) => new PendingIntent();
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context) { }

            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { Device.Current.ResourceFile(icon, "drawable"); return this; }
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;

            public Notification Build() => _notification;
        }
    }
}
