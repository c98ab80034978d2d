/*
 * Holds the bindable host address, key and connection flags for confirming a price-checker role,
 * including a role-switch flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class PriceCheckerRoleConfirmViewModel
{
    // ── Connection to host ───────────────────────────────────────────
    [ObservableProperty] private string _hostAddress = "";
    [ObservableProperty] private string _apiKey = "";
    /// <summary>
    /// Setting it also notifies IsDisconnected listeners.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsDisconnected))] private bool _isConnected;

    // ── Switch/promote options ──
    [ObservableProperty] private bool _isSwitchingRole;
}
