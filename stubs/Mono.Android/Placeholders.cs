// Stand-in of Mono.Android: namespaces the app imports without using a type from them. Each holds one
// internal placeholder type only so that the compiler knows the namespace.
namespace Android.Text.Method { internal static class Placeholder { } }
namespace Android.Preferences { internal static class Placeholder { } }
namespace Android.Telephony { internal static class Placeholder { } }
namespace Android.Media { internal static class Placeholder { } }
namespace Android.Webkit { internal static class Placeholder { } }
namespace Android.Support.V4.Content { internal static class Placeholder { } }
