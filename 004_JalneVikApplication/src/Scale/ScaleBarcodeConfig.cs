namespace JalneVik.Application.Scale;

/// <summary>
/// Scale barcode configuration (stored under the setting <see cref="SettingKey"/>).
/// </summary>
public class ScaleBarcodeConfig
{
    public const string SettingKey = "Scale_Config";

    public bool Enabled { get; set; }

    /// <summary>Id of the preset this configuration was created from.</summary>
    public string PresetId { get; set; } = ScaleBarcodePresets.Ean13WeightId;

    /// <summary>{PLU} / {PRICE} / {WEIGHT} / {CHECK} template; meaningful when UseRegex is false.</summary>
    public string Template { get; set; } = "20{PLU:5}{WEIGHT:6}0";

    /// <summary>
    /// When true, Pattern must name a "plu" group; "weight" and "price" groups are optional.
    /// </summary>
    public bool UseRegex { get; set; }

    /// <summary>Raw regex; only used when UseRegex is true.</summary>
    public string Pattern { get; set; } = string.Empty;

    public ScaleWeightUnit WeightUnit { get; set; }

    /// <summary>
    /// Implied decimals for digits without a separator: "001250" with 3 gives 1.250.
    /// </summary>
    public int WeightDecimals { get; set; } = 3;

    public int PriceDecimals { get; set; } = 2;

    public bool ValidateEan13Checksum { get; set; }

    /// <summary>
    /// "00042" becomes "42"; all zeros become "0".
    /// </summary>
    public bool TrimPluLeadingZeros { get; set; } = true;

    /// <summary>How the parsed price is applied.</summary>
    public ScalePriceMode PriceMode { get; set; }
}
