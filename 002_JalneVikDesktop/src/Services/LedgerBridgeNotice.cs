using System.Text.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Infrastructure.Tenancy;

namespace JalneVik.Desktop.Services;

/// <summary>
/// The one-time explanation of the ledger linkage — shown once, when the loaded shop has
/// a stored bridge report that has not been marked seen yet.
///
/// The notice reports how many settled invoices and orders, and how many opening lines,
/// the bridge linked into the ledger. After it has been handled the stored report is
/// replaced with <see cref="SeenValue"/>, so it never shows again.
/// </summary>
public static class LedgerBridgeNotice
{
    /// <summary>
    /// This marker is not a JSON report, so it is checked before parsing.
    /// </summary>
    public const string SeenValue = "seen";

    public static async Task ShowOnceAsync(
        IDialogService dialogs,
        ISettingsService settings,
        Func<string, string> text)
    {
        var stored = await settings.GetSettingAsync(TenantSettingKeys.LedgerBridgeReportKey);

        // No report, or one already handled — there is nothing to explain.
        if (string.IsNullOrEmpty(stored) || stored == SeenValue) return;

        LedgerBridge.Report? report = null;
        try { report = JsonSerializer.Deserialize<LedgerBridge.Report>(stored); }
        catch (JsonException) { /* a report we cannot read explains nothing — mark it seen */ }

        // A null report, whether from unreadable JSON or a literal "null", shows nothing. So does
        // a report whose four counts sum to zero.
        var reportedWork = report is not null &&
            (report.InvoicesSettled + report.OrdersSettled
             + report.OpeningLines + report.SupplierOpeningLines) > 0;

        if (reportedWork)
        {
            // The body takes two arguments: settled invoices plus orders, then opening plus
            // supplier opening lines. For example, 3 invoices and 2 orders show as 5.
            await dialogs.ShowHelpAsync(text(LedgerBridgeNoticeText.Title),
                string.Format(text(LedgerBridgeNoticeText.Body),
                    report!.InvoicesSettled + report.OrdersSettled,
                    report.OpeningLines + report.SupplierOpeningLines));
        }

        // Consumed exactly once either way — empty reports and reports we could not read
        // are marked seen without a dialog.
        await settings.SetSettingAsync(TenantSettingKeys.LedgerBridgeReportKey, SeenValue);
    }
}
