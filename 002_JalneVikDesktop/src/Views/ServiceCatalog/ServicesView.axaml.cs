/*
 * Code-behind that only loads the services screen's XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace JalneVik.Desktop.Views.ServiceCatalog;

public partial class ServicesView : UserControl
{
    public ServicesView()
    {
        InitializeComponent();
    }
}
