/*
 * Wraps one customer debt record for a report list, passing its name and amount through read-only
 * and adding one toggleable flag per item.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.ViewModels.Reports
{
    public partial class SelectableDebtItem : ObservableObject
    {
        private readonly CustomerDebtDto _source;
        
        public CustomerDebtDto Source => _source;
        public string Name => _source.Name;
        public decimal DebtAmount => _source.DebtAmount;
        
        /// <summary>
        /// The toolkit generates an observable IsGoodDebt property from this field; each new item
        /// starts as true.
        /// </summary>
        [ObservableProperty] private bool isGoodDebt = true;
        
        public SelectableDebtItem(CustomerDebtDto source)
        {
            _source = source;
        }
    }
}
