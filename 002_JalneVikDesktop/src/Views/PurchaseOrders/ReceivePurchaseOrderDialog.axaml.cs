/*
 * Code-behind for the receive-purchase-order dialog; its constructor only loads the markup.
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
