/*
 * Avalonia user control whose constructor only loads its paired XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace JalneVik.Desktop.Views.Promotions;

public partial class DiscountDialog : UserControl
{
    public DiscountDialog()
    {
        InitializeComponent();
    }
}
