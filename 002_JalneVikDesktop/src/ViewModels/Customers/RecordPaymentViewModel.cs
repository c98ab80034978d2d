/*
 * Backs a dialog that collects a customer payment: an amount, a note, cash or check, whether the
 * cash drawer is affected, and optionally which open invoices to pay, then passes them to the
 * caller's confirm callback. The amount lives as text; each edit is filtered to digits and one
 * separator, capped at MaxAmount, and the cleaned text is written back through a UI-thread post.
 * Two pairs of flags, invoice mode and payment method, are kept mutually exclusive by their change
 * handlers. Selecting invoices fills the amount from their remaining sums, and CanConfirm gates
 * the confirm command.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.ViewModels.Customers;

/// <summary>Dialog för att mata in en kundbetalning.</summary>
public partial class RecordPaymentViewModel : ViewModelBase
{
    private readonly ObservableCollection<OpenInvoiceChoice> _openInvoices = new();

    public ObservableCollection<OpenInvoiceChoice> OpenInvoices => _openInvoices;
    public bool HasOpenInvoices => _openInvoices.Count > 0;

    /// <summary>
    /// Empty in oldest-first mode; in choose mode the selected ids are ordered by invoice date,
    /// oldest first.
    /// </summary>
    public IReadOnlyList<int> SelectedInvoiceIds =>
        IsChooseInvoices
            ? _openInvoices.Where(d => d.IsSelected).OrderBy(d => d.Date).Select(d => d.InvoiceId).ToList()
            : Array.Empty<int>();

    /// <summary>
    /// Runs through each invoice's SelectionChanged callback. Selecting invoices with 300 and 250
    /// remaining while MaxAmount is 400 sets Amount to 400. With nothing selected, the typed amount
    /// is left alone.
    /// </summary>
    private void RecalculateFifoAllocation()
    {
        var selected = _openInvoices.Where(d => d.IsSelected).Sum(d => d.Remaining);
        if (selected > 0)
        {
            Amount = Math.Min(selected, MaxAmount);
        }
        ConfirmCommand.NotifyCanExecuteChanged();
    }

    public void SetOpenInvoices(IEnumerable<OpenInvoiceChoice> invoices)
    {
        _openInvoices.Clear();
        foreach (var invoice in invoices)
        {
            invoice.SelectionChanged = RecalculateFifoAllocation;
            _openInvoices.Add(invoice);
        }
        // HasOpenInvoices is computed, so the view is not told of the new count unless this is
        // raised by hand.
        OnPropertyChanged(nameof(HasOpenInvoices));
    }
    [ObservableProperty]
    private bool _isOldestFirst = true;

    /// <summary>
    /// Turning one mode on turns the other off, and turning it off turns the other on, so one mode
    /// stays active. The guard and the generated setter's equality check stop the two handlers from
    /// toggling each other again.
    /// </summary>
    partial void OnIsOldestFirstChanged(bool value)
    {
        if (value)
        {
            IsChooseInvoices = false;
        }
        else
        {
            if (!IsChooseInvoices)
                IsChooseInvoices = true;
        }
    }

    [ObservableProperty]
    private bool _isChooseInvoices;

    partial void OnIsChooseInvoicesChanged(bool value)
    {
        if (value)
        {
            IsOldestFirst = false;
        }
        else
        {
            if (!IsOldestFirst)
                IsOldestFirst = true;
        }

        // Leaving choose mode clears every selection, so stale picks cannot reappear in
        // SelectedInvoiceIds or CanConfirm.
        if (!value)
        {
            foreach (var invoice in _openInvoices)
            {
                invoice.IsSelected = false;
            }
        }

        ConfirmCommand.NotifyCanExecuteChanged();
    }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _amountText = string.Empty;

    /// <summary>
    /// Set while the handler writes back its own cleaned text, so that write is not filtered a
    /// second time.
    /// </summary>
    private bool _isFormatting = false;

    [ObservableProperty]
    private string? _notes;

    [ObservableProperty]
    private decimal _maxAmount;

    [ObservableProperty]
    private PaymentMethod _selectedPaymentMethod;

    [ObservableProperty]
    private bool _affectsCashDrawer = true;

    [ObservableProperty]
    private bool _isDrawerEnabled = true;

    [ObservableProperty]
    private bool _isPaymentMethodCashSelected = true;

    /// <summary>
    /// Only the switch to true acts. Clearing this flag alone leaves SelectedPaymentMethod as it
    /// was.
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
    private bool _isPaymentMethodCheckSelected;

    partial void OnIsPaymentMethodCheckSelectedChanged(bool value)
    {
        if (value)
        {
            IsPaymentMethodCashSelected = false;
            SelectedPaymentMethod = PaymentMethod.Check;
        }
    }

    public decimal Amount
    {
        get
        {
            if (string.IsNullOrEmpty(AmountText)) return 0;
            // A comma becomes a dot, so "12,50" and "12.50" both parse invariantly as 12.50. Text
            // that does not parse reads as 0, which CanConfirm rejects.
            var raw = AmountText.Replace(",", ".");
            return decimal.TryParse(raw, NumberStyles.Any, CultureInfo.InvariantCulture, out var val) ? val : 0;
        }
        set
        {
            // The invariant text then passes through OnAmountTextChanged, including the cap.
            AmountText = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public RecordPaymentViewModel(
        decimal currentDebt,
        Action<decimal, string, PaymentMethod, bool, IReadOnlyList<int>> onConfirm,
        Action onCancel,
        bool isDrawerEnabled = true)
    {
        MaxAmount = currentDebt;
        AmountText = string.Empty;
        _onConfirm = (amt, info, mtd, affects, invoiceIds) => onConfirm(amt, info, mtd, affects, invoiceIds);
        _onCancel = onCancel;
        IsDrawerEnabled = isDrawerEnabled;
        // With the drawer disabled, the flag is forced off, so confirm always reports false for
        // it.
        if (!isDrawerEnabled)
        {
            AffectsCashDrawer = false;
        }
    }

    /// <summary>
    /// Keeps digits and only the first '.' or ','. For example, "1a2,5.3" becomes "12,53".
    /// </summary>
    partial void OnAmountTextChanged(string value)
    {
        if (_isFormatting) return;
        if (string.IsNullOrEmpty(value)) return;

        bool hasDecimalPoint = false;
        var sb = new System.Collections.Generic.List<char>();
        foreach (char c in value)
        {
            if (char.IsDigit(c))
            {
                sb.Add(c);
            }
            else if (c == '.' || c == ',')
            {
                if (!hasDecimalPoint)
                {
                    sb.Add(c);
                    hasDecimalPoint = true;
                }
            }
        }

        string newValue = new string(sb.ToArray());
        bool changed = newValue != value;

        // Validera att beloppet inte överskrider MaxAmount (aktuell skuld)
        if (decimal.TryParse(
            newValue.Replace(",", "."),
            NumberStyles.Any,
            CultureInfo.InvariantCulture,
            out var parsedAmount) && parsedAmount > MaxAmount)
        {
            // A nonzero remainder of MaxAmount % 1 means the cap has cents. A cap of 100.5 writes
            // "100.50"; a cap of 100 writes "100".
            bool hasDecimal = (MaxAmount % 1) != 0;
            newValue = MaxAmount.ToString(hasDecimal ? "0.00" : "0", CultureInfo.InvariantCulture);
            changed = true;
        }

        if (changed)
        {
            // Avaloniaspecifik: TextBox-uppdateringar ska skedda på UI-tråden
            Dispatcher.UIThread.Post(() =>
            {
                _isFormatting = true;
                AmountText = newValue;
                _isFormatting = false;
            });
        }
    }

    private readonly Action<decimal, string, PaymentMethod, bool, IReadOnlyList<int>> _onConfirm;
    private readonly Action _onCancel;

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        _onConfirm(Amount, Notes, SelectedPaymentMethod, AffectsCashDrawer, SelectedInvoiceIds);
    }

    private bool CanConfirm()
    {
        // Amount re-parses AmountText on every call, so this check reflects the latest edit.
        if (Amount <= 0 || Amount > MaxAmount)
        {
            return false;
        }
        // In choose mode, at least one invoice must be selected before a payment can be confirmed.
        if (IsChooseInvoices)
        {
            return _openInvoices.Any(d => d.IsSelected);
        }
        return true;
    }

    [RelayCommand]
    private void Cancel()
    {
        _onCancel();
    }
}
