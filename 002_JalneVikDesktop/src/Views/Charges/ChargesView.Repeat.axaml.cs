/*
 * Code-behind for the charges control, whose constructor only initializes its XAML-defined layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Charges;

public partial class ChargesView : UserControl
{
    public ChargesView()
    {
        InitializeComponent();
    }
}
