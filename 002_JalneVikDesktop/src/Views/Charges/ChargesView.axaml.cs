/*
 * Code-behind for the charges screen; it only loads its XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Charges;

namespace JalneVik.Desktop.Views.Charges;

public partial class ChargesView : UserControl
{
    public ChargesView()
    {
        InitializeComponent();
    }
}
