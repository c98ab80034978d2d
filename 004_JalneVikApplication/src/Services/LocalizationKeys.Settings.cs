/*
 * Holds string constants used as text keys for the Excel product columns, unit types, status
 * words, log lines and audit entries. Each value is the enclosing nested class name, a dot, then
 * the member name, so ExcelHeaders.Barcode holds "ExcelHeaders.Barcode".
 */
namespace JalneVik.Application.Services;

/// <summary>
/// Text keys the Excel import and export look up (the program shows the key until translations
/// ship).
/// </summary>
public static partial class LocalizationKeys
{
    public static partial class ExcelHeaders
    {
        /// <summary>
        /// Each constant names one column header. Editing a value changes the key that is looked
        /// up, while callers keep using the same member name.
        /// </summary>
        public const string ProductName = "ExcelHeaders.ProductName";
        public const string RetailPrice = "ExcelHeaders.RetailPrice";
        public const string PurchasePrice = "ExcelHeaders.PurchasePrice";
        public const string WholesalePrice = "ExcelHeaders.WholesalePrice";
        public const string TrackStock = "ExcelHeaders.TrackStock";
        public const string Quantity = "ExcelHeaders.Quantity";
        public const string MinStockLevel = "ExcelHeaders.MinStockLevel";
        public const string Category = "ExcelHeaders.Category";
        public const string IsSoldByWeight = "ExcelHeaders.IsSoldByWeight";
        public const string IsBreakableBulk = "ExcelHeaders.IsBreakableBulk";
        public const string PricePerGram = "ExcelHeaders.PricePerGram";
        public const string WholesalePricePerGram = "ExcelHeaders.WholesalePricePerGram";
        public const string WeightInGrams = "ExcelHeaders.WeightInGrams";
        public const string Barcode = "ExcelHeaders.Barcode";
        public const string Packaging = "ExcelHeaders.Packaging";
    }

    public static partial class BaseUnitType
    {
        /// <summary>
        /// Both unit keys follow the same class-dot-member pattern as the headers.
        /// </summary>
        public const string Unit = "BaseUnitType.Unit";
        public const string Kilograms = "BaseUnitType.Kilograms";
    }

    public static partial class Status
    {
        /// <summary>
        /// Yes, No and YesOrActive are three distinct keys, so each resolves to its own text.
        /// </summary>
        public const string Yes = "Status.Yes";
        public const string No = "Status.No";
        public const string YesOrActive = "Status.YesOrActive";
        public const string ImportSummary = "Status.ImportSummary";
        public const string ExportProducts = "Status.ExportProducts";
    }

    public static partial class Log
    {
        /// <summary>
        /// Keys for log messages about importing, exporting and a failed import row.
        /// </summary>
        public const string ImportProducts = "Log.ImportProducts";
        public const string ExportProducts = "Log.ExportProducts";
        public const string ImportRowError = "Log.ImportRowError";
    }

    public static partial class Audit
    {
        /// <summary>
        /// Keys for audit entries recorded when data is imported or exported.
        /// </summary>
        public const string DataImported = "Audit.DataImported";
        public const string DataExported = "Audit.DataExported";
    }
}
