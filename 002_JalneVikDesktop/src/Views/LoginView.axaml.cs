/*
 * Only loads its markup layout, with no event handlers in code.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views;

public partial class LoginView : UserControl
{
    public LoginView()
    {
        InitializeComponent();
    }
}
