using System.Collections.Generic;

namespace JalneVik.Desktop.Models
{
    /// <summary>
    /// Compares names by the rules of the current language; other values (numbers) compare as
    /// they are.
    /// </summary>
    public sealed class LocaleAwareComparer : IComparer<string>, IComparer<object?>
    {
        public static LocaleAwareComparer CurrentCulture { get; } = new(StringComparer.CurrentCultureIgnoreCase);

        private readonly IComparer<string> _inner;

        public LocaleAwareComparer(IComparer<string> inner) => _inner = inner;

        public int Compare(string? x, string? y) => _inner.Compare(x, y);

        public int Compare(object? x, object? y) =>
            x is string a && y is string b ? _inner.Compare(a, b) : Comparer<object?>.Default.Compare(x, y);
    }
}
