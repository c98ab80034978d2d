/*
 * Code-behind that only loads the workers screen's XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace JalneVik.Desktop.Views.ServiceCatalog;

public partial class WorkersView : UserControl
{
    public WorkersView()
    {
        InitializeComponent();
    }
}
