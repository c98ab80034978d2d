using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Suppliers;

public partial class AddSupplierManualDebtViewModel : ViewModelBase
{
    private readonly Action<decimal, string> _onConfirm;
    private readonly Action _onCancel;

    // guard flag to prevent OnAmountTextChanged re-entrancy
    private bool _isUpdating;

    public decimal Amount
    {
        get
        {
            if (string.IsNullOrEmpty(AmountText))
                return 0m;

            // Text that still fails to parse counts as zero, which keeps Confirm disabled.
            return decimal.TryParse(
                AmountText.Replace(JalneVikRuntime.__(), JalneVikRuntime._()),
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out var result)
                ? result
                : 0m;
        }
        // Invariant output uses '.', which the filter keeps.
        set => AmountText = value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Each edit re-evaluates whether Confirm is enabled.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _amountText = "";

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _reason;

    public AddSupplierManualDebtViewModel(Action<decimal, string> onConfirm, Action onCancel)
    {
        _amountText = string.Empty;
        _onConfirm = onConfirm;
        _onCancel = onCancel;
    }

    private void SetAmountText(string value)
    {
        // Deferred to the UI dispatcher so the cleaned text is written after the current change
        // notification finishes, not inside it.
        Dispatcher.UIThread.Post(() =>
        {
            // suppress re-entrancy: mark update in-flight so OnAmountTextChanged ignores our own writes
            _isUpdating = true;
            AmountText = value; // setter calls OnAmountTextChanged again — hits _isUpdating guard, no loop
            _isUpdating = false;
        });
    }

    private bool CanConfirm() => Amount > 0 && !string.IsNullOrWhiteSpace(Reason);

    /// <summary>
    /// Enabled only while Reason is non-blank; the caller receives the reason trimmed.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm() => _onConfirm(Amount, Reason.Trim());

    [RelayCommand]
    private void Cancel() => _onCancel();

    // runs after the property value has been set — safe to re-assign
    partial void OnAmountTextChanged(string value)
    {
        if (_isUpdating) return;
        // Empty text has nothing to filter and is left as it is.
        if (string.IsNullOrEmpty(value)) return;

        // Normalise: strip any character that isn't a digit or a decimal separator
        bool decimalUsed = false;
        var filtered = new List<char>();

        foreach (char c in value)
        {
            if (char.IsDigit(c))
            {
                filtered.Add(c);
                continue;
            }

            if ((c == '.' || c == ',') && !decimalUsed)
            {
                filtered.Add(c);
                decimalUsed = true;
            }
        }

        // Only the first separator survives, so "12a.5.0" becomes "12.50".
        string normalised = new string(filtered.ToArray());

        // If normalisation changed anything, re-assign so only valid chars stay
        if (normalised != value)
            SetAmountText(normalised);
    }
}
