/*
 * Backs a dialog for editing the saved host address and API key. The constructor loads the stored
 * network config into the editable fields, then starts two background tasks without awaiting them:
 * loading the store name and logo from settings, and a host discovery scan. TestConnection checks
 * the typed values against the host and reports failures as toasts. Continue and SwitchRole both
 * write the config back, start a new instance of the running executable and end the current
 * process, so nothing after them runs in this instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using JalneVik.Desktop.Services;
using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.ViewModels.Shared;

/// <summary>
/// Dialog shown when the host connection is lost.
/// Allows the user to reconfigure the host address and API key,
/// test the connection or switch the machine role.
/// </summary>
public partial class ConnectionLostDialogViewModel : ViewModelBase
{
    private readonly INetworkConfigService _networkConfigService;
    private readonly ILocalizationService _localizationService;
    private readonly IDialogService _dialogService;
    private readonly ISettingsService _settingsService;
    private readonly TaskCompletionSource<bool> _resultSource = new TaskCompletionSource<bool>();
    private readonly bool _exitAppOnClose;
    /// <summary>
    /// Returns the key itself when there is no localization service or it returns null, so a
    /// missing translation shows the raw key.
    /// </summary>
    private string Localize(string key)
    {
        return this._localizationService?.Get(key) ?? key;
    }

    public Task<bool> Result
    {
        get
        {
            return this._resultSource.Task;
        }
    }

    public ConnectionLostDialogViewModel(INetworkConfigService networkConfigService, ILocalizationService localizationService, IDialogService dialogService, ISettingsService settingsService, bool exitAppOnClose = false)
    {
        _networkConfigService = networkConfigService;
        this._localizationService = localizationService;
        this._dialogService = dialogService;
        this._settingsService = settingsService;
        this._exitAppOnClose = exitAppOnClose;
        // Null address or key become empty strings, so the Trim calls in Continue and SwitchRole
        // cannot hit null.
        var config = _networkConfigService.Load();
        HostAddress = config.HostAddress ?? string.Empty;
        ApiKey = config.ApiKey ?? string.Empty;
        HostDiscovery.EnsureContains(HostAddress);
        // Sets the default name first so the dialog has a value until LoadStoreBrandingAsync
        // replaces it.
        StoreName = this.Localize(LocalizationKeys.DefaultStoreName);
        _ = LoadStoreBrandingAsync();
        _ = HostDiscovery.ScanAsync();
    }

    /// <summary>
    /// A blank store name falls back to the localized default. The logo is loaded only when its
    /// path is non-blank and the file exists, and a failed decode leaves it null. The outer empty
    /// catch makes sure the discarded task started in the constructor never faults.
    /// </summary>
    private async Task LoadStoreBrandingAsync()
    {
        try
        {
            var name = await this._settingsService.GetSettingAsync(Constants.SettingKeys.STORE_NAME);
            this.StoreName = string.IsNullOrWhiteSpace(name)
                ? this.Localize(LocalizationKeys.DefaultStoreName)
                : name;

            var logoPath = await this._settingsService.GetSettingAsync(Constants.SettingKeys.STORE_LOGO_PATH);
            if (!string.IsNullOrWhiteSpace(logoPath) && File.Exists(logoPath))
            {
                try
                {
                    using var stream = File.OpenRead(logoPath);
                    this.StoreLogo = new Bitmap(stream);
                }
                catch
                {
                    this.StoreLogo = null;
                }
            }
            else
            {
                this.StoreLogo = null;
            }
        }
        catch
        {
        }
    }

    [RelayCommand]
    private Task DiscoverHosts()
    {
        return HostDiscovery.ScanAsync();
    }

    /// <summary>
    /// Runs after each ApiKey change. NormalizeApiKey assigns only when uppercasing changes the
    /// text, so "ab1" becomes "AB1", triggers one more call that finds no difference, and then
    /// stops.
    /// </summary>
    partial void OnApiKeyChanged(string value) =>
        NormalizeApiKey(value);

    /// <summary>
    /// The attribute also raises a change for IsDisconnected, which is computed from this flag.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDisconnected))]
    private bool _isTestingConnection;

    public bool IsDisconnected => !IsTestingConnection && !IsConnected;
    private readonly HostDiscoveryList _hostDiscovery = new();

    public HostDiscoveryList HostDiscovery => _hostDiscovery;

    [RelayCommand]
    private async Task TestConnection()
    {
        // Without a host address the test does nothing, and no toast is shown.
        if (string.IsNullOrWhiteSpace(HostAddress))
        {
            return;
        }

        IsTestingConnection = true;
        // Cleared before the await so a stale success is not shown while the new test runs.
        IsConnected = false;

        try
        {
            var testResult = await NetworkConfigService.TestHostConnectionAsync(
                HostAddress,
                ApiKey);

            // Only Success counts as connected. WrongKey and TooManyAttempts get their own
            // messages, and every other result uses the generic connection-lost text.
            IsConnected = testResult == HostConnectionTestResult.Success;

            if (!IsConnected)
            {
                var message = testResult switch
                {
                    HostConnectionTestResult.WrongKey =>
                        Localize(LocalizationKeys.HostRejectedKey),
                    HostConnectionTestResult.TooManyAttempts =>
                        Localize(LocalizationKeys.HostTooManyAttempts),
                    _ =>
                        Localize(LocalizationKeys.ConnectionLostMessage)
                };

                _dialogService.ShowToast(
                    Localize(LocalizationKeys.ConnectionFailedTitle),
                    message,
                    NotificationType.Error);
            }
        }
        finally
        {
            // Runs even if the test throws, so the testing flag cannot stay set. The exception
            // itself still propagates.
            IsTestingConnection = false;
        }
    }

    [RelayCommand]
    private void Continue()
    {
        // Logs only whether a key is set, never the key itself.
        Log.Information(
            "[ConnectionLostDialog] Saving host config | Host={Host} | ApiKeySet={ApiKeySet} | ExitAppOnClose={ExitAppOnClose}",
            HostAddress,
            !string.IsNullOrEmpty(ApiKey),
            _exitAppOnClose);

        IsSaving = true;

        // Reloads the stored config so that Role and every field other than the two edited ones
        // are saved unchanged.
        var config = _networkConfigService.Load();
        config.HostAddress = HostAddress.Trim();
        config.ApiKey = ApiKey.Trim();
        _networkConfigService.Save(config);

        Log.Information("[ConnectionLostDialog] Config saved | Role={Role} | Host={Host}", config.Role, config.HostAddress);

        // When MainModule is null, no new instance is started, but the process still exits with
        // code 0.
        var exe = Process.GetCurrentProcess().MainModule;
        if (exe != null)
        {
            Process.Start(exe.FileName);
        }

        Environment.Exit(0);
    }

    private void NormalizeApiKey(string value)
    {
        var upper = value.ToUpperInvariant();
        if (upper != value)
        {
            ApiKey = upper;
        }
    }

    /// <summary>
    /// roleName must parse as a MachineRole (Enum.TryParse is case-sensitive here). The call is
    /// ignored while a switch is already under way. The user is asked to confirm only when the
    /// dialog was not opened with exitAppOnClose.
    /// </summary>
    [RelayCommand]
    private async Task SwitchRole(string roleName)
    {
        Log.Information("[ConnectionLostDialog] Switch role requested | Role={Role} | IsSwitchingRole={IsSwitchingRole} | ExitAppOnClose={ExitAppOnClose}", roleName, IsSwitchingRole, _exitAppOnClose);

        var parsed = Enum.TryParse<MachineRole>(roleName, out var role);
        if (!parsed || IsSwitchingRole)
        {
            Log.Information("[ConnectionLostDialog] Switch role skipped");
            return;
        }

        if (!_exitAppOnClose)
        {
            var confirm = await _dialogService.ShowConfirmationAsync(
                Localize(LocalizationKeys.Confirmation_Title),
                Localize(LocalizationKeys.Confirmation_ConfirmChange));

            if (!confirm)
            {
                return;
            }
        }

        IsSwitchingRole = true;
        var config = _networkConfigService.Load();
        config.Role = role;

        // Host and Standalone clear the host address. Host also generates a key only when none is
        // stored, so an existing key is kept. Client and PriceChecker take the trimmed values
        // typed in the dialog. Any other role changes only Role.
        switch (role)
        {
            case MachineRole.Host:
                config.HostAddress = null;
                if (string.IsNullOrEmpty(config.ApiKey))
                {
                    config.ApiKey = NetworkConfigService.GenerateApiKey();
                }
                break;
            case MachineRole.Standalone:
                config.HostAddress = null;
                break;
            case MachineRole.Client:
            case MachineRole.PriceChecker:
                config.HostAddress = HostAddress.Trim();
                config.ApiKey = ApiKey.Trim();
                break;
        }

        Log.Information(
            "[ConnectionLostDialog] Switch role applying | Role={Role} | Host={Host} | ApiKeySet={ApiKeySet}",
            config.Role,
            config.HostAddress,
            !string.IsNullOrEmpty(config.ApiKey));

        // Saved before the relaunch so the new process starts with the chosen role.
        _networkConfigService.Save(config);

        var exe = Process.GetCurrentProcess().MainModule;
        if (exe != null)
        {
            Process.Start(exe.FileName);
        }

        Environment.Exit(0);
    }
}
