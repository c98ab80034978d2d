/*
 * Code-behind for the zakat report screen that only loads its XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using JalneVik.Desktop.ViewModels.Reports;

namespace JalneVik.Desktop.Views.Reports;

using Avalonia.Styling;
using JalneVik.Desktop.Converters;

public partial class ZakatView : UserControl
{
    public ZakatView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the XAML markup onto this instance at runtime.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
