/*
 * Builds a user control by loading its XAML markup when it is constructed.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Customers;

public partial class AddManualDebtView : UserControl
{
    public AddManualDebtView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }
}
