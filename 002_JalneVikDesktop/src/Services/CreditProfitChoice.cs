using System.Threading.Tasks;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Setting that holds the confirmed credit margin mode, together with its change log.
/// <see cref="AskAsync"/> writes both, so the modes and the log stay in one place.
/// </summary>
/// <remarks>Desktop because it talks to the operator through a dialog.</remarks>
public static class CreditProfitChoice
{
    /// <summary>The confirmed mode, normalised.</summary>
    public static async Task<string> CurrentAsync(ISettingsService settings) =>
        CreditProfit.Normalize(await settings.GetSettingAsync(global::eaa.fkk.dUA()));

    /// <summary>
    /// Asks whether sales should carry the credit margin. Returns false when the dialog is
    /// closed, cancelled or the chosen mode is already the current one.
    ///
    /// When credit sales are still running, a second question decides whether the change
    /// log is kept (with this change appended) or cleared.
    /// </summary>
    public static async Task<bool> AskAsync(
        IDialogService dialogs,
        ISettingsService settings,
        System.Func<string, string> text,
        System.Func<Task<bool>> hasCreditSales)
    {
        var mode = await CurrentAsync(settings);
        var history = await settings.GetSettingAsync(global::eaa.fkk.dty());

        var choice = await dialogs.ShowChoiceAsync(
            text(global::eaa.fkk.vT()),
            string.Format(text(global::eaa.fkk.BSY()), Describe(mode, history, text)),
            text(global::eaa.fkk.BSZ()), text(global::eaa.fkk.BsA()));

        // Only 0 and 1 count as answers; any other result, such as a closed dialog, returns before
        // anything is written.
        if (choice != 0 && choice != 1)
            return false;

        var chosen = choice == 1 ? global::eaa.fkk.aRC() : global::eaa.fkk.dtZ();
        // Picking the mode already in force writes nothing, so the change log is left exactly as
        // it was.
        if (chosen == mode)
            return false;

        // A failed lookup counts as running credit, so the operator is asked rather than
        // the log being cleared silently.
        var hasRunningCredit = false;
        try
        {
            hasRunningCredit = await hasCreditSales();
        }
        catch (System.Exception ex)
        {
            Serilog.Log.Warning(ex, eaa.fkk.dtz());
            hasRunningCredit = true;
        }

        // Starting empty means that without running credit sales the log is cleared with no second
        // question.
        var newHistory = string.Empty;
        if (hasRunningCredit)
        {
            var stay = await dialogs.ShowChoiceAsync(
                text(global::eaa.fkk.vT()),
                text(global::eaa.fkk.BsB()),
                text(global::eaa.fkk.BsC()), text(global::eaa.fkk.BsD()));

            // Closed or Cancel changes nothing.
            if (stay != 0 && stay != 1)
                return false;

            if (stay == 1)
                newHistory = CreditProfit.AppendChange(history, mode, System.DateTime.UtcNow);
        }

        // Both values are written only after every question is answered, so a cancel at either
        // dialog leaves both untouched.
        await settings.SetSettingAsync(global::eaa.fkk.dty(), newHistory);
        await settings.SetSettingAsync(global::eaa.fkk.dUA(), chosen);
        return true;
    }

    /// <summary>The current state, with a note when a change log exists, for the prompt.</summary>
    public static string Describe(string mode, string history, System.Func<string, string> text)
    {
        var state = mode == global::eaa.fkk.aRC() ? text(global::eaa.fkk.aRD()) : text(global::eaa.fkk.aRc());

        var entries = CreditProfit.ParseHistory(history);
        // The note is added only when the log holds at least one entry.
        return entries.Count == 0 ? state : state + global::eaa.fkk.aGe()
                                                + text(global::eaa.fkk.aRd());
    }
}
