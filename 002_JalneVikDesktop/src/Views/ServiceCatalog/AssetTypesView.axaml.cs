/*
 * Code-behind that only loads the asset type screen's XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace JalneVik.Desktop.Views.ServiceCatalog;

public partial class AssetTypesView : UserControl
{
    public AssetTypesView()
    {
        InitializeComponent();
    }
}
