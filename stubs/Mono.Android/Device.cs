// Stand-in of the Android phone: runs the app's activities on a back stack in Android's lifecycle order,
// reads the app's Resources/ and manifest beside its assembly, delivers broadcasts and services (with a
// stand-in of Google's push service, GCM), records toasts, notifications and opened links, and takes typed
// commands, printing the screen after each.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;

namespace Android
{
    /// <summary>A command that names no view on the screen, or that the phone does not know.</summary>
    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message) { }
    }

    public sealed class Device : IDisposable
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private const string Gcm = "com.google.android.c2dm.intent.";

        private readonly Assembly _app;
        private readonly string _resourceDir;
        private readonly Dictionary<int, (string Kind, string Name)> _ids = new Dictionary<int, (string, string)>();
        private readonly Dictionary<string, int> _viewIds = new Dictionary<string, int>();
        private readonly Dictionary<string, SharedPreferences> _preferences = new Dictionary<string, SharedPreferences>();
        private readonly Queue<Action> _ops = new Queue<Action>();
        private readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        private Thread _uiThread;
        private int _shownToasts, _shownNotifications, _shownLinks;

        public static Device Current { get; private set; }

        public Device(Assembly app, string dataDir)
        {
            _app = app;
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            var dir = Path.GetDirectoryName(app.Location);
            _resourceDir = Path.Combine(dir, "Resources");
            Package = XDocument.Load(Path.Combine(dir, "Properties", "AndroidManifest.xml")).Root.Attribute("package").Value;
            var resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            foreach (var kind in resource.GetNestedTypes())
            {
                string kindName = kind.Name == "Animation" ? "anim" : kind.Name.ToLowerInvariant();
                foreach (var field in kind.GetFields().Where(f => f.IsLiteral))
                {
                    _ids[(int)field.GetValue(null)] = (kindName, field.Name);
                    if (kindName == "id")
                        _viewIds[field.Name] = (int)field.GetValue(null);
                }
            }
            // Only the plain values folder is read, with no qualified folders such as values-xx
            // chosen by locale or screen.
            foreach (var file in Directory.GetFiles(Path.Combine(_resourceDir, "values"), "*.xml"))
            {
                foreach (var e in XDocument.Load(file).Root.Elements())
                {
                    if (e.Name.LocalName == "string")
                        Strings[(string)e.Attribute("name")] = e.Value;
                    else if (e.Name.LocalName == "string-array")
                        Arrays[(string)e.Attribute("name")] = e.Elements("item").Select(i => i.Value).ToArray();
                }
            }
            Current = this;
            Application = new Application();
            Resources = new Resources(this);
        }

        public string DataDir { get; }
        public string Package { get; }
        public Application Application { get; }
        public Resources Resources { get; }
        public List<Activity> Stack { get; } = new List<Activity>();
        public Activity Top => Stack.Count > 0 ? Stack[Stack.Count - 1] : null;
        public Dialog Dialog { get; internal set; }
        public List<string> Toasts { get; } = new List<string>();
        public List<Notification> Notifications { get; } = new List<Notification>();
        public List<string> Links { get; } = new List<string>();
        public int WakeLocksAcquired { get; internal set; }
        public int WakeLocksReleased { get; internal set; }
        internal Dictionary<string, string> Strings { get; } = new Dictionary<string, string>();
        internal Dictionary<string, string[]> Arrays { get; } = new Dictionary<string, string[]>();
        internal List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers { get; } = new List<(BroadcastReceiver, IntentFilter)>();

        /// <summary>Starts the activity marked MainLauncher and returns the screen.</summary>
        public string Start()
        {
            Enter();
            var launcher = _app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            StartActivity(new Intent(Application, launcher), null, -1);
            Settle();
            return Screen();
        }

        /// <summary>Runs one typed command and returns the screen.</summary>
        public string Run(string command)
        {
            Enter();
            var words = command.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            string[] args = rest.Split(' ', 2);
            switch (words[0])
            {
                case "tap": Find<View>(rest, true).PerformClick(); break;
                case "type": Find<EditText>(args[0], false).Text = args.Length > 1 ? args[1] : ""; break;
                case "pick": Find<Spinner>(args[0], false).SetSelection(Index(args)); break;
                case "item": Find<ListView>(args[0], false).PerformItemClick(Index(args)); break;
                case "menu": ChooseMenu(rest); break;
                case "back":
                    if (Dialog != null) Dialog = null;
                    else Top?.OnBackPressed();
                    break;
                case "push": Post(() => Deliver(new Intent(Gcm + "RECEIVE").AddCategory(Package).PutExtra("message", rest))); break;
                case "wait": Wait(double.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "show": break;
                default: throw new DeviceException("unknown command: " + words[0]);
            }
            Settle();
            return Screen();
        }

        /// <summary>The view on the screen (in the dialog while one is shown) whose id name or text is the name.</summary>
        public T Find<T>(string name, bool inDialog = true) where T : View
        {
            var root = inDialog && Dialog != null ? Dialog.Content : Top?.Content;
            var views = All(root).ToList();
            var view = views.FirstOrDefault(v => v.Id != 0 && _ids.TryGetValue(v.Id, out var n) && n.Name == name)
                       ?? views.FirstOrDefault(v => (v as TextView)?.Text == name);
            if (view is not T found)
                throw new DeviceException("no " + typeof(T).Name + " named " + name + " on the screen");
            if (!Visible(view, root))
                throw new DeviceException(name + " is hidden");
            return found;
        }

        public void Dispose()
        {
            var top = Top;
            if (top != null && top.Resumed)
            {
                top.Resumed = false;
                top.PerformPause();
            }
        }

        private void Enter()
        {
            Current = this;
            _uiThread = Thread.CurrentThread;
        }

        private static int Index(string[] args) => int.Parse(args.Length > 1 ? args[1] : "", CultureInfo.InvariantCulture);

        private void Wait(double seconds)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < until)
            {
                Settle();
                Thread.Sleep(10);
            }
        }

        private void ChooseMenu(string name)
        {
            var menu = new Menu();
            // The options menu is built anew for every choice, whereas Android calls
            // OnCreateOptionsMenu once until the menu is invalidated and calls
            // OnPrepareOptionsMenu before each showing.
            Top.OnCreateOptionsMenu(menu);
            var item = menu.Items.FirstOrDefault(i => _ids.TryGetValue(i.ItemId, out var n) && n.Name == name)
                       ?? throw new DeviceException("no menu item " + name);
            Top.OnOptionsItemSelected(item);
        }

        // ---- the UI thread ----

        internal void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == _uiThread)
                action();
            else
                _posted.Enqueue(action);
        }

        /// <summary>Queues work for the UI thread to run after the current callback returns.</summary>
        internal void Post(Action action) => _ops.Enqueue(action);

        /// <summary>Runs queued work and layout passes until nothing is left.</summary>
        private void Settle()
        {
            bool busy = true;
            while (busy)
            {
                busy = false;
                while (_posted.TryDequeue(out var posted) || _ops.TryDequeue(out posted))
                {
                    posted();
                    busy = true;
                }
                foreach (var spinner in All(Top?.Content).OfType<Spinner>())
                    busy |= spinner.Layout();
            }
        }

        // ---- activities ----

        internal void StartActivity(Intent intent, Activity caller, int requestCode)
        {
            if (intent.Component == null)
            {
                // Intents without a class name are not matched against the app's own activity
                // intent filters here. Anything but a view intent with data throws
                // InvalidOperationException, while Android throws ActivityNotFoundException, and a
                // view intent is only recorded as an opened link.
                if (intent.Action != Intent.ActionView || intent.Data == null)
                    throw new InvalidOperationException("No Activity found to handle " + intent.Action);
                Links.Add(intent.Data.ToString());
                return;
            }
            Post(() => Launch(intent, caller, requestCode));
        }

        private void Launch(Intent intent, Activity caller, int requestCode)
        {
            var previous = Top;
            if (previous != null && previous.Resumed)
            {
                previous.Resumed = false;
                previous.PerformPause();
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Device = this;
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            Stack.Add(activity);
            activity.PerformCreate();
            if (!activity.Finishing)
            {
                activity.Resumed = true;
                activity.PerformResume();
            }
            if (previous != null && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                previous.Finish();
        }

        internal void FinishActivity(Activity activity)
        {
            if (!Stack.Contains(activity))
                return;
            if (activity.Resumed)
            {
                activity.Resumed = false;
                activity.PerformPause();
            }
            Stack.Remove(activity);
            activity.PerformDestroy();
            var caller = activity.Caller;
            if (caller != null && activity.RequestCode >= 0)
                caller.PendingResults.Add(() => caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData));
            var top = Top;
            if (top != null && !top.Resumed && !top.Finishing)
            {
                foreach (var result in top.PendingResults.ToList())
                    result();
                top.PendingResults.Clear();
                top.Resumed = true;
                top.PerformResume();
            }
        }

        // ---- broadcasts and services ----

        internal void SendBroadcast(Intent intent) => Post(() => Deliver(intent));

        /// <summary>An intent naming a class goes to that class only; else to every receiver whose filter matches.</summary>
        private void Deliver(Intent intent)
        {
            if (intent.Component != null)
            {
                ((BroadcastReceiver)Activator.CreateInstance(intent.Component)).OnReceive(Application, intent);
                return;
            }
            foreach (var (receiver, filter) in Receivers.ToList())
                if (IntentFilter.Matches(filter.Actions, filter.Categories, intent))
                    receiver.OnReceive(Application, intent);
            foreach (var type in _app.GetTypes().Where(t => t.GetCustomAttribute<BroadcastReceiverAttribute>() != null))
                if (type.GetCustomAttributes<IntentFilterAttribute>().Any(f => IntentFilter.Matches(f.Actions, f.Categories, intent)))
                    ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application, intent);
        }

        /// <summary>Google's push service answers a REGISTER request with a REGISTRATION broadcast to the app's package.</summary>
        internal void StartService(Intent service)
        {
            if (service.Package == "com.google.android.gsf" && service.Action == Gcm + "REGISTER")
                SendBroadcast(new Intent(Gcm + "REGISTRATION").AddCategory(Package).PutExtra("registration_id", "gcm-" + Guid.NewGuid().ToString("N")));
            else if (service.Component != null && typeof(IntentService).IsAssignableFrom(service.Component))
                ((IntentService)Activator.CreateInstance(service.Component)).HandleIntent(service);
        }

        internal ISharedPreferences Preferences(string name)
        {
            if (!_preferences.TryGetValue(name, out var prefs))
                _preferences[name] = prefs = new SharedPreferences(Path.Combine(DataDir, name + ".prefs.json"));
            return prefs;
        }

        // ---- resources ----

        internal string ResourceName(int id) =>
            _ids.TryGetValue(id, out var n) ? n.Name : throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));

        /// <summary>The name of the resource, whose file must be in the folder of its kind; a missing one throws.</summary>
        internal string ResourceFile(int id, string kind)
        {
            string name = ResourceName(id);
            if (_ids[id].Kind != kind)
                throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " is not " + kind);
            FilePath(kind, name);
            return name;
        }

        private string FilePath(string kind, string name)
        {
            string folder = Path.Combine(_resourceDir, kind);
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, name + ".*") : System.Array.Empty<string>();
            return files.Length > 0 ? files[0] : throw new Resources.NotFoundException(kind + "/" + name);
        }

        private XElement Layout(int id) => XDocument.Load(FilePath("layout", ResourceFile(id, "layout"))).Root;

        internal View Inflate(int layoutId, Context context) => Build(Layout(layoutId), context);

        private View Build(XElement e, Context context)
        {
            View view = e.Name.LocalName switch
            {
                "LinearLayout" => new LinearLayout(context),
                "RelativeLayout" => new RelativeLayout(context),
                "ScrollView" => new ScrollView(context),
                "TableLayout" => new TableLayout(context),
                "TableRow" => new TableRow(context),
                "TextView" => new TextView(context),
                "EditText" => new EditText(context),
                "Button" => new Button(context),
                "ImageView" => new ImageView(context),
                "Spinner" => new Spinner(context),
                "ListView" => new ListView(context),
                _ => throw new InvalidOperationException("Binary XML: error inflating class " + e.Name.LocalName),
            };
            foreach (var a in e.Attributes().Where(a => a.Name.Namespace == AndroidNs))
            {
                string value = a.Value, reference = value.Substring(value.IndexOf('/') + 1);
                // Only these attributes are applied; layout attributes such as layout_width,
                // gravity or margins and every other attribute are ignored, while Android applies
                // them. References are resolved by the name after the slash, whatever their
                // prefix.
                switch (a.Name.LocalName)
                {
                    case "id": view.Id = _viewIds.TryGetValue(reference, out var id) ? id : throw new Resources.NotFoundException("id/" + reference); break;
                    case "text": ((TextView)view).Text = value.StartsWith("@string/") ? Named(Strings, reference) : value; break;
                    case "entries": ((Spinner)view).Entries = Named(Arrays, reference); break;
                    case "src": FilePath("drawable", reference); ((ImageView)view).Image = reference; break;
                    case "background": FilePath("drawable", reference); view.Background = new Android.Graphics.Drawables.Drawable(reference); break;
                    case "visibility": view.Visibility = Enum.Parse<ViewStates>(value, true); break;
                }
            }
            foreach (var child in e.Elements())
                ((ViewGroup)view).AddView(Build(child, context));
            return view;
        }

        internal void InflateMenu(int menuRes, IMenu menu)
        {
            foreach (var item in Layout(menuRes).Elements().Where(i => i.Name.LocalName == "item"))
            {
                string title = (string)item.Attribute(AndroidNs + "title") ?? "";
                menu.Add(_viewIds[((string)item.Attribute(AndroidNs + "id")).Split('/')[1]],
                         title.StartsWith("@string/") ? Named(Strings, title.Split('/')[1]) : title);
            }
        }

        internal static T Named<T>(Dictionary<string, T> values, string name) =>
            values.TryGetValue(name, out var value) ? value : throw new Resources.NotFoundException(name);

        // ---- the screen ----

        private static IEnumerable<View> All(View root)
        {
            if (root == null)
                yield break;
            yield return root;
            foreach (var child in root.Children)
                foreach (var view in All(child))
                    yield return view;
        }

        /// <summary>A view is shown when it and every layout around it are visible.</summary>
        private static bool Visible(View view, View root) =>
            All(root).Where(v => All(v).Contains(view)).All(v => v.Visibility == ViewStates.Visible);

        /// <summary>The activity, each view with an id or text, list rows, new toasts, notifications and links, and the dialog.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            sb.AppendLine(Top == null ? "[app closed]" : "[" + Top.GetType().Name + "]");
            Print(Top?.Content, sb, "  ", false);
            foreach (var toast in Toasts.Skip(_shownToasts))
                sb.AppendLine("toast: " + toast);
            foreach (var notification in Notifications.Skip(_shownNotifications))
                sb.AppendLine("notification: " + notification);
            foreach (var link in Links.Skip(_shownLinks))
                sb.AppendLine("opened link: " + link);
            (_shownToasts, _shownNotifications, _shownLinks) = (Toasts.Count, Notifications.Count, Links.Count);
            if (Dialog != null)
            {
                sb.AppendLine("[dialog: " + Dialog.Title + "]");
                Print(Dialog.Content, sb, "  ", false);
            }
            return sb.ToString();
        }

        private void Print(View view, StringBuilder sb, string indent, bool hidden)
        {
            if (view == null)
                return;
            hidden |= view.Visibility != ViewStates.Visible;
            string name = view.Id != 0 && _ids.TryGetValue(view.Id, out var n) ? n.Name : null;
            string text = view is Spinner spinner ? spinner.SelectedItem?.ToString() : (view as TextView)?.Text;
            if (name != null || !string.IsNullOrEmpty(text))
            {
                sb.Append(indent).Append(view.GetType().Name);
                if (name != null) sb.Append(' ').Append(name);
                if (text != null) sb.Append(" \"").Append(text).Append('"');
                if (!view.Enabled) sb.Append(" disabled");
                if (hidden) sb.Append(" hidden");
                if (view is ImageView image && image.Image != null) sb.Append(" image=").Append(image.Image);
                if (view.Background != null) sb.Append(" background=").Append(view.Background);
                sb.AppendLine();
            }
            if (view is ListView list && list.Adapter != null)
            {
                for (int i = 0; i < list.Adapter.Count; i++)
                {
                    sb.Append(indent).Append("  row ").Append(i).AppendLine(":");
                    Print(list.Adapter.GetView(i, null, list), sb, indent + "    ", hidden);
                }
            }
            foreach (var child in view.Children)
                Print(child, sb, indent, hidden);
        }
    }
}
