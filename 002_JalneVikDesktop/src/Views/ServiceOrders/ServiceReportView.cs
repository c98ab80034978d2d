using Avalonia.Controls;

namespace JalneVik.Desktop.Views.ServiceOrders
{
    public partial class ServiceReportView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; this view adds no logic here.
        /// </summary>
        public ServiceReportView()
        {
            InitializeComponent();
        }
    }
}
