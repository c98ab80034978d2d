namespace JalneVik.Desktop.Services;

/// <summary>Text keys the active-promotions list looks up.</summary>
public static partial class LocalizationKeys
{
    public const string ERROR_GENERAL = "ERROR_GENERAL";
    public const string PROMOTION_PREFIX = "PROMOTION_PREFIX";
    public const string PROMOTION_SAVE = "PROMOTION_SAVE";
    public const string PROMOTION_TARGET_ALL = "PROMOTION_TARGET_ALL";
    public const string PROMOTION_TARGET_CASH = "PROMOTION_TARGET_CASH";
    public const string PROMOTION_TARGET_TERMINAL = "PROMOTION_TARGET_TERMINAL";
}
