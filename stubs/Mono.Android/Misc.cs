// Stand-in of Mono.Android: small Android.OS, Android.Net, Android.Text, Android.Util and Android.Runtime types.
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum WakeLockFlags { Partial = 1 }

    public class PowerManager : Java.Lang.Object
    {
        public static PowerManager FromContext(Android.Content.Context context) => new PowerManager();

        /// <summary>
        /// Flags and tag are ignored here; on Android they set the lock's level and name.
        /// </summary>
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        /// <summary>A reference-counted wake lock; the phone counts what is held.</summary>
        public class WakeLock : Java.Lang.Object
        {
            private int _held;

            public void Acquire()
            {
                _held++;
                Device.Current.WakeLocksAcquired++;
            }

            public void Release()
            {
                if (_held == 0)
                    throw new InvalidOperationException("WakeLock under-locked");
                _held--;
                Device.Current.WakeLocksReleased++;
            }
        }
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) { _text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence { }

    /// <summary>
    /// Tags such as br give no line break or styling here, unlike Android, which turns them into
    /// newlines and spans.
    /// </summary>
    public static class Html
    {
        /// <summary>Keeps the text without its tags.</summary>
        public static ISpanned FromHtml(string source) =>
            new Spanned(WebUtility.HtmlDecode(Regex.Replace(source ?? "", "<[^>]*>", "")));

        private sealed class Spanned : Java.Lang.Object, ISpanned
        {
            private readonly string _text;

            public Spanned(string text) { _text = text; }

            public override string ToString() => _text;
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0 }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
