/*
 * Code-behind for the colors control, which only builds its layout from XAML.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Catalog;

public partial class ColorsView : UserControl
{
    public ColorsView()
    {
        InitializeComponent();
    }
}
