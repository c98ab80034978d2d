/*
 * Code-behind for a receiving dialog that only loads its XAML layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.PurchaseOrders;

public partial class ReceivePurchaseOrderDialog : UserControl
{
    public ReceivePurchaseOrderDialog()
    {
        InitializeComponent();
    }
}
