/*
 * Backs the general settings screen. LoadAsync copies the stored company fields and weight unit
 * into the screen, and SaveAsync writes them back. The backup, restore, reset, logo and panel
 * actions each run through RunAsync. RunAsync clears both messages, turns any exception into a
 * user message, and reports a generic failure when the action left neither a status nor an error.
 * The Excel export and import panels and the scale settings are all shown through the single
 * ExcelPanel slot.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Constants;
using JalneVik.Core.Resources;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Settings;

/// <summary>
/// Loads and saves the company fields of the general settings screen through ISettingsService,
/// and runs its backup, restore, logo, weight unit and data-wipe actions; opens the Excel export and
/// import panels and the printer-setup dialog.
/// </summary>
public partial class GeneralSettingsViewModel
{
    private readonly ISettingsService _settings;
    private readonly IBackupService _backup;
    private readonly IServiceProvider _services;

    /// <summary>The Excel export or import panel shown on the screen, or null.</summary>
    [ObservableProperty]
    private ViewModelBase? _excelPanel;

    [ObservableProperty]
    private string _logoFile = string.Empty;

    [ObservableProperty]
    private bool _isWeightInKilograms;

    [ObservableProperty]
    private string _backupFile = string.Empty;

    [ObservableProperty]
    private bool _confirmReset;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private string? _statusMessage;

    public GeneralSettingsViewModel(ISettingsService settings, IBackupService backup, IServiceProvider services)
    {
        _settings = settings;
        _backup = backup;
        _services = services;
        // The default backup name carries the time the view model was built, in yyyyMMdd_HHmmss
        // form.
        BackupFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            $"JalnevikDB_{DateTime.Now:yyyyMMdd_HHmmss}.slbak");
    }

    public async Task LoadAsync()
    {
        // A setting that is not stored yet is shown as an empty field.
        CompanyName = await _settings.GetSettingAsync(SettingsKeys.CompanyName) ?? string.Empty;
        CompanyPhone = await _settings.GetSettingAsync(SettingsKeys.CompanyPhone) ?? string.Empty;
        CompanyAddress = await _settings.GetSettingAsync(SettingsKeys.CompanyAddress) ?? string.Empty;
        CompanyRc = await _settings.GetSettingAsync(SettingsKeys.CompanyRc) ?? string.Empty;
        CompanyNif = await _settings.GetSettingAsync(SettingsKeys.CompanyNif) ?? string.Empty;
        CompanyNis = await _settings.GetSettingAsync(SettingsKeys.CompanyNis) ?? string.Empty;
        CompanyArt = await _settings.GetSettingAsync(SettingsKeys.CompanyArt) ?? string.Empty;
        CompanyActivity = await _settings.GetSettingAsync(SettingsKeys.CompanyActivity) ?? string.Empty;
        CompanyCapital = await _settings.GetSettingAsync(SettingsKeys.CompanyCapital) ?? string.Empty;
        CompanyRib = await _settings.GetSettingAsync(SettingsKeys.CompanyRib) ?? string.Empty;
        IsWeightInKilograms = await WeightUnit.IsKilogramsAsync(_settings);
    }

    [RelayCommand]
    private Task SaveAsync() => RunAsync(async () =>
    {
        // IsSaving is cleared in finally, so it is reset even when a write throws.
        IsSaving = true;
        try
        {
            await _settings.SetSettingAsync(SettingsKeys.CompanyName, CompanyName);
            await _settings.SetSettingAsync(SettingsKeys.CompanyPhone, CompanyPhone);
            await _settings.SetSettingAsync(SettingsKeys.CompanyAddress, CompanyAddress);
            await _settings.SetSettingAsync(SettingsKeys.CompanyRc, CompanyRc);
            await _settings.SetSettingAsync(SettingsKeys.CompanyNif, CompanyNif);
            await _settings.SetSettingAsync(SettingsKeys.CompanyNis, CompanyNis);
            await _settings.SetSettingAsync(SettingsKeys.CompanyArt, CompanyArt);
            await _settings.SetSettingAsync(SettingsKeys.CompanyActivity, CompanyActivity);
            await _settings.SetSettingAsync(SettingsKeys.CompanyCapital, CompanyCapital);
            await _settings.SetSettingAsync(SettingsKeys.CompanyRib, CompanyRib);
            // Only the kilogram text means kilograms (WeightUnit); grams is any other value.
            await _settings.SetSettingAsync(WeightUnit.SettingKey, IsWeightInKilograms ? ArabicText.Weight_Unit_Kg : "Grams");
            // The display unit is updated immediately, so the rest of the program shows the new
            // unit without waiting for a reload.
            App.WeightUnitDisplay = IsWeightInKilograms ? "kg" : "gram";
        }
        finally { IsSaving = false; }
        // Set only after every write has succeeded; a failure leaves it null, and RunAsync shows
        // the error instead.
        StatusMessage = "Settings saved";
    });

    [RelayCommand]
    private Task SaveLogoAsync() => RunAsync(async () =>
    {
        // The whole logo file is read into memory and sent with its extension; the status shows
        // the path the service returns.
        var path = await _settings.SaveLogoAsync(await File.ReadAllBytesAsync(LogoFile), Path.GetExtension(LogoFile));
        StatusMessage = $"Logo saved: {path}";
    });

    [RelayCommand]
    private Task BackupAsync() => RunAsync(async () =>
        StatusMessage = await _backup.BackupDatabaseAsync(BackupFile) ? $"Backup written: {BackupFile}" : null);

    [RelayCommand]
    private Task RestoreAsync() => RunAsync(async () =>
    {
        // A backup of another business type is refused by the service.
        if (!await _backup.RestoreDatabaseAsync(BackupFile))
            throw new InvalidOperationException($"The backup could not be restored: {BackupFile}");
        StatusMessage = "Backup restored. Restart the program to work on the restored data.";
    });

    [RelayCommand]
    private Task ResetDatabaseAsync() => RunAsync(async () =>
    {
        if (!ConfirmReset) return;
        StatusMessage = await _backup.ResetDatabaseAsync()
            ? "The data file is deleted. The program starts a new business at the next start."
            : null;
        // The confirmation tick is cleared once the reset has run, so a later reset must be
        // confirmed again.
        ConfirmReset = false;
    });

    [RelayCommand]
    private Task OpenExcelExportAsync() => RunAsync(() =>
    {
        var panel = _services.GetRequiredService<ExcelExportViewModel>();
        // Closing the panel clears the slot, which hides it from the screen.
        panel.CloseRequested += (_, _) => ExcelPanel = null;
        ExcelPanel = panel;
        StatusMessage = "Excel export";
        return Task.CompletedTask;
    });

    [RelayCommand]
    private Task OpenPrinterSetupAsync() => _services.GetRequiredService<IDialogService>().ShowPrinterSetupDialogAsync();

    [RelayCommand]
    private void OpenScaleSettings() => ExcelPanel = _services.GetRequiredService<ScaleSettingsViewModel>();

    [RelayCommand]
    private Task OpenExcelImportAsync() => RunAsync(() =>
    {
        var panel = _services.GetRequiredService<ExcelImportViewModel>();
        panel.CloseRequested += (_, _) => ExcelPanel = null;
        ExcelPanel = panel;
        StatusMessage = "Excel import";
        return Task.CompletedTask;
    });

    private async Task RunAsync(Func<Task> action)
    {
        ErrorMessage = null;
        StatusMessage = null;
        try { await action(); }
        catch (Exception ex) { ErrorMessage = UserErrors.Text(ex); }
        // An action that ends with no error and no status message is treated as failed.
        if (ErrorMessage == null && StatusMessage == null) ErrorMessage = "The action failed; see the log.";
    }
}
