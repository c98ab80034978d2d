/*
 * String constants for the stations screen: the text keys its messages and captions are looked up
 * by, and one setting key for the general ticket settings. Keys whose text takes a value keep a
 * {0} placeholder after the name, while the others are the bare name alone.
 */
namespace JalneVik.Desktop.ViewModels.Stations;

/// <summary>Text keys of the stations screen, each its own name; a format keeps its argument.</summary>
internal static class LanguageKeys
{
    public const string StationLogLoadFailed = "StationLogLoadFailed";
    public const string StationsAllSections = "StationsAllSections";
    /// <summary>
    /// A string.Format over this value with the argument 3 gives "StationsCountSelected 3", because
    /// the placeholder sits after a single space.
    /// </summary>
    public const string StationsCountSelected = "StationsCountSelected {0}";
    public const string StationsDeleteConfirm = "StationsDeleteConfirm {0}";
    public const string StationsItemWindowDescAfter = "StationsItemWindowDescAfter";
    public const string StationsItemWindowDescBefore = "StationsItemWindowDescBefore";
    public const string StationsItemWindowTitleAfter = "StationsItemWindowTitleAfter {0}";
    public const string StationsItemWindowTitleBefore = "StationsItemWindowTitleBefore {0}";
    public const string StationsStationTicketDesc = "StationsStationTicketDesc";
    public const string StationsTicket = "StationsTicket";
    public const string StationsTicketDesc = "StationsTicketDesc";
    public const string StationsTicketFor = "StationsTicketFor {0}";
    public const string StationsTitle = "StationsTitle";
    /// <summary>
    /// The toast keys are the short notices of saving, a missing name or printer, and the outcome
    /// of a test print.
    /// </summary>
    public const string StationsToastNameRequired = "StationsToastNameRequired";
    public const string StationsToastNoPrinterForTest = "StationsToastNoPrinterForTest";
    /// <summary>
    /// The failed-print toast also carries {0}, so it can take a value such as the printer or
    /// station that failed.
    /// </summary>
    public const string StationsToastPrintFailedFormat = "StationsToastPrintFailedFormat {0}";
    public const string StationsToastPrintSent = "StationsToastPrintSent";
    public const string StationsToastSaved = "StationsToastSaved";
    public const string StationsToastSettingsSaved = "StationsToastSettingsSaved";
}

/// <summary>The setting keys of the stations screen.</summary>
internal static class StationSettingKeys
{
    /// <summary>The general ticket settings, under the key HardwarePrintingService reads them from.</summary>
    public const string PrintingSettings = "8J+Xgg==";
}
