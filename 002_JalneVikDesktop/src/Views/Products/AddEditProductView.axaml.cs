using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Products;

/// <summary>
/// The product form (add and edit); it only loads its layout.
/// </summary>
public partial class AddEditProductView : UserControl
{
    public AddEditProductView()
    {
        InitializeComponent();
    }
}
