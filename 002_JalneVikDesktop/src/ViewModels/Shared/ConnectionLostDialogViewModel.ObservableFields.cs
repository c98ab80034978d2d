/*
 * Keeps the bindable state of a connection-lost dialog: host address, key, connection and saving
 * flags, a role-switch flag, and a store name and logo.
 */
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class ConnectionLostDialogViewModel
{
    // ── Connection input ────────────────────────────────────────────
    [ObservableProperty] private string _hostAddress = "";
    [ObservableProperty] private string _apiKey = "";
    /// <summary>
    /// Changing this also raises a change notice for IsDisconnected, so bindings to it refresh.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsDisconnected))] private bool _isConnected;
    [ObservableProperty] private bool _isSaving;

    // ── Switch/promote options ──
    [ObservableProperty] private bool _isSwitchingRole;

    // ── Received Store Info ──────────────────────────────────────────
    [ObservableProperty]
    private Bitmap? _storeLogo;

    [ObservableProperty]
    private string? _storeName;
}
