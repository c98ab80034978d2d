/*
 * Collects which data categories a maintenance reset should clear, starting with all nine
 * selected. When customers/suppliers, products or users are switched on, change handlers also
 * switch on the categories that depend on them, though unchecking a dependent afterwards is not
 * blocked. Confirm copies the nine flags into a MaintenanceDialogResult and Cancel yields null,
 * both through the Result task.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class MaintenanceDialogViewModel : ViewModelBase
{
    [ObservableProperty] private bool _clearSalesPurchases = true;
    [ObservableProperty] private bool _clearInventory = true;
    [ObservableProperty] private bool _clearCustomersSuppliers = true;
    [ObservableProperty] private bool _clearProducts = true;
    [ObservableProperty] private bool _clearLogsSessions = true;
    [ObservableProperty] private bool _clearUsers = true;
    [ObservableProperty] private bool _clearLoyalty = true;
    [ObservableProperty] private bool _clearSettings = true;
    [ObservableProperty] private bool _clearAuditLogs = true;

    private readonly TaskCompletionSource<MaintenanceDialogResult?> _resultSource = new();
    public Task<MaintenanceDialogResult?> Result => _resultSource.Task;

    public MaintenanceDialogViewModel()
    {
    }

    partial void OnClearCustomersSuppliersChanged(bool value)
    {
        if (value && !ClearSalesPurchases)
        {
            ClearSalesPurchases = true; // Force dependency: if customers are cleared, sales must be cleared
        }
    }

    /// <summary>
    /// The generated handler runs only when the value actually changes, so reassigning true to an
    /// already-true flag triggers nothing.
    /// </summary>
    partial void OnClearProductsChanged(bool value)
    {
        // Only switching on is acted upon; unchecking products leaves inventory, sales/purchases
        // and loyalty as they are.
        if (value)
        {
            // products -> inventory, loyalty, sales, purchases
            ClearInventory = true;
            // ClearSalesPurchases and the other targets here have no change handlers, so these
            // assignments do not cascade further.
            ClearSalesPurchases = true;
            ClearLoyalty = true;
        }
    }

    partial void OnClearUsersChanged(bool value)
    {
        if (value)
        {
            // users -> logs, sessions, audits, sales, purchases
            ClearLogsSessions = true;
            ClearAuditLogs = true;
            ClearSalesPurchases = true;
        }
    }

    [RelayCommand]
    private void Confirm()
    {
        // The flags are copied at this moment, so toggles made after confirming do not reach the
        // result; a second Confirm or Cancel is ignored by TrySetResult.
        _resultSource.TrySetResult(new MaintenanceDialogResult
        {
            ClearSalesPurchases = ClearSalesPurchases,
            ClearInventory = ClearInventory,
            ClearCustomersSuppliers = ClearCustomersSuppliers,
            ClearProducts = ClearProducts,
            ClearLogsSessions = ClearLogsSessions,
            ClearUsers = ClearUsers,
            ClearLoyalty = ClearLoyalty,
            ClearSettings = ClearSettings,
            ClearAuditLogs = ClearAuditLogs
        });
    }

    [RelayCommand]
    private void Cancel()
    {
        _resultSource.TrySetResult(null);
    }
}

public class MaintenanceDialogResult
{
    public bool ClearSalesPurchases { get; set; }
    public bool ClearInventory { get; set; }
    public bool ClearCustomersSuppliers { get; set; }
    public bool ClearProducts { get; set; }
    public bool ClearLogsSessions { get; set; }
    public bool ClearUsers { get; set; }
    public bool ClearLoyalty { get; set; }
    public bool ClearSettings { get; set; }
    public bool ClearAuditLogs { get; set; }
}
