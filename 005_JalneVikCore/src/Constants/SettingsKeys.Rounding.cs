namespace JalneVik.Core.Constants;

/// <summary>
/// Keys and values of the price rounding settings the sale screen reads.
/// </summary>
public static partial class SettingsKeys
{
    public const string RoundingEnabled = "RoundingEnabled";
    public const string RoundingType = "RoundingType";
    public const string WholesaleRoundingType = "WholesaleRoundingType";

    public const string RoundingUp = "Up";
    public const string RoundingDown = "Down";
    public const string RoundingNearest = "Nearest";
    /// <summary>Older spellings still found in stored settings.</summary>
    public const string RoundingDownLegacy = "Floor";
    public const string RoundingNearestLegacy = "Round";
    public const string RoundingDownLabel = "RoundDown";
}
