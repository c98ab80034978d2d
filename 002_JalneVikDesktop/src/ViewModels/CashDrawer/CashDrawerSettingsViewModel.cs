/*
 * Loads three cash drawer settings into bindable properties when the view model is built, lets the
 * user edit them, and writes them back on save. Saving stops with a warning toast if the drawer is
 * switched from enabled to disabled while the current user has an open drawer session, or if the
 * default opening balance is negative. After a successful save it shows a success toast, runs the
 * optional change callback, then closes; cancel only closes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.CashDrawer;

/// <summary>
/// ViewModel for the cash drawer settings.
/// Manages drawer configuration persisted through the settings service.
/// </summary>
public partial class CashDrawerSettingsViewModel : ViewModelBase
{
    private readonly ILocalizationService _localizationService;
    private readonly ISettingsService _settingsService;
    private readonly IDialogService _dialogService;
    private readonly ICashDrawerService _cashDrawerService;
    private readonly IAuthService _authService;
    private readonly Action _onClose;
    private readonly Action? _onSettingsChanged;

    /// <summary>
    /// Falls back to the key itself when the lookup yields null, so a missing translation shows the
    /// raw key.
    /// </summary>
    private string L(string key) => _localizationService?.Get(key) ?? key;

    [ObservableProperty] private bool _isDrawerEnabled;
    [ObservableProperty] private bool _isSharedDrawer;
    /// <summary>
    /// Null means no default opening balance is stored.
    /// </summary>
    [ObservableProperty] private decimal? _defaultOpeningBalance;

    public CashDrawerSettingsViewModel(
        ISettingsService settingsService,
        IDialogService dialogService,
        ICashDrawerService cashDrawerService,
        IAuthService authService,
        Action onClose,
        ILocalizationService localizationService,
        Action? onSettingsChanged = null)
    {
        _localizationService = localizationService;
        _settingsService = settingsService;
        _dialogService = dialogService;
        _cashDrawerService = cashDrawerService;
        _authService = authService;
        _onClose = onClose;
        _onSettingsChanged = onSettingsChanged;

        // LoadSettings is async void, so the constructor returns before the stored values arrive
        // and the properties briefly hold false, false and null.
        LoadSettings();
    }

    private async void LoadSettings()
    {
        // Defaults apply when nothing is stored: enabled, not shared, no balance.
        IsDrawerEnabled = await _settingsService.GetSettingAsync(SettingsKeys.CashDrawerEnabled, true);
        IsSharedDrawer = await _settingsService.GetSettingAsync(SettingsKeys.CashDrawerIsShared, false);
        DefaultOpeningBalance = await _settingsService.GetSettingAsync<decimal?>(SettingsKeys.CashDrawerDefaultOpeningBalance, null);
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        // Guard: cannot disable while an open session exists
        var wasDrawerEnabled = await _settingsService.GetSettingAsync(SettingsKeys.CashDrawerEnabled, true);
        // Compares against the stored value rather than an earlier property value, so only an
        // enabled-to-disabled change triggers the session check.
        if (wasDrawerEnabled && !IsDrawerEnabled)
        {
            var currentUser = _authService.CurrentUser;
            // With no signed-in user the session check is skipped and disabling goes ahead.
            if (currentUser is not null)
            {
                var hasOpenSession = await _cashDrawerService.HasOpenSessionAsync(currentUser.Id);
                if (hasOpenSession)
                {
                    _dialogService.ShowToast(L("cash_drawer_disable_blocked_title"), L("cash_drawer_disable_blocked_message"), NotificationType.Warning);
                    return;
                }
            }
        }

        // Validate default opening balance
        if (DefaultOpeningBalance is < 0)
        {
            // Reached for a value such as -5; null and 0 do not match the pattern and are saved.
            _dialogService.ShowToast(L("cash_drawer_disable_blocked_title"), L("validation_non_negative"), NotificationType.Warning);
            return;
        }

        await _settingsService.SetSettingAsync(SettingsKeys.CashDrawerEnabled, IsDrawerEnabled);
        await _settingsService.SetSettingAsync(SettingsKeys.CashDrawerIsShared, IsSharedDrawer);
        await _settingsService.SetSettingAsync(SettingsKeys.CashDrawerDefaultOpeningBalance, DefaultOpeningBalance);

        _dialogService.ShowToast(L("label_saved"), L("settings_cash_drawer_enabled"), NotificationType.Success);
        // The change callback runs before the close callback.
        _onSettingsChanged?.Invoke();
        _onClose?.Invoke();
    }

    [RelayCommand]
    private void Cancel()
    {
        _onClose?.Invoke();
    }
}
