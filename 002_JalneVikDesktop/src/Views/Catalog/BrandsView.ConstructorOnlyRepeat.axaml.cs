/*
 * Code-behind for the brands control; its constructor only loads the paired XAML markup.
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
