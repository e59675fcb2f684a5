// Stand-in of Mono.Android's Java.Lang types for plain .NET: only what ObteBex calls.
using System;

namespace Java.Lang
{
    /// <summary>The root of the Android object types; wraps a plain value for the implicit conversions the app uses.</summary>
    public class Object : IDisposable
    {
        private readonly object _value;

        public Object() { }

        private Object(object value) { _value = value; }

        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(string value) => value == null ? null : new Object(value);

        public override string ToString() => _value != null ? _value.ToString() : base.ToString();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public interface ICharSequence { }

    public sealed class Class : Object
    {
        public static Class FromType(System.Type type) => new Class();
    }
}
