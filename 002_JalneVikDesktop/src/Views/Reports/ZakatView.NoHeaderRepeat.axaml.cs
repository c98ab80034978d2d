/*
 * Code-behind for the Zakat view that only loads its XAML markup when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace JalneVik.Desktop.Views.Reports
{
    public partial class ZakatView : UserControl
    {
        public ZakatView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
