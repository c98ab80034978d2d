namespace JalneVik.Desktop.StringsHelper;

/// <summary>
/// Text keys, setting keys and formats the POS cart steps use (the key is the text until
/// translations ship).
/// </summary>
internal static class Strings
{
    // Toast titles and messages of adding and clearing.
    public const string LADT_ABH = "Pos.AccessDenied";
    public const string A_WARNING = "Pos.AddItemDenied";
    public const string LADT_ABL = "Pos.InvalidQuantity";
    public const string LADT_ABN = "Pos.Warning";
    public const string SSAC_BCN = "Pos.SoldOutToday {0}";
    public const string LADT_ABM = "Pos.NotEnoughStock";
    public const string LADT_ABJ = "Pos.NotEnoughStockFormat {0} {1} {2} {3}";
    public const string LADT_ABO = "Pos.WholeQuantityRequired";
    public const string LADT_RM = "Pos.ItemAdded {0}";
    public const string LADT_ACE = "Pos.Error";
    public const string LADT_ABP = "Pos.ClearCartDenied";
    public const string LADT_ACI = "Pos.ClearCartTitle";
    public const string LADT_ACJ = "Pos.ClearCartMessage";
    public const string LADT_ACK = "Pos.ClearCartConfirm";
    public const string AADTLWA_K = "Pos.CartCleared";
    public const string K_QUICK_PIECE = "Piece";
    public const string LOYALTY_PERCENT_DISCOUNT_MESSAGE = "Pos.LoyaltyPercentDiscount {0}";
    public const string LOYALTY_AMOUNT_DISCOUNT_MESSAGE = "Pos.LoyaltyAmountDiscount {0}";

    /// <summary>With this setting on, a line beyond the stock is not added (the warning shows either way).</summary>
    public const string S_ARABIC_ONES = "AllowOversellWithWarning";

    public const string _1ADN = "POS cart cleared";
    public const string LADT_ADE = "";
    public const string ASAH_ABI = ",";
    public const string L_AU = ".";
    public const string I_ARABIC_LAM = " (";
    public const string I_ARABIC_PE_2 = ")";
    public const string LINE_FEED = "\n";
    public const string DISCOUNT_NUMBER_FORMAT = "0.##";
    public const string CURRENCY_NUMBER_FORMAT = "0.00";
}
