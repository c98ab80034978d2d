/*
 * Code-behind that only loads the scale settings view's XAML layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Settings
{
    public partial class ScaleSettingsView : UserControl
    {
        public ScaleSettingsView()
        {
            InitializeComponent();
        }
    }
}
