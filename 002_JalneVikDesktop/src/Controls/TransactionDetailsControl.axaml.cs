/*
 * Transaction detail panel with no properties; InitializeComponent loads all its layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Controls;

public partial class TransactionDetailsControl : UserControl
{
    public TransactionDetailsControl()
    {
        InitializeComponent();
    }
}
