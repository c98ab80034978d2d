/*
 * Cash drawer code-behind that notifies its CashDrawerViewModel on load and unload. On load, it
 * also collapses the entries grid's sixth column when the business does not use suppliers.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.CashDrawer;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.Views.CashDrawer;

public partial class CashDrawerView : UserControl
{
    public CashDrawerView()
    {
        InitializeComponent();

        // This runs only if the data context is already a CashDrawerViewModel when the control
        // loads; otherwise activation is skipped.
        Loaded += (_, _) =>
        {
            if (DataContext is CashDrawerViewModel vm)
                vm.OnActivated();
        };

        // Collapse the Supplier column (index 5) when the business
        // does not use suppliers.
        Loaded += (_, _) => ConfigureSupplierColumn();

        Unloaded += (_, _) =>
        {
            if (DataContext is CashDrawerViewModel vm)
                vm.OnDeactivated();
        };
    }

    /// <summary>
    /// Hides the Supplier column in the entries grid when the business
    /// does not use suppliers.
    /// </summary>
    private void ConfigureSupplierColumn()
    {
        if (BusinessFeatures.Instance.UsesSuppliers) return; // column already meaningful

        var grid = this.FindControl<Grid>("EntriesGrid");
        // Skips a missing grid or one with fewer than eight columns, so indexing column 5 cannot
        // fail.
        if (grid is null || grid.ColumnDefinitions.Count < 8) return;

        // Column 5 = Supplier  — collapse to 0 so remaining columns reflow
        grid.ColumnDefinitions[5].Width         = new GridLength(0);
        grid.MinWidth                           = 980;
    }
}
