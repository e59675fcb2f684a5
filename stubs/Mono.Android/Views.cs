// Stand-in of Mono.Android's Android.Views and Android.Widget types: the views the app looks up, lists, menus and toasts.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Center = 17 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { }

        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public Drawable Background { get; set; }

        public event EventHandler Click;

        internal virtual IEnumerable<View> Children => Array.Empty<View>();

        public void SetBackgroundDrawable(Drawable d) => Background = d;

        /// <summary>
        /// Padding is dropped in this stub; Android stores it and lays out the view's content
        /// inside it.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }

        public View FindViewById(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in Children)
            {
                var found = child.FindViewById(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>A disabled view takes no click.</summary>
        internal void PerformClick()
        {
            if (Enabled)
                Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        internal override IEnumerable<View> Children => _children;

        public void AddView(View child) => _children.Add(child);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
    }

    public interface IMenu
    {
        IMenuItem Add(int itemId, string title);
    }

    internal sealed class Menu : IMenu
    {
        public readonly List<IMenuItem> Items = new List<IMenuItem>();

        public IMenuItem Add(int itemId, string title)
        {
            var item = new MenuItem(itemId, title);
            Items.Add(item);
            return item;
        }

        private sealed record MenuItem(int ItemId, string Title) : IMenuItem;
    }

    /// <summary>Reads a menu of &lt;item android:id android:title&gt; from the layout resource.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu) => Device.Current.InflateMenu(menuRes, menu);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;

        internal LayoutInflater(Context context) { _context = context; }

        /// <summary>
        /// The root and attachToRoot are ignored, so the view is never added to root, unlike
        /// Android, which attaches it when attachToRoot is true.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Device.Current.Inflate(resource, _context);
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0, Long = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public Orientation Orientation { get; set; }

        /// <summary>
        /// Gravity is dropped in this stub; Android uses it to place the layout's children.
        /// </summary>
        public void SetGravity(GravityFlags gravity) { }
    }

    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }
    public class ScrollView : ViewGroup { public ScrollView(Context context) : base(context) { } }
    public class TableLayout : LinearLayout { public TableLayout(Context context) : base(context) { } }
    public class TableRow : LinearLayout { public TableRow(Context context) : base(context) { } }

    public class TextView : View
    {
        private string _text = "";

        public TextView(Context context) : base(context) { }

        public enum BufferType { Normal = 0 }

        public string Text { get => _text; set => _text = value ?? ""; }

        /// <summary>
        /// Reading gives null in this stub, where Android gives the view's text; setting keeps only
        /// the plain string, so spans are lost.
        /// </summary>
        public Java.Lang.ICharSequence TextFormatted { get => null; set => Text = value?.ToString(); }

        public void SetText(string text, BufferType type) => Text = text;

        /// <summary>
        /// The size is dropped in this stub; Android redraws the text at it.
        /// </summary>
        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) { }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        internal string Image;

        public void SetImageResource(int resId) => Image = Device.Current.ResourceFile(resId, "drawable");
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            /// <summary>
            /// Only the position is kept; Android's args also expose the parent, view and id passed
            /// here.
            /// </summary>
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Position = position; }

            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Position = position; }

            public int Position { get; }
        }
    }

    /// <summary>Reports ItemSelected at the phone's next layout pass after its selection changed, as Android does.</summary>
    public class Spinner : AdapterView
    {
        internal string[] Entries = Array.Empty<string>();
        internal int Reported = -1;

        public Spinner(Context context) : base(context) { }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public int SelectedItemPosition { get; private set; }

        public Java.Lang.Object SelectedItem => SelectedItemPosition < Entries.Length ? Entries[SelectedItemPosition] : null;

        public void SetSelection(int position) => SelectedItemPosition = position;

        internal bool Layout()
        {
            if (Reported == SelectedItemPosition)
                return false;
            Reported = SelectedItemPosition;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, SelectedItemPosition, SelectedItemPosition));
            return true;
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        public BaseAdapter Adapter { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal void PerformItemClick(int position) =>
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, Adapter.GetView(position, null, this), position, Adapter.GetItemId(position)));
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>
        /// Does nothing in this stub; on Android it tells the attached list to redraw from the
        /// adapter.
        /// </summary>
        public void NotifyDataSetChanged() { }
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text) { _text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Device.Current.Toasts.Add(_text);
    }
}
