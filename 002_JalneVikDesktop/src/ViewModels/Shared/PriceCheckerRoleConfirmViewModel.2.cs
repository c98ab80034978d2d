using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class PriceCheckerRoleConfirmViewModel : ObservableObject
{
    // ── Connection to host ───────────────────────────────────────────
    [ObservableProperty] private string _hostAddress = "";
    [ObservableProperty] private string _apiKey = "";
    /// <summary>
    /// As in the connection-lost dialog, this also notifies IsDisconnected, so its bindings stay in
    /// step with IsConnected.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsDisconnected))] private bool _isConnected;
    [ObservableProperty] private bool _isTestingConnection;

    public bool IsDisconnected => !IsConnected;

    // ── Switch/promote options ──
    [ObservableProperty] private bool _isSwitchingRole;

    /// <summary>
    /// Synchronous here, while the connection-lost dialog's SwitchRoleCommand is asynchronous.
    /// </summary>
    public IRelayCommand<string> SwitchRoleCommand { get; }
    public IAsyncRelayCommand TestConnectionCommand { get; }
    public IRelayCommand ContinueCommand { get; }
}
