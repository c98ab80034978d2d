/*
 * Code-behind for the sizes screen; it only loads its layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Catalog;

public partial class SizesView : UserControl
{
    public SizesView()
    {
        InitializeComponent();
    }
}
