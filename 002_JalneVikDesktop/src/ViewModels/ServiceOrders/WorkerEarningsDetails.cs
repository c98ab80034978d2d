/*
 * Backs a worker earnings screen. Each worker row formats its earned, paid and balance amounts as
 * text. The screen view model tracks a selected row, fills two string-row collections for a
 * details panel, and keeps the pay form's fields, so paying is allowed only when the selected row
 * still owes something.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using JalneVik.Application.Services;
using JalneVik.Contracts.Services;
using System.Collections.ObjectModel;
namespace JalneVik.Desktop.ViewModels.ServiceOrders
{
    public partial class WorkerEarningRowViewModel : ObservableObject
    {
        public string EarnedDisplay => Money(Earned);
        public string PaidDisplay => Money(Paid);
        public string BalanceDisplay => Money(Balance);
        /// <summary>
        /// A balance counts as owed only when it is above 0.001, so 0.0005 gives false and 0.01
        /// gives true.
        /// </summary>
        public bool HasBalance => Balance > 0.001m;
    }
    /// <summary>
    /// Every field is text that is already formatted, so the row only carries values for display
    /// and does no arithmetic.
    /// </summary>
    public class WorkerLineRow
    {
        public string Order { get; set; } = "";
        public string When { get; set; } = "";
        public string Name { get; set; } = "";
        public string Total { get; set; } = "";
        public string Commission { get; set; } = "";
    }
    public class WorkerPayoutRow
    {
        public string When { get; set; } = "";
        public string Who { get; set; } = "";
        public string Amount { get; set; } = "";
        public string Note { get; set; } = "";
        /// <summary>
        /// A note made only of whitespace counts as no note.
        /// </summary>
        public bool HasNote => !string.IsNullOrWhiteSpace(Note);
    }
    public partial class WorkerEarningsViewModel : INavigable
    {
        public IAsyncRelayCommand<WorkerEarningRowViewModel> ShowDetailsCommand { get; }
        /// <summary>
        /// False when nothing is selected, and also when the selected row's balance is 0.001 or
        /// less under HasBalance.
        /// </summary>
        public bool CanPay => SelectedRow is not null && SelectedRow.HasBalance;
        public IRelayCommand<WorkerEarningRowViewModel> OpenPayCommand { get; }
        [ObservableProperty]
        private bool _isDetailsOpen;
        [ObservableProperty]
        private string _detailsTitle = "";
        /// <summary>
        /// These get-only collections are created once, so views stay bound to the same instances
        /// for the view model's lifetime.
        /// </summary>
        public ObservableCollection<WorkerLineRow> DetailLines { get; } = new();
        public ObservableCollection<WorkerPayoutRow> DetailPayouts { get; } = new();
        [ObservableProperty]
        private bool _isPayOpen;
        [ObservableProperty]
        private string _payTitle = "";
        [ObservableProperty]
        private string _payAmountText = "";
        [ObservableProperty]
        private string _payNote = "";
        public IAsyncRelayCommand ConfirmPayCommand { get; }
    }
}
