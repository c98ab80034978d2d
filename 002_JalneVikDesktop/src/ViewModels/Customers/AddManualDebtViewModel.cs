/*
 * Backs a dialog for entering a manual debt, where the user types an amount as free text and a
 * reason. The amount text is cleaned as it changes and parsed into a decimal on demand.
 * Confirmation is enabled only while the amount is positive and the reason is not blank. Confirm
 * and Cancel hand control back through callbacks given by the creator.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Common;

namespace JalneVik.Desktop.ViewModels.Customers;

public partial class AddManualDebtViewModel : ViewModelBase
{
    private readonly Action<decimal, string> _onConfirm;
    private readonly Action _onCancel;
    // Suppresses the input cleaning while the cleaned text is written back to AmountText.
    private bool _isInternalAmountUpdate;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _reason = string.Empty;

    public decimal Amount
    {
        get
        {
            if (string.IsNullOrEmpty(AmountText)) return 0;
            // Commas become dots, so "12,5" parses as 12.5 under the invariant culture. Unparsable
            // text yields 0, which keeps Confirm disabled.
            if (!decimal.TryParse(AmountText.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out var val)) return 0;
            return val;
        }
        set => AmountText = value.ToString(CultureInfo.InvariantCulture);
    }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _amountText = string.Empty;

    partial void OnAmountTextChanged(string value)
    {
        if (_isInternalAmountUpdate) return;

        if (string.IsNullOrEmpty(value)) return;

        // Keeps digits and only the first separator of either kind, so "1a2.3,4" becomes "12.34".
        bool hasSeparator = false;
        var cleaned = new System.Collections.Generic.List<char>();
        foreach (var c in value)
        {
            if (char.IsDigit(c))
            {
                cleaned.Add(c);
            }
            else if (c == '.' || c == ',')
            {
                if (!hasSeparator)
                {
                    cleaned.Add(c);
                    hasSeparator = true;
                }
            }
        }

        var newText = new string(cleaned.ToArray());
        // The write-back happens only when cleaning changed something, so text that is already
        // clean posts nothing.
        if (newText != value)
        {
            // Defer the write-back to a later dispatcher cycle instead of
            // mutating AmountText synchronously inside its own setter.
            Dispatcher.UIThread.Post(
                () =>
                {
                    _isInternalAmountUpdate = true;
                    AmountText = newText;
                    _isInternalAmountUpdate = false;
                });
        }
    }

    public AddManualDebtViewModel(Action<decimal, string> onConfirm, Action onCancel)
    {
        _onConfirm = onConfirm;
        _onCancel = onCancel;
        _amountText = string.Empty;
    }

    /// <summary>
    /// This is re-evaluated on every Reason or AmountText change through the
    /// NotifyCanExecuteChangedFor attributes.
    /// </summary>
    private bool CanConfirm => Amount > 0 && !string.IsNullOrWhiteSpace(Reason);

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        // The reason is trimmed before it is handed over, so surrounding whitespace never reaches
        // the callback.
        _onConfirm(Amount, Reason.Trim());
    }

    [RelayCommand]
    private void Cancel()
    {
        _onCancel();
    }
}
