namespace JalneVik.Core.Constants;

/// <summary>
/// Fixed values of the program: the barcode conventions of the sale screen and date formats.
/// </summary>
public static class AppConstants
{
    /// <summary>A trailing marker on a scanned code asks for the wholesale price.</summary>
    public const string WholesalePriceBarcodeMarker = "*";

    /// <summary>A trailing marker on a scanned code asks for the retail price.</summary>
    public const string RetailPriceBarcodeMarker = "/";

    /// <summary>An amount with this marker before or after it is an open-price line.</summary>
    public const string OpenPriceBarcodeMarker = "+";

    /// <summary>The barcode of the product that open-price lines are booked on.</summary>
    public const string OpenPriceBarcode = "OPENPRICE";

    public const string OpenPriceUnitName = "Piece";

    public static class DateFormats
    {
        /// <summary>Time stamps of the diagnostic trace lines.</summary>
        public const string DiagnosticsTimestamp = "yyyy-MM-dd HH:mm:ss.fff";
    }
}
