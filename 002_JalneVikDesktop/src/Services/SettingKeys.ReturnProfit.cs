namespace JalneVik.Desktop.Services;

/// <summary>Setting keys the desktop services read (key = name).</summary>
public static partial class SettingKeys
{
    // The report reads the return-profit rule under ReturnProfit's keys: the mode, and the update
    // date from which the rule counts (any stored date makes the choice apply).
    public const string ReturnProfitEnabled = JalneVik.Application.Helpers.ReturnProfit.UpdateDateKey;
    public const string ReturnProfitMode = JalneVik.Application.Helpers.ReturnProfit.ModeKey;
    public const string ScaleBarcode = JalneVik.Application.Scale.ScaleBarcodeConfig.SettingKey;
}

/// <summary>
/// The stored modes of the profit of a return, as ReturnProfit.MarginRuleFrom compares them: delayed
/// (at cost only from the update date on), or at cost in all periods.
/// </summary>
public static class ReturnProfitModes
{
    public const string Delay = JalneVik.Application.Helpers.ReturnProfit.FromUpdate;
    public const string Cost = JalneVik.Application.Helpers.ReturnProfit.AllPeriods;
}
