using System.Globalization;
using JalneVik.Desktop.Helpers;

namespace JalneVik.Desktop.ViewModels.ServiceOrders;

// Text keys, formats and small text helpers the service-order screens name; each key's value is
// its own name, shown until translations ship.

/// <summary>Translation (A), money formatting (Fmt) and reading (ParseMoney) of the order editor.</summary>
public static class C
{
    public static string A(string key) => Localizer.Get(key);
    public static string Fmt(string format, decimal value) => value.ToString(format, CultureInfo.InvariantCulture);
    public static decimal? ParseMoney(string? text) => FormText.ParseMoney(text);
}

/// <summary>Keys and formats of the order editor.</summary>
public static class JalneVikLanguage
{
    public const string MoneyTwoDecimalsFormat = "0.00";
    public const string DateTimeMinuteLocalFormat = "yyyy-MM-dd HH:mm";
    public const string NewOrder = "ServiceOrders.NewOrder";
    public const string NoAsset = "ServiceOrders.NoAsset";
    public const string OrderTitleFormat = "ServiceOrders.OrderTitleFormat";
    public const string ServiceOrderAssetFieldNumberInvalid = "ServiceOrders.AssetFieldNumberInvalid";
    public const string ServiceOrderAssetFieldRequired = "ServiceOrders.AssetFieldRequired";
    public const string ServiceOrderLineNameRequired = "ServiceOrders.LineNameRequired";
    public const string ServiceOrderLinePriceInvalid = "ServiceOrders.LinePriceInvalid";
    public const string ServiceOrderLineQuantityInvalid = "ServiceOrders.LineQuantityInvalid";
    public const string ServiceOrderLineTooLarge = "ServiceOrders.LineTooLarge";
    public const string ServiceOrderStockBlocking = "ServiceOrders.StockBlocking";
    public const string ServiceOrderStockCheckFailed = "ServiceOrders.StockCheckFailed";
    public const string ServiceOrderStockNonBlocking = "ServiceOrders.StockNonBlocking";
    public const string ServiceOrderStockShortageLine = "ServiceOrders.StockShortageLine";
    public const string ServiceOrderTotalNegative = "ServiceOrders.TotalNegative";
}

/// <summary>Words and formats of the order list rows and picks.</summary>
public static class Tx
{
    public static string Currency => Localizer.Get("Currency");
    public static string Walkin => Localizer.Get("ServiceOrders.Walkin");
    public const string AssetSeparator = " · ";
    public const string ListDateFormat = "yyyy-MM-dd HH:mm";
}

/// <summary>The mark after a required field's label.</summary>
public static class AppStrings
{
    public const string RequiredMark = " *";
}

/// <summary>Translation of an order line's texts.</summary>
public static class Loc
{
    public static string Tr(string key) => Localizer.Get(key);
}

/// <summary>Translation of the service report's texts.</summary>
public static class L
{
    public static string Get(string key) => Localizer.Get(key);
}

/// <summary>Reads a typed number ("12,5" or "12.5"); null when it is not one.</summary>
public static class DecimalParser
{
    public static decimal? TryParse(string? text) => FormText.ParseMoney(text);
}

/// <summary>The currency the earnings figures are shown in.</summary>
public static class ColorFormatHelper
{
    public static string CurrencyCode() => Localizer.Get("Currency");
}

/// <summary>Keys of the worker earnings screen.</summary>
public static class Resources
{
    public static class Strings
    {
        public static string P_Merch_ErrTitle => Localizer.Get("P_Merch_ErrTitle");
        public static string W_Earnings_Err_InvalidAmount => Localizer.Get("W_Earnings_Err_InvalidAmount");
        public static string W_Earnings_Toast_Done => Localizer.Get("W_Earnings_Toast_Done");
        public static string W_Global_Balance => Localizer.Get("W_Global_Balance");
        public static string W_Global_Totals => "{0}-{1}";
    }
}

/// <summary>An error as the one line the user is shown.</summary>
public static class ExceptionText
{
    public static string BilingualMessage(this Exception ex) => JalneVik.Application.Services.UserErrors.Text(ex);
}

public partial class WorkerEarningsViewModel
{
    private static bool TryParseDecimal(string? text, out decimal value)
    {
        value = FormText.ParseMoney(text) ?? 0m;
        return FormText.ParseMoney(text).HasValue;
    }
}

/// <summary>Keys of the filter options of the order list.</summary>
public static class OrderFilterKeys
{
    public const string Pending = "pending";
    public const string All = "all";
    public const string StatusPrefix = "status:";
}

/// <summary>Keys of the order list's messages.</summary>
public static class OrderResources
{
    public const string Count_Many = "ServiceOrders.Count_Many";
    public const string Count_One = "ServiceOrders.Count_One";
    public const string Error_InvalidDeposit = "ServiceOrders.Error_InvalidDeposit";
    public const string Error_LabelPrint = "ServiceOrders.Error_LabelPrint";
    public const string Error_NeedsCustomer = "ServiceOrders.Error_NeedsCustomer";
    public const string Error_NoOpenStatus = "ServiceOrders.Error_NoOpenStatus";
    public const string Filter_All = "ServiceOrders.Filter_All";
    public const string Filter_Pending = "ServiceOrders.Filter_Pending";
    public const string Finish_InvalidPayment = "ServiceOrders.Finish_InvalidPayment";
    public const string Info_Created = "ServiceOrders.Info_Created";
    public const string Info_Delivered = "ServiceOrders.Info_Delivered";
    public const string Info_DepositAdded = "ServiceOrders.Info_DepositAdded";
    public const string Info_ExceedsTotal = "ServiceOrders.Info_ExceedsTotal";
    public const string Info_Finished = "ServiceOrders.Info_Finished";
    public const string Info_LabelPrinted = "ServiceOrders.Info_LabelPrinted";
    public const string Info_NoOrderWithNumber = "ServiceOrders.Info_NoOrderWithNumber";
    public const string Info_ReceiptPrinted = "ServiceOrders.Info_ReceiptPrinted";
    public const string Info_RefundConfirm = "ServiceOrders.Info_RefundConfirm";
    public const string Info_Refunded = "ServiceOrders.Info_Refunded";
    public const string Info_Reworked = "ServiceOrders.Info_Reworked";
    public const string Info_Saved = "ServiceOrders.Info_Saved";
    public const string Option_NoWorker = "ServiceOrders.Option_NoWorker";
    public const string Stock_Title = "ServiceOrders.Stock_Title";
}

/// <summary>Keys shared by the screens' messages.</summary>
public static class SharedResources
{
    public const string Title_Information = "Common.Information";
}

/// <summary>The settings the order list reads.</summary>
public static class StoreSetting
{
    public const string ServicesBlockOnShortage = "Services.BlockOnShortage";
}

/// <summary>Number formats of the order list.</summary>
public static class Formats
{
    public const string Money = "0.00";
    public const string Quantity = "0.###";
}

/// <summary>Words of the order list's part picks.</summary>
public static class OrderTexts
{
    public static string UntrackedStock => Localizer.Get("ServiceOrders.UntrackedStock");
}
