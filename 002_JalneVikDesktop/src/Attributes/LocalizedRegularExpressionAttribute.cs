using System.ComponentModel.DataAnnotations;

namespace JalneVik.Desktop.Attributes;

/// <summary>A value matching a pattern; the message is the text of the key.</summary>
public sealed class LocalizedRegularExpressionAttribute : RegularExpressionAttribute
{
    private readonly string _key;

    public LocalizedRegularExpressionAttribute(string pattern, string key) : base(pattern) => _key = key;

    public override string FormatErrorMessage(string name) => LocalizedMessage.Get(_key);
}
