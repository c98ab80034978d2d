/*
 * Holds the POS pickers' text keys as dotted strings grouped by prefix (Pos.Note, Pos.Table,
 * Pos.Floor, Pos.Variant, Pos.Price), along with one number format.
 */
namespace JalneVik.Desktop.ViewModels.POS;

/// <summary>
/// Text keys and the number format of the POS pickers (tables, notes, variants).
/// </summary>
internal static class I18n
{
    /// <summary>Whole amounts are shown without decimals.</summary>
    public const string NumberFormat = "0";

    /// <summary>
    /// Unlike many other POS keys, none here carries a placeholder in its key string, including the
    /// ones named Format.
    /// </summary>
    public const string NoteSelected = "Pos.Note.Selected";
    public const string NoteNotSelected = "Pos.Note.NotSelected";
    public const string TableFree = "Pos.Table.Free";
    public const string TableOccupied = "Pos.Table.Occupied";
    public const string TableCurrent = "Pos.Table.Current";
    public const string TableItemNameFormat = "Pos.Table.ItemNameFormat";
    public const string FloorNameFormat = "Pos.Floor.NameFormat";
    public const string ProductFallback = "Pos.Variant.ProductFallback";
    /// <summary>
    /// These two keys label the retail and wholesale price types.
    /// </summary>
    public const string PriceRetail = "Pos.Price.Retail";
    public const string PriceWholesale = "Pos.Price.Wholesale";
    public const string VariantAddedFormat = "Pos.Variant.AddedFormat";
    public const string VariantBarcodeInactiveTitle = "Pos.Variant.BarcodeInactiveTitle";
    public const string VariantBarcodeInactiveFormat = "Pos.Variant.BarcodeInactiveFormat";
}
