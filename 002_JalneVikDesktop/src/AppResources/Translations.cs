namespace AppResources.Localization;

/// <summary>
/// The text keys of the price fluctuation tab (not in the first commit; written from its
/// callers): each the key's own name.
/// </summary>
public static class Translations
{
    public const string DAT_0159_ECARD = "DAT_0159_ECARD";
    public const string DAT_0160_Mv7 = "DAT_0160_Mv7";
    public const string DAT_0161_PriceHistoryFai = "DAT_0161_PriceHistoryFai";
    public const string DAT_0162_LE = "DAT_0162_LE";
    public const string DAT_0165_Price = "DAT_0165_Price";
    public const string DAT_0166_SellPrice = "DAT_0166_SellPrice";
    public const string DAT_0167_BuyPrice = "DAT_0167_BuyPrice";
    public const string DAT_0168_ProfitOnSale = "DAT_0168_ProfitOnSale";
    public const string DAT_0169_Deficit = "DAT_0169_Deficit";
}
