// Stand-in of Mono.Android's Android.Content types: contexts, intents, broadcasts, preferences and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.OS;
using Android.Content.Res;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        internal virtual Device Phone => Device.Current;

        public Resources Resources => Phone.Resources;

        public Context ApplicationContext => Phone.Application;

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Phone.Preferences(name);

        public void StartService(Intent service) => Phone.StartService(service);

        public void SendBroadcast(Intent intent) => Phone.SendBroadcast(intent);

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Phone.Receivers.Add((receiver, filter));
            // Always returns null here, whereas Android returns a matching sticky broadcast when
            // there is one.
            return null;
        }

        /// <summary>
        /// A new manager is made on every call. Any name other than "notification" gives null here,
        /// while Android returns the matching system service.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            NotificationService => new NotificationManager(),
            _ => null,
        };
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Package { get; set; }
        public Type Component { get; set; }
        public ICollection<string> Categories { get; } = new List<string>();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetClass(Context packageContext, Type type) { Component = type; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { _extras[name] = value; return this; }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var v) ? v as string : null;

        public bool HasExtra(string name) => _extras.ContainsKey(name);
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Actions.Add(action); }

        public IList<string> Actions { get; } = new List<string>();
        public IList<string> Categories { get; } = new List<string>();

        public void AddCategory(string category) => Categories.Add(category);

        internal static bool Matches(IEnumerable<string> actions, IEnumerable<string> categories, Intent intent) =>
            actions.Contains(intent.Action) && intent.Categories.All(c => categories != null && categories.Contains(c));
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);

        /// <summary>
        /// Does nothing here, whereas on Android it sets the code, data and extras passed back for
        /// an ordered broadcast.
        /// </summary>
        public void SetResult(Result code, string data, Bundle extras) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }

    /// <summary>One JSON file per name in the phone's data folder, written on Commit.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _values;

        public SharedPreferences(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public string GetString(string key, string defValue) => _values.TryGetValue(key, out var v) ? v : defValue;

        /// <summary>
        /// Every value is stored as text, so a key written by PutString as "True" reads back as
        /// true here. Android throws ClassCastException when a key holds a value of the other type.
        /// </summary>
        public bool GetBoolean(string key, bool defValue) => _values.TryGetValue(key, out var v) ? bool.Parse(v) : defValue;

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _prefs;
            private readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

            public Editor(SharedPreferences prefs) { _prefs = prefs; }

            public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value; return this; }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) { _changes[key] = value.ToString(); return this; }

            public bool Commit()
            {
                foreach (var change in _changes)
                    _prefs._values[change.Key] = change.Value;
                _changes.Clear();
                File.WriteAllText(_prefs._path, JsonSerializer.Serialize(_prefs._values));
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    /// <summary>Reads the app's Resources/ folder; an id or a file that is missing throws, as Android does.</summary>
    public class Resources : Java.Lang.Object
    {
        private readonly Device _phone;

        internal Resources(Device phone) { _phone = phone; }

        public string GetString(int id) => Device.Named(_phone.Strings, _phone.ResourceName(id));

        public string[] GetStringArray(int id) => Device.Named(_phone.Arrays, _phone.ResourceName(id));

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) =>
            new Android.Graphics.Drawables.Drawable(_phone.ResourceFile(id, "drawable"));

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(string name) { Name = name; }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
