using Avalonia.Controls;

namespace JalneVik.Desktop.Views.ServiceOrders
{
    public partial class ServiceReportView : UserControl
    {
        /// <summary>
        /// Code-behind loads the XAML and, once the view model is set, the report.
        /// </summary>
        public ServiceReportView()
        {
            InitializeComponent();
            DataContextChanged += (_, _) => _ = (DataContext as ViewModels.ServiceOrders.ServiceReportViewModel)?.LoadAsync();
        }
    }
}
