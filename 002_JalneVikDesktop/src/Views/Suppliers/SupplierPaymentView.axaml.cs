using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Suppliers;

/// <summary>
/// The supplier payment dialog: amount, method, drawer, and the orders it settles.
/// </summary>
public partial class SupplierPaymentView : UserControl
{
    public SupplierPaymentView()
    {
        InitializeComponent();
    }
}
