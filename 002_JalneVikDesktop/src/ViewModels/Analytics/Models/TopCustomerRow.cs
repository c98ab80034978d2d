/*
 * Formats a customer's spend and loyalty points and derives a tier from spend. Classification is a
 * separately set code that picks both a label and a colour, and it is independent of the tier.
 */
using Avalonia.Media;
using JalneVik.Desktop.Utilities;
using Material.Icons;

namespace JalneVik.Desktop.ViewModels.Analytics.Models;

public class TopCustomerRow
{
    public string Name { get; set; } = "";
    public int Visits { get; set; }
    public decimal TotalSpent { get; set; }
    public int LoyaltyPoints { get; set; }
    public string SpentDisplay => TotalSpent.ToString("N0") + LocalizationService.Get("Analytics.CurrencyEga");
    /// <summary>
    /// LoyaltyPoints fills placeholder {0} of the localized format text.
    /// </summary>
    public string LoyaltyDisplay => string.Format(LocalizationService.Get("Analytics.LoyaltyPoints"), LoyaltyPoints);

    /// <summary>
    /// The thresholds are inclusive: 100000 and up is platinum, 50000 up to 99999.99 is gold, and
    /// everything lower is silver, including zero.
    /// </summary>
    public string Tier => TotalSpent >= 100000 ? LocalizationService.Get("Analytics.TierPlatinum") : TotalSpent >= 50000 ? LocalizationService.Get("Analytics.TierGold") : LocalizationService.Get("Analytics.TierSilver");

    public string Classification { get; set; } = "VIP";
    /// <summary>
    /// Codes match case-sensitively. Anything other than "NEW" or "VIP" gets the regular label here
    /// and the danger brush below.
    /// </summary>
    public string ClassificationText => Classification switch
    {
        "NEW" => ArabicTextHelper.Fix(LocalizationService.Get("Analytics.ClassificationNew")),
        "VIP" => ArabicTextHelper.Fix(LocalizationService.Get("Analytics.ClassificationVip")),
        _ => ArabicTextHelper.Fix(LocalizationService.Get("Analytics.ClassificationRegular"))
    };
    public IBrush ClassificationBrush => Classification switch
    {
        "NEW" => AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.SuccessColor),
        "VIP" => AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.PrimaryColor),
        _ => AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.DangerColor)
    };
}
