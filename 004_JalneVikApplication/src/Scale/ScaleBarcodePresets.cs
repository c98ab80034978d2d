/*
 * Lists the built-in scale barcode presets. Each Create lambda builds a new config through Built,
 * with kilogram weights, 3 weight decimals, 2 price decimals and PLU zero-trimming; Enabled is
 * left false. Find looks a preset up by id, and CustomId has no entry in All, so Find returns null
 * for it.
 */
namespace JalneVik.Application.Scale;

/// <summary>
/// A named, ready-to-apply scale barcode configuration. <see cref="NameKey"/> is a
/// translation key; <see cref="Create"/> returns a fresh <see cref="ScaleBarcodeConfig"/>.
/// </summary>
public sealed record ScaleBarcodePreset(string Id, string NameKey, Func<ScaleBarcodeConfig> Create);

public static class ScaleBarcodePresets
{
    public const string Ean13WeightId = "ean13-weight";
    public const string CustomId = "custom";

    public static IReadOnlyList<ScaleBarcodePreset> All { get; } =
    [
        new(Ean13WeightId, "settings.scale.presets.ean13_weight", static () => Built(Ean13WeightId, "20{PLU:5}{WEIGHT:6}0")),

        new("price-ean13-exact", "settings.scale.presets.price_ean13_exact", static () =>
        {
            // This is the only preset that sets PriceMode; the other two price presets use the
            // same template and differ only by id and name key.
            var config = Built("price-ean13-exact", "20{PLU:5}{PRICE:5}0{CHECK}");
            config.PriceMode = ScalePriceMode.UseCodePrice;
            return config;
        }),

        new("price-scale", "settings.scale.presets.price_scale", static () => Built("price-scale", "20{PLU:5}{PRICE:5}0{CHECK}")),

        new("price-scale-body", "settings.scale.presets.price_scale_body", static () => Built("price-scale-body", "20{PLU:5}{PRICE:5}0{CHECK}")),
    ];

    /// <summary>
    /// Ids are compared exactly; a null or unknown id yields null.
    /// </summary>
    public static ScaleBarcodePreset? Find(string? id) =>
        All.FirstOrDefault(p => p.Id == id);

    private static ScaleBarcodeConfig Built(string presetId, string template) => new()
    {
        PresetId = presetId,
        Template = template,
        WeightUnit = ScaleWeightUnit.Kilogram,
        WeightDecimals = 3,
        PriceDecimals = 2,
        TrimPluLeadingZeros = true,
    };
}
