/*
 * Shows customer details; the constructor loads the markup with AvaloniaXamlLoader through a local
 * InitializeComponent and adds no other behavior.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using JalneVik.Desktop.ViewModels.Customers;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Interfaces;

namespace JalneVik.Desktop.Views.Customers;

public partial class CustomerDetailsView : UserControl
{
    public CustomerDetailsView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
