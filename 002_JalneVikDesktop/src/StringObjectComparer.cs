using System;

namespace JalneVik.Desktop
{
    /// <summary>
    /// Compares objects as strings using the supplied <see cref="StringComparer"/>;
    /// values that are not strings are treated as null.
    /// </summary>
    internal sealed class StringObjectComparer : System.Collections.Generic.IComparer<object> {
        private readonly StringComparer _inner;
        public StringObjectComparer(StringComparer inner) { this._inner = inner; }
        public int Compare(object x, object y) {
            // Non-string values become null, so they tie with each other and sort before any
            // string.
            return this._inner.Compare(x as string, y as string);
        }
    }
}
