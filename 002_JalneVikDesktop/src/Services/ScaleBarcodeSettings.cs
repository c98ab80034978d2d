/*
 * Keeps one process-wide scale barcode configuration, which is loaded from and saved to the
 * settings store as compact JSON under SettingKeys.ScaleBarcode. LoadAsync and Apply replace
 * Current, and fall back to a default config when the JSON is blank or invalid. SaveAsync writes
 * to the store before it updates Current. LooksLikeScaleCode tests input against Current, and
 * FindProductAsync resolves a parsed label to a product.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Application.Scale;
using JalneVik.Core.Entities;
using JalneVik.Desktop.ViewModels.POS;
using System.Text.Json;

namespace JalneVik.Desktop.Services;

public sealed class ScaleBarcodeSettings
{
    public static ScaleBarcodeSettings Instance { get; } = new();

    private ScaleBarcodeSettings()
    {
    }

    public ScaleBarcodeConfig Current { get; private set; } = new();

    public async Task LoadAsync(ISettingsService settings)
    {
        // Any failure, including one from the settings store, is only logged. If the read itself
        // throws, Current keeps whatever it held before.
        try
        {
            var json = await settings.GetSettingAsync(SettingKeys.ScaleBarcode);
            Apply(json);
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "Could not load scale barcode settings — using defaults");
        }
    }

    public async Task SaveAsync(ISettingsService settings, ScaleBarcodeConfig config)
    {
        await settings.SetSettingAsync(SettingKeys.ScaleBarcode, Serialize(config));
        // Current changes only after the write succeeds, so a failed save throws and leaves the
        // previous config active.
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
            // A JSON literal null deserializes to null, which also yields the default config.
            Current = JsonSerializer.Deserialize<ScaleBarcodeConfig>(json, _jsonOpts) ?? new ScaleBarcodeConfig();
        }
        catch (JsonException ex)
        {
            Serilog.Log.Warning(ex, "Invalid scale barcode JSON — using defaults");
            Current = new ScaleBarcodeConfig();
        }
    }

    public static string Serialize(ScaleBarcodeConfig config)
        => JsonSerializer.Serialize(config, _jsonOpts);

    /// <summary>
    /// Returns false without parsing when the feature is disabled.
    /// </summary>
    public bool LooksLikeScaleCode(string input)
        => Current.Enabled && ScaleBarcodeParser.Parse(input, Current).Success;

    public static async Task<Product?> FindProductAsync(IProductService products, ScaleBarcodeResult label)
    {
        // Lookups run in this order: scale code by Code, scale code by RawCode, barcode by Code,
        // then barcode by RawCode. The RawCode lookups are skipped when RawCode equals Code, and
        // the first non-null product wins.
        var product = await products.GetByScaleCodeAsync(label.Code);
        if (product is null && label.RawCode != label.Code)
            product = await products.GetByScaleCodeAsync(label.RawCode);
        return product ?? await products.GetByBarcodeAsync(label.Code)
            ?? (label.RawCode != label.Code ? await products.GetByBarcodeAsync(label.RawCode) : null);
    }

    private static readonly JsonSerializerOptions _jsonOpts = new() { WriteIndented = false };
}
