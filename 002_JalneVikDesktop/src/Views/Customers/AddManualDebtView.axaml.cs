/*
 * Shows the manual debt entry form, loading its markup through its own InitializeComponent, which
 * calls AvaloniaXamlLoader.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using JalneVik.Desktop.Behaviors;
using JalneVik.Desktop.ViewModels.Customers;

namespace JalneVik.Desktop.Views.Customers;

public partial class AddManualDebtView : UserControl
{
    public AddManualDebtView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
