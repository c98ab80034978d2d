using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.Attributes;

/// <summary>
/// Validation attributes whose message is a text key, shown in the current language.
/// </summary>
internal static class LocalizedMessage
{
    public static string Get(string key) =>
        App.Services?.GetService<ILocalizationService>()?.Get(key) ?? key;
}

/// <summary>A required field; the message is the text of the key.</summary>
public sealed class LocalizedRequiredAttribute : RequiredAttribute
{
    private readonly string _key;

    public LocalizedRequiredAttribute(string key) => _key = key;

    public override string FormatErrorMessage(string name) => LocalizedMessage.Get(_key);
}

/// <summary>A value within a range; the message is the text of the key.</summary>
public sealed class LocalizedRangeAttribute : RangeAttribute
{
    private readonly string _key;

    public LocalizedRangeAttribute(double minimum, double maximum, string key) : base(minimum, maximum) => _key = key;

    public override string FormatErrorMessage(string name) => LocalizedMessage.Get(_key);
}

/// <summary>Required except in the restaurant business type (order details).</summary>
public sealed class LocalizedRequiredUnlessRestaurantAttribute : ValidationAttribute
{
    private readonly string _key;

    public LocalizedRequiredUnlessRestaurantAttribute(string key) => _key = key;

    public override bool IsValid(object? value) =>
        BusinessFeatures.Instance.UsesOrderDetails || value is not null && (value is not string s || s.Trim().Length > 0);

    public override string FormatErrorMessage(string name) => LocalizedMessage.Get(_key);
}
