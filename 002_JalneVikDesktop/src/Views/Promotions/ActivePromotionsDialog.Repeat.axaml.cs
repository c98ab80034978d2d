/*
 * Code-behind for a promotions dialog that only loads its XAML layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Promotions;

public partial class ActivePromotionsDialog : UserControl
{
    public ActivePromotionsDialog()
    {
        InitializeComponent();
    }
}
