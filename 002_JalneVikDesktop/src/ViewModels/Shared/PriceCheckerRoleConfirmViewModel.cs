/*
 * Backs a dialog that confirms this machine's price-checker network setup. It loads the saved
 * network config, shows its host address and API key, and tests the connection once at startup and
 * again on demand. Callers await Result, which completes only when Continue saves the trimmed host
 * and key. SwitchRole instead writes a new role to the same config, relaunches the executable and
 * exits the current process, so Result is never completed on that path.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using JalneVik.Desktop.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class PriceCheckerRoleConfirmViewModel : ViewModelBase
{
    private readonly INetworkConfigService _networkConfigService;
    private readonly ILocalizationService _localizationService;
    private readonly IDialogService _dialogService;
    /// <summary>
    /// Completed by Continue; TrySetResult means a repeated Continue does not throw.
    /// </summary>
    private readonly TaskCompletionSource _result = new();
    public Task Result => _result.Task;

    /// <summary>
    /// Returns the key itself when the service is null or returns null, so a message is never null.
    /// </summary>
    private string T(string key) => _localizationService?.Get(key) ?? key;

    /// <summary>
    /// Logs only the length, e.g. "ABCD" becomes "***(4)", and null or empty becomes "(empty)".
    /// </summary>
    private static string MaskKey(string? key) =>
        string.IsNullOrEmpty(key) ? "(empty)" : $"***({key.Length})";

    // ── Network fields ────────────────────────────────────────────────
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDisconnected))]
    private bool _isTestingConnection;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDisconnected))]
    private bool _hasTestedConnection;

    /// <summary>
    /// True only after a finished test that failed; false before the first test and while a test is
    /// running.
    /// </summary>
    public bool IsDisconnected => HasTestedConnection && !IsTestingConnection && !IsConnected;

    /// <summary>
    /// Runs after every ApiKey change, e.g. "ab1" becomes "AB1"; the assignment re-enters this
    /// method once, finds the value already upper case and stops.
    /// </summary>
    partial void OnApiKeyChanged(string value)
    {
        var upper = value.ToUpperInvariant();
        if (upper != value)
            ApiKey = upper;
    }

    // ── Constructor ───────────────────────────────────────────────────
    public PriceCheckerRoleConfirmViewModel(
        INetworkConfigService networkConfigService,
        ILocalizationService  localizationService,
        IDialogService        dialogService)
    {
        _networkConfigService = networkConfigService;
        _localizationService  = localizationService;
        _dialogService        = dialogService;

        // Null host or key become empty strings, so the later Trim and whitespace checks always
        // get a string.
        var config  = _networkConfigService.Load();
        HostAddress = config.HostAddress ?? string.Empty;
        ApiKey      = config.ApiKey      ?? string.Empty;
        Log.Information("[VM] Network config loaded — Role:{Role}  Host:{Host}  KeyPreview:{KeyPreview}",
            config.Role, config.HostAddress, MaskKey(config.ApiKey));

        // Started without awaiting, so the constructor returns at once and results arrive through
        // property changes.
        _ = TestConnectionAsync();
    }

    // ── Test connection ───────────────────────────────────────────────
    [RelayCommand]
    private async Task TestConnectionAsync()
    {
        Log.Information("[VM] TestConnectionAsync — HostAddress:{Host}", HostAddress);

        // An empty host counts as a finished, failed test and shows no toast.
        if (string.IsNullOrWhiteSpace(HostAddress))
        {
            HasTestedConnection = true;
            IsConnected         = false;
            Log.Information("[VM] TestConnectionAsync aborted — HostAddress is empty");
            return;
        }

        IsTestingConnection = true;
        try
        {
            // Static call on NetworkConfigService, not on the injected instance.
            var result = await NetworkConfigService.TestHostConnectionAsync(HostAddress, ApiKey);
            IsConnected = result == HostConnectionTestResult.Success;
            Log.Information("[VM] TestConnectionAsync complete — Result:{Result}  IsConnected:{IsConnected}", result, IsConnected);

            if (!IsConnected)
            {
                // TooManyAttempts and WrongKey get their own messages; any other failed result is
                // reported as server not found.
                var message = result == HostConnectionTestResult.TooManyAttempts
                    ? T("T_TOO_MANY_PAIRING_ATTEMPTS")
                    : result == HostConnectionTestResult.WrongKey
                        ? T("Wrong API Key")
                        : T("Server not found");

                _dialogService.ShowToast(T("T_CONNECTION_FAILED"), message, NotificationType.Error);
            }
        }
        finally
        {
            // In finally, so even when the test call throws, the busy state clears and the test
            // counts as done; the exception still reaches the caller.
            HasTestedConnection = true;
            IsTestingConnection = false;
            Log.Information("[VM] TestConnectionAsync — IsConnected:{IsConnected} IsDisconnected:{IsDis}", IsConnected, IsDisconnected);
        }
    }

    // ── Continue ──────────────────────────────────────────────────────
    [RelayCommand]
    private void Continue()
    {
        // Reloads the stored config so the role and other fields are kept and only host and key
        // are replaced.
        var config         = _networkConfigService.Load();

        config.HostAddress = HostAddress.Trim();
        config.ApiKey      = ApiKey.Trim();
        _networkConfigService.Save(config);
        Log.Information("[VM] Continue — IsConnected:{Connected}  Host:{Host}  KeyPreview:{KeyPreview}",
            IsConnected, HostAddress, MaskKey(ApiKey));

        _result.TrySetResult();
    }

    // ── Role switch ───────────────────────────────────────────────────
    [RelayCommand]
    private void SwitchRole(string roleName)
    {
        Log.Information("[VM] SwitchRole called — roleName:{Role}  IsSwitchingRole:{Busy}", roleName, IsSwitchingRole);

        // IsSwitchingRole blocks a second call during a switch; it is never reset, because the
        // process exits.
        if (!Enum.TryParse<MachineRole>(roleName, out var role) || IsSwitchingRole)
        {
            Log.Information("[VM] SwitchRole aborted — parse failed or already switching");
            return;
        }

        IsSwitchingRole = true;

        var config = _networkConfigService.Load();
        config.Role = role;
        switch (role)
        {
            // A host clears its own host address and keeps any stored key, generating one only
            // when none exists.
            case MachineRole.Host:
                config.HostAddress = null;
                if (string.IsNullOrEmpty(config.ApiKey))
                    config.ApiKey = NetworkConfigService.GenerateApiKey();
                break;
            // A client keeps the stored host and key; only the role changes.
            case MachineRole.Client:
                break;
        }
        Log.Information("[VM] SwitchRole — new config before save — Role:{Role}  Host:{Host}  KeyPreview:{KeyPreview}",
            config.Role, config.HostAddress, MaskKey(config.ApiKey));
        // Saved before relaunching so the new process reads the new role.
        _networkConfigService.Save(config);

        var exePath = System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName;
        Log.Information("[VM] SwitchRole — launching new process from:{Path}", exePath);
        // With no known path, no new process starts, but the app still exits.
        if (exePath != null)
            System.Diagnostics.Process.Start(exePath);

        Log.Information("[VM] SwitchRole — calling Environment.Exit(0)");
        Environment.Exit(0);
    }
}
