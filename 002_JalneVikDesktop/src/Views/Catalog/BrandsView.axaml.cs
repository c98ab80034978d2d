/*
 * Code-behind for the brands screen; it only loads its layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Catalog;

public partial class BrandsView : UserControl
{
    public BrandsView()
    {
        InitializeComponent();
    }
}
