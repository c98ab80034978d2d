/*
 * Keeps one shared scale-label barcode configuration and moves it between the settings store and
 * memory as compact JSON. Loading goes through Apply, which sets Current to a default config when
 * the JSON is empty or bad. Saving writes to the store first and then replaces Current. The config
 * then drives label recognition and the catalog lookup of a label's code.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Application.Scale;
using System.Text.Json;

namespace JalneVik.Desktop.Services;

public sealed class ScaleBarcodeSettings
{
    /// <summary>
    /// Eager static instance; the private constructor keeps it the only one, so every caller shares
    /// one Current.
    /// </summary>
    private static readonly ScaleBarcodeSettings _instance = new();
    public static ScaleBarcodeSettings Instance => _instance;

    private static readonly JsonSerializerOptions Json = new() { WriteIndented = false };

    private ScaleBarcodeSettings() { }

    public ScaleBarcodeConfig Current { get; private set; } = new();

    public async Task LoadAsync(ISettingsService settings)
    {
        try
        {
            var raw = await settings.GetSettingAsync(SettingKeys.ScaleBarcodeConfig);
            Apply(raw);
        }
        catch (Exception ex)
        {
            // Covers a failed read: Current keeps whatever value it had before, and the failure is
            // only logged.
            Serilog.Log.Warning(ex, SL.L("Message_ServiceSystemText_001"));
        }
    }

    public async Task SaveAsync(ISettingsService settings, ScaleBarcodeConfig config)
    {
        // If the write throws, the assignment below is skipped, so memory stays in step with the
        // store.
        await settings.SetSettingAsync(SettingKeys.ScaleBarcodeConfig, Serialize(config));
        Current = config;
    }

    public void Apply(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            Current = new ScaleBarcodeConfig();
            return;
        }

        try
        {
            Current = JsonSerializer.Deserialize<ScaleBarcodeConfig>(json, Json) ?? new ScaleBarcodeConfig();
        }
        catch (JsonException ex)
        {
            Serilog.Log.Warning(ex, SL.L("Message_ServiceSystemText_002"));
            Current = new ScaleBarcodeConfig();
        }
    }

    public static string Serialize(ScaleBarcodeConfig config) =>
        JsonSerializer.Serialize(config, Json);

    public bool LooksLikeScaleCode(string? input) =>
        Current.Enabled && ScaleBarcodeParser.Parse(input, Current).Success;

    /// <summary>Match scale label product code to catalog (scale code or barcode).</summary>
    public static async Task<Core.Entities.Product?> FindProductAsync(
        IProductService products,
        ScaleBarcodeResult label)
    {
        var byScale = await products.GetByScaleCodeAsync(label.Code);
        if (byScale != null)
            return byScale;

        // RawCode lookups run only when RawCode differs from Code, so at most four service calls
        // are made, and scale-code matches are tried before barcode matches.
        if (label.RawCode != label.Code)
        {
            byScale = await products.GetByScaleCodeAsync(label.RawCode);
            if (byScale != null)
                return byScale;
        }

        var byBarcode = await products.GetByBarcodeAsync(label.Code);
        if (byBarcode != null)
            return byBarcode;

        if (label.RawCode != label.Code)
            return await products.GetByBarcodeAsync(label.RawCode);

        return null;
    }
}
