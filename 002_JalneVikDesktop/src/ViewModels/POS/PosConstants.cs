/*
 * Collects the POS screen's constants in three namespace blocks: setting keys, Arabic-Indic and
 * Western digit and separator characters, display formats and a divider width, and text keys for
 * sales, station tickets and table prompts. Nearly every member is a string or char constant.
 * InvoiceDecimalTextParser alone has code, turning a discount box's text into a decimal. The text
 * keys are plain strings, and those with placeholders carry them in the key itself.
 */
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.POS
{
    /// <summary>The setting keys the POS screen reads (key = name).</summary>
    internal static class SettingKeys
    {
        /// <summary>
        /// Each key comes from nameof, so the stored key equals the constant's name, and renaming a
        /// constant changes which setting it reads.
        /// </summary>
        public const string EnableCashDrawerSessions = nameof(EnableCashDrawerSessions);
        public const string OpenCashDrawerCashPrinted = nameof(OpenCashDrawerCashPrinted);
        public const string OpenCashDrawerCashNotPrinted = nameof(OpenCashDrawerCashNotPrinted);
        public const string OpenCashDrawerDebtPrinted = nameof(OpenCashDrawerDebtPrinted);
        public const string OpenCashDrawerDebtNotPrinted = nameof(OpenCashDrawerDebtNotPrinted);
        public const string AllowNegativeStock = nameof(AllowNegativeStock);
        /// <summary>
        /// These two keys reuse the core setting constants instead of nameof, so this screen and
        /// the core share one stored entry. ReceiptPrinterName reads the invoice printer key.
        /// </summary>
        public const string A4PrinterName = JalneVik.Core.Constants.SettingsKeys.A4PrinterName;
        public const string ReceiptPrinterName = JalneVik.Core.Constants.SettingsKeys.InvoicePrinterName;
        public const string LicenseIncludesWholesale = nameof(LicenseIncludesWholesale);
        public const string UiFeedbackEnabled = nameof(UiFeedbackEnabled);
    }

    /// <summary>Characters the search box normalises (Arabic-Indic digits and separators).</summary>
    internal static class LocalizationConstants
    {
        /// <summary>
        /// The Arabic-Indic digits run in order from U+0660 to U+0669, so ArabicDigitN pairs with
        /// WesternDigitN for the same N.
        /// </summary>
        public const char ArabicDigit0 = '\u0660';
        public const char ArabicDigit1 = '\u0661';
        public const char ArabicDigit2 = '\u0662';
        public const char ArabicDigit3 = '\u0663';
        public const char ArabicDigit4 = '\u0664';
        public const char ArabicDigit5 = '\u0665';
        public const char ArabicDigit6 = '\u0666';
        public const char ArabicDigit7 = '\u0667';
        public const char ArabicDigit8 = '\u0668';
        public const char ArabicDigit9 = '\u0669';
        /// <summary>
        /// The Arabic separators and digits are chars, while the Western digits and separators
        /// below are strings, so a replacement that pairs them must convert one side.
        /// </summary>
        public const char ArabicDecimalSeparator = '\u066B';
        public const char ArabicDecimalSeparator2 = '\u066C';
        public const string WesternDigit0 = "0";
        public const string WesternDigit1 = "1";
        public const string WesternDigit2 = "2";
        public const string WesternDigit3 = "3";
        public const string WesternDigit4 = "4";
        public const string WesternDigit5 = "5";
        public const string WesternDigit6 = "6";
        public const string WesternDigit7 = "7";
        public const string WesternDigit8 = "8";
        public const string WesternDigit9 = "9";
        /// <summary>
        /// ArabicComma is the Arabic comma U+060C, kept as a string to match WesternComma.
        /// </summary>
        public const string ArabicComma = "\u060C";
        public const string WesternComma = ",";
        public const string WesternDot = ".";
    }

    internal static class InvoiceMonetaryText
    {
        /// <summary>
        /// Always shows two decimals, so 5 shows as 5.00 and 2.3 as 2.30.
        /// </summary>
        public const string DisplayFormat = "0.00";
    }

    internal static class MeasureConstants
    {
        public const string Pecentage = "%";
    }

    internal static class PosDividerWidthConstants
    {
        public const int Minimum = 360;
    }

    /// <summary>Reads the discount boxes (comma or point as decimal separator).</summary>
    internal sealed class InvoiceDecimalTextParser
    {
        /// <summary>
        /// Every comma becomes a point before the invariant parse, so 12,5 reads as 12.5, but a
        /// grouped value such as 1,234.50 becomes 1.234.50 and fails. NumberStyles.Number admits
        /// surrounding spaces, a leading or trailing sign and a decimal point. Null becomes an
        /// empty string and fails. On any failure value is 0 and the result is false.
        /// </summary>
        public bool TryNormalize(string? text, out decimal value) =>
            decimal.TryParse((text ?? string.Empty).Replace(",", ".").Trim(), System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.InvariantCulture, out value);
    }
}

namespace JalneVik.Desktop.Services
{
    /// <summary>Text keys of the sale screen (the key is the text until translations ship).</summary>
    public static partial class LocalizationKeys
    {
        /// <summary>
        /// Keys ending in {0}, {1} or {2} carry their placeholders in the key string, so formatting
        /// the looked-up text takes as many arguments as there are placeholders: one for SaleError,
        /// three for LoyaltyReceiptProgress.
        /// </summary>
        public static class Pos
        {
            public const string CartEmpty = "Pos.CartEmpty";
            public const string CartEmptyMessage = "Pos.CartEmptyMessage";
            public const string SessionError = "Pos.SessionError";
            public const string SessionErrorMessage = "Pos.SessionErrorMessage";
            public const string CheckError = "Pos.CheckError";
            public const string AccessDenied = "Pos.AccessDenied";
            public const string AccessDeniedCheckoutCash = "Pos.AccessDeniedCheckoutCash";
            public const string AccessDeniedCheckoutDebt = "Pos.AccessDeniedCheckoutDebt";
            public const string DebtNoCustomer = "Pos.DebtNoCustomer";
            public const string ManualDiscountTitle = "Pos.ManualDiscountTitle";
            public const string ManualDiscountBody = "Pos.ManualDiscountBody {0}";
            public const string AuthenticatedUserRequired = "Pos.AuthenticatedUserRequired";
            public const string LoyaltyReceiptAnonymous = "Pos.LoyaltyReceiptAnonymous";
            public const string LoyaltyReceiptDebt = "Pos.LoyaltyReceiptDebt";
            public const string LoyaltyReceiptBelowMinimum = "Pos.LoyaltyReceiptBelowMinimum {0}";
            public const string LoyaltyReceiptProgress = "Pos.LoyaltyReceiptProgress {0} {1} {2}";
            public const string LoyaltyReceiptEligible = "Pos.LoyaltyReceiptEligible";
            public const string ExportInvoicePdf = "Pos.ExportInvoicePdf";
            public const string ToastSaleSuccess = "Pos.ToastSaleSuccess";
            public const string InvoicesWillPrint = "Pos.InvoicesWillPrint";
            public const string InvoiceSaved = "Pos.InvoiceSaved {0}";
            public const string ToastOrderCreated = "Pos.ToastOrderCreated {0}";
            public const string OrderNumber = "Pos.OrderNumber";
            public const string SaleError = "Pos.SaleError {0}";
            public const string ToastSaleError = "Pos.ToastSaleError {0}";
        }

        public static class Invoice
        {
            /// <summary>
            /// Unlike its neighbours, this key has no dotted prefix.
            /// </summary>
            public const string File = "Invoice";
        }

        public static class Common
        {
            public const string Currency = "Common.Currency";
        }
    }
}

namespace JalneVik.Desktop.ViewModels.POS
{
    /// <summary>Text keys of the station tickets (PosViewModel.StationSending); each is its own name until translations ship.</summary>
    internal static class PosStrings
    {
        /// <summary>
        /// None of these keys carries a placeholder, including the two named Format.
        /// </summary>
        public const string StationsUnavailableTitle = "Pos.StationsUnavailableTitle";
        public const string StationsUnavailable = "Pos.StationsUnavailable";
        public const string StationTicketTitle = "Pos.StationTicketTitle";
        public const string StationTicketNothingNew = "Pos.StationTicketNothingNew";
        public const string StationTicketSentFormat = "Pos.StationTicketSentFormat";
        public const string StationTicketFailedFormat = "Pos.StationTicketFailedFormat";
        public const string StationMovedFrom = "Pos.StationMovedFrom";
    }

    /// <summary>Text keys of the table and parked-sale prompts (the key is the text until translations ship).</summary>
    internal static class Str
    {
        /// <summary>
        /// Each underscore in a constant name stands for the dot in its key, so Common_Error is
        /// Common.Error.
        /// </summary>
        public const string Common_Information = "Common.Information";
        public const string Common_Confirm = "Common.Confirm";
        public const string Common_Error = "Common.Error";
        /// <summary>
        /// Takes two arguments, while TableSelected and TableNumberNotFound take one each.
        /// </summary>
        public const string Pos_TableSwitched = "Pos.TableSwitched {0} {1}";
        public const string Pos_TableSelected = "Pos.TableSelected {0}";
        public const string Pos_TableNumberNotFound = "Pos.TableNumberNotFound {0}";
        public const string Pos_UnsentChangesTitle = "Pos.UnsentChangesTitle";
        public const string Pos_UnsentChangesMessage = "Pos.UnsentChangesMessage";
        /// <summary>
        /// The send, discard and cancel keys are the three choices of the unsent-changes prompt.
        /// </summary>
        public const string Pos_UnsentChangesSend = "Pos.UnsentChangesSend";
        public const string Pos_UnsentChangesDiscard = "Pos.UnsentChangesDiscard";
        public const string Pos_UnsentChangesCancel = "Pos.UnsentChangesCancel";
        public const string Pos_ResumeConfirm = "Pos.ResumeConfirm";
    }
}
