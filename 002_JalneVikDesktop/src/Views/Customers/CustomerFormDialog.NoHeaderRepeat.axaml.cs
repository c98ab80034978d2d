/*
 * Avalonia user control whose constructor loads its layout from XAML markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Customers;

public partial class CustomerFormDialog : UserControl
{
    public CustomerFormDialog()
    {
        InitializeComponent();
    }
}
