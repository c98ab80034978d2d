/*
 * Code-behind for the customer accounts tab; its constructor only calls InitializeComponent.
 */
using Avalonia.Controls;
using Avalonia.Media;

namespace JalneVik.Desktop.Views.Analytics.Tabs;

public partial class CustomerAccountsTabControl : UserControl
{
    public CustomerAccountsTabControl()
    {
        InitializeComponent();
    }
}
