/*
 * Holds one bindable checkbox flag per data category a maintenance dialog can clear, with confirm
 * and cancel commands; every flag starts false, so nothing is selected by default.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class MaintenanceDialogViewModel : ObservableObject
{
    [ObservableProperty]
    private bool _clearSalesPurchases;

    [ObservableProperty]
    private bool _clearInventory;

    [ObservableProperty]
    private bool _clearCustomersSuppliers;

    [ObservableProperty]
    private bool _clearProducts;

    [ObservableProperty]
    private bool _clearLogsSessions;

    [ObservableProperty]
    private bool _clearAuditLogs;

    [ObservableProperty]
    private bool _clearLoyalty;

    [ObservableProperty]
    private bool _clearUsers;

    [ObservableProperty]
    private bool _clearSettings;

    /// <summary>
    /// The commands are exposed get-only; the view binds its buttons to them.
    /// </summary>
    public IRelayCommand ConfirmCommand { get; }
    public IRelayCommand CancelCommand { get; }
}
