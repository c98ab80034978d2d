using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;

namespace JalneVik.Desktop.Services;

/// <summary>
/// The settings an A4 document reads at once: the company block, the print language, the
/// currency and the A4 printer.
/// </summary>
public sealed class A4DocumentSettings
{
    public A4CompanyInfo CompanyInfo { get; init; } = new();
    public string Language { get; init; } = "en";
    public string CurrencySymbol { get; init; } = string.Empty;

    /// <summary>"Before" puts the symbol before the amount; anything else after it.</summary>
    public string CurrencyPosition { get; init; } = string.Empty;

    public string? DefaultPrinter { get; init; }
}

public sealed class A4CompanyInfo
{
    public string? Name { get; init; }
    public string? Phone { get; init; }
    public string? Address { get; init; }
    public string? TaxNumber { get; init; }

    /// <summary>The logo file; null when none is set or the file is gone.</summary>
    public string? Logo { get; init; }
}

public static class A4DocumentSettingsExtensions
{
    public static async Task<A4DocumentSettings> GetSettingsAsync(this ISettingsService settings)
    {
        var logo = await settings.GetSettingAsync(SettingsKeys.LogoPath);
        return new A4DocumentSettings
        {
            CompanyInfo = new A4CompanyInfo
            {
                Name = await settings.GetSettingAsync(SettingsKeys.CompanyName),
                Phone = await settings.GetSettingAsync(SettingsKeys.CompanyPhone),
                Address = await settings.GetSettingAsync(SettingsKeys.CompanyAddress),
                TaxNumber = await settings.GetSettingAsync(SettingsKeys.CompanyNif),
                Logo = !string.IsNullOrWhiteSpace(logo) && File.Exists(logo) ? logo : null
            },
            Language = await settings.GetSettingAsync(SettingsKeys.Language) ?? "en",
            CurrencySymbol = await settings.GetSettingAsync(SettingsKeys.CurrencySymbol) ?? string.Empty,
            CurrencyPosition = await settings.GetSettingAsync(SettingsKeys.CurrencyPosition) ?? string.Empty,
            DefaultPrinter = await settings.GetSettingAsync(SettingsKeys.A4PrinterName)
        };
    }
}
