/*
 * Reads, asks for and describes the saved return-profit mode. AskOnceAsync shows the two-option
 * dialog only when the enabled setting is non-empty and no mode is saved yet; AskAsync saves the
 * choice.
 */
using System;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.Services;

public static class ReturnProfitChoice
{
    public static async Task<bool> AppliesAsync(ISettingsService settings) =>
        !string.IsNullOrEmpty(await settings.GetSettingAsync(SettingKeys.ReturnProfitEnabled));

    public static async Task<string> CurrentAsync(ISettingsService settings) =>
        await settings.GetSettingAsync(SettingKeys.ReturnProfitMode) ?? string.Empty;

    public static async Task AskOnceAsync(IDialogService dialogs, ISettingsService settings,
        Func<string, string> text)
    {
        // A saved mode is never overwritten here.
        if (!await AppliesAsync(settings) || !string.IsNullOrEmpty(await CurrentAsync(settings)))
            return;
        await AskAsync(dialogs, settings, text);
    }

    public static async Task<bool> AskAsync(IDialogService dialogs, ISettingsService settings,
        Func<string, string> text)
    {
        int choice = await dialogs.ShowChoiceAsync(text("Q_Title"), text("Q_Body"),
            new[] { text("Q_Delay"), text("Q_Cost") });
        // Any other index, such as -1, returns false and stores nothing.
        if (choice != 0 && choice != 1)
            return false;

        // Index 1 matches the second option (Q_Cost), and index 0 the first (Q_Delay).
        await settings.SetSettingAsync(SettingKeys.ReturnProfitMode,
            choice == 1 ? ReturnProfitModes.Cost : ReturnProfitModes.Delay);
        return true;
    }

    /// <summary>
    /// A null, empty or unknown mode gets the PolicyUnset text.
    /// </summary>
    public static string Describe(string mode, Func<string, string> text) => mode switch
    {
        ReturnProfitModes.Delay => text("PolicyDelay"),
        ReturnProfitModes.Cost => text("PolicyCost"),
        _ => text("PolicyUnset"),
    };
}
