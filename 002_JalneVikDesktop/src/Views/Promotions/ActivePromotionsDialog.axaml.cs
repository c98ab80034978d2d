/*
 * Code-behind for the active-promotions dialog; its constructor only loads the markup.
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
