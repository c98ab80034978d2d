/*
 * Avalonia user control code-behind whose constructor builds the control from its XAML markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.ServiceCatalog;

public partial class WorkersView : UserControl
{
    public WorkersView()
    {
        InitializeComponent();
    }
}
