/*
 * Code-behind for the sizes control; construction just loads the matching XAML markup.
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
