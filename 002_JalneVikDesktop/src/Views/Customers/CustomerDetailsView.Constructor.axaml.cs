/*
 * Constructs a user control whose only work is loading its matching Avalonia XAML layout when
 * created.
 */
using Avalonia.Controls;
using JalneVik.Desktop.ViewModels.Customers;

namespace JalneVik.Desktop.Views.Customers;

public partial class CustomerDetailsView : UserControl
{
    public CustomerDetailsView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }
}
