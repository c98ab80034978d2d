/*
 * Holds the scale settings screen's text keys as constants whose values repeat their own names.
 * Six of them end in " {0}", a single format placeholder, so a format call fills it with one
 * argument. The rest contain no placeholder.
 */
namespace JalneVik.Desktop.Localization;

/// <summary>Text keys of the scale settings screen, each its own name (a format keeps its argument).</summary>
public static class TKeys
{
    /// <summary>
    /// Error has no Scale_ prefix, unlike every other key here.
    /// </summary>
    public const string Error = "Error";
    public const string Scale_PresetCustom = "Scale_PresetCustom";
    public const string Scale_WeightUnitKg = "Scale_WeightUnitKg";
    public const string Scale_WeightUnitGrams = "Scale_WeightUnitGrams";
    public const string Scale_PriceModeTotal = "Scale_PriceModeTotal";
    public const string Scale_PriceModePerKg = "Scale_PriceModePerKg";
    public const string Scale_PriceModePerGram = "Scale_PriceModePerGram";
    public const string Scale_PatternRequired = "Scale_PatternRequired";
    public const string Scale_PatternNeedsProduct = "Scale_PatternNeedsProduct";
    /// <summary>
    /// The whole value, " {0}" suffix included, is the string passed as the key. Dropping the
    /// suffix would change what is looked up.
    /// </summary>
    public const string Scale_TestPatternMismatch = "Scale_TestPatternMismatch {0}";
    public const string Scale_TestInvalidChecksum = "Scale_TestInvalidChecksum";
    public const string Scale_TestInvalidFormat = "Scale_TestInvalidFormat";
    public const string Scale_TestProductCode = "Scale_TestProductCode {0}";
    public const string Scale_TestWeight = "Scale_TestWeight {0}";
    public const string Scale_TestPrice = "Scale_TestPrice {0}";
    public const string Scale_TestProductMatched = "Scale_TestProductMatched {0}";
    public const string Scale_TestProductNotFound = "Scale_TestProductNotFound {0}";
}
