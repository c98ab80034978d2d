/*
 * View model for paying a supplier. It holds a typed amount that is kept at or below the
 * supplier's current debt, cash or check as the method, a pay-from-drawer flag, and an optional
 * list of open invoices to settle. Two modes, oldest-first and choose-orders, are kept opposite by
 * paired change handlers. Selecting invoices sets the amount from their remaining balances.
 * Confirm sends the amount, notes, method, drawer flag and selected invoice ids to the
 * constructor's callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Customers;

namespace JalneVik.Desktop.ViewModels.Suppliers
{
    public partial class SupplierPaymentViewModel : ViewModelBase
    {
        public System.Collections.ObjectModel.ObservableCollection<OpenInvoiceChoice> OpenOrders
        {
            get;
        } = new();

        [ObservableProperty]
        private bool isChooseOrders;

        private bool _programmaticUpdate;

        public bool HasOpenOrders => OpenOrders.Count > 0;

        /// <summary>
        /// This handler and OnIsOldestFirstChanged set each other's flag, and each checks the other
        /// flag before writing, so the pair settles after one round. Leaving choose-orders mode
        /// also deselects every invoice.
        /// </summary>
        partial void OnIsChooseOrdersChanged(bool value)
        {
            if (value)
                IsOldestFirst = false;
            else if (!IsOldestFirst)
                IsOldestFirst = true;
            if (!value)
            {
                foreach (var o in OpenOrders)
                    o.IsSelected = false;
            }
            ConfirmCommand.NotifyCanExecuteChanged();
        }

        public IReadOnlyList<int> SelectedOrderIds
        {
            get
            {
                if (!IsChooseOrders) 
                    return Array.Empty<int>();
                // Returns the ids in invoice date order. Outside choose-orders mode it returns an
                // empty list even if some items are still marked selected.
                return OpenOrders.Where(o => o.IsSelected).OrderBy(o => o.Date).Select(o => o.InvoiceId).ToList();
            }
        }

        public void SetOpenOrders(IEnumerable<OpenInvoiceChoice> orders)
        {
            OpenOrders.Clear();
            foreach (var o in orders)
            {
                // Each item's selection callback is replaced, so toggling any invoice recalculates
                // the amount.
                o.OnSelectionChanged = RecalcFromSelectedOrders;
                OpenOrders.Add(o);
            }
            // HasOpenOrders is computed from the collection, so its change must be raised here by
            // hand.
            OnPropertyChanged(nameof(HasOpenOrders));
        }

        private void RecalcFromSelectedOrders()
        {
            var sum = OpenOrders.Where(o => o.IsSelected).Sum(o => o.Remaining);
            // Example: selections with Remaining 300 and 250 and MaxAmount 400 set Amount to 400.
            // A zero sum leaves the typed amount unchanged.
            if (sum > 0)
                Amount = Math.Min(sum, MaxAmount);
            ConfirmCommand.NotifyCanExecuteChanged();
        }

        public decimal Amount
        {
            get
            {
                if (string.IsNullOrEmpty(AmountText)) 
                    return 0m;
                // A comma is read as the decimal point, so "12,5" parses as 12.5. Unparsable text
                // counts as 0, which keeps Confirm disabled.
                if (!decimal.TryParse(AmountText.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var val))
                    return 0m;
                return val;
            }
            set
            {
                // The new text goes through OnAmountTextChanged like typed input.
                AmountText = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
        private string amountText = string.Empty;

        private readonly Action<decimal, string, PaymentMethod, bool, IReadOnlyList<int>> _onConfirm;
        private readonly Action _onCancel;

        [ObservableProperty]
        private bool isOldestFirst = true;

        partial void OnIsOldestFirstChanged(bool value)
        {
            if (value)
                IsChooseOrders = false;
            else if (!IsChooseOrders)
                IsChooseOrders = true;
        }

        /// <summary>
        /// Cleans typed text in place. Only digits and the first separator are kept, so "1a2,3.4"
        /// becomes "12,34".
        /// </summary>
        partial void OnAmountTextChanged(string value)
        {
            if (_programmaticUpdate)
                return;
            if (string.IsNullOrEmpty(value))
                return;

            int dotCount = 0;
            var chars = new System.Collections.Generic.List<char>();
            foreach (var c in value)
            {
                if (char.IsDigit(c)) chars.Add(c);
                else if ((c == '.' || c == ',') && dotCount == 0)
                {
                    chars.Add(c);
                    dotCount++;
                }
            }
            var cleaned = new string(chars.ToArray());
            bool changed = cleaned != value;

            if (decimal.TryParse(cleaned.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var valueDecimal))
            {
                // An over-limit value is replaced by MaxAmount. Example: MaxAmount 150.5 and input
                // 200 give "150.50", while MaxAmount 150 gives "150".
                if (valueDecimal > MaxAmount)
                {
                    bool isDecimal = MaxAmount % 1 != 0;
                    cleaned = MaxAmount.ToString(isDecimal ? "0.00" : "0", CultureInfo.InvariantCulture);
                    changed = true;
                }
            }

            if (changed)
            {
                // The corrected text is applied later through the UI dispatcher.
                // _programmaticUpdate is set around that write so this handler returns at once
                // instead of processing it again.
                Dispatcher.UIThread.Post(() =>
                {
                    _programmaticUpdate = true;
                    AmountText = cleaned;
                    _programmaticUpdate = false;
                });
            }
        }

        [ObservableProperty]
        private string notes;

        [ObservableProperty]
        private decimal maxAmount;

        [ObservableProperty]
        private bool isPayFromDrawer = true;

        [ObservableProperty]
        private bool isDrawerEnabled = true;
        [ObservableProperty]
        private bool isPaymentMethodCashSelected = true;

        /// <summary>
        /// Selecting cash clears check and sets the method. Clearing cash alone does not select
        /// check, and the same holds the other way.
        /// </summary>
        partial void OnIsPaymentMethodCashSelectedChanged(bool value)
        {
            if (value)
            {
                IsPaymentMethodCheckSelected = false;
                SelectedPaymentMethod = PaymentMethod.Cash;
            }
        }

        [ObservableProperty]
        private PaymentMethod selectedPaymentMethod = PaymentMethod.Cash;

        [ObservableProperty]
        private bool isPaymentMethodCheckSelected;

        partial void OnIsPaymentMethodCheckSelectedChanged(bool value)
        {
            if (value)
            {
                IsPaymentMethodCashSelected = false;
                SelectedPaymentMethod = PaymentMethod.Check;
            }
        }

        public SupplierPaymentViewModel(
            decimal currentDebt,
            Action<decimal, string, PaymentMethod, bool, IReadOnlyList<int>> onConfirm,
            Action onCancel,
            bool isDrawerEnabled = true)
        {
            // The debt is the upper limit that the text handler and CanConfirm check against.
            MaxAmount = currentDebt;
            AmountText = string.Empty;
            _onConfirm = onConfirm;
            _onCancel = onCancel;
            IsDrawerEnabled = isDrawerEnabled;
            // When the drawer is disabled, paying from it is switched off too.
            if (!isDrawerEnabled)
                IsPayFromDrawer = false;
        }

        [RelayCommand(CanExecute = nameof(CanConfirm))]
        private void Confirm()
        {
            // The argument order must match the callback's parameter order.
            _onConfirm(Amount, Notes, SelectedPaymentMethod, IsPayFromDrawer, SelectedOrderIds);
        }
        
        [RelayCommand]
        private void Cancel()
        {
            _onCancel();
        }

        private bool CanConfirm()
        {
            if (Amount <= 0 || Amount > MaxAmount)
                return false;
            // Example: Amount 100 and MaxAmount 250 in choose-orders mode can confirm only when at
            // least one invoice is selected.
            return !IsChooseOrders || OpenOrders.Any(o => o.IsSelected);
        }
    }
}
