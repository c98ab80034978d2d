/*
 * Code-behind for the colors screen; it only loads its layout.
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
