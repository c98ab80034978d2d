/*
 * Shows the customer form dialog; the constructor only loads its markup.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace JalneVik.Desktop.Views.Customers;

public partial class CustomerFormDialog : UserControl
{
    public CustomerFormDialog()
    {
        InitializeComponent();
    }
}
