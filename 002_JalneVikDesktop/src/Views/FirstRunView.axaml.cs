/*
 * Only loads its markup layout; the view has no logic here.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views;

public partial class FirstRunView : UserControl
{
    public FirstRunView()
    {
        InitializeComponent();
    }
}
