/*
 * Holds the state of the payment dialog shown when a purchase order is received: amount,
 * full-payment flag, payment method and the drawer option. The constructor sets defaults: full
 * payment, an amount equal to the items subtotal, and cash. Confirm only runs the OnConfirmPayment
 * callback set by the caller, and Cancel raises RequestClose. The dialog never closes itself on
 * confirm.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.ViewModels.PurchaseOrders;

public partial class ReceivePurchaseOrderDialogViewModel : ViewModelBase
{
    private readonly decimal _itemsSubtotal;
    private readonly decimal _totalAmount;
    private Action? _requestClose;
    private Func<Task>? _onConfirmPayment;

    /// <summary>
    /// Zadaná suma platby.
    /// </summary>
    [ObservableProperty]
    private decimal _paymentAmount;

    /// <summary>
    /// Príznak: prepne platbu na plnú sumu objednávky.
    /// </summary>
    [ObservableProperty]
    private bool _isFullPayment;

    [ObservableProperty]
    private bool _isPaymentMethodCashSelected;

    [ObservableProperty]
    private bool _isPaymentMethodCheckSelected;

    /// <summary>
    /// Príznak: vyplatiť hotovosť z pokladnice.
    /// </summary>
    [ObservableProperty]
    private bool _isPayFromDrawer;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDrawerEnabled))]
    private bool _isDrawerSystemEnabled = true;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDrawerEnabled))]
    private bool _isDrawerSessionActive = true;

    /// <summary>
    /// True only when both flags are true; for example, an enabled drawer system with no active
    /// session gives false. Both source properties notify this one, so bindings refresh.
    /// </summary>
    public bool IsDrawerEnabled => IsDrawerSystemEnabled && IsDrawerSessionActive;

    public Action? RequestClose
    {
        get => _requestClose;
        set => _requestClose = value;
    }

    public Func<Task>? OnConfirmPayment
    {
        get => _onConfirmPayment;
        set => _onConfirmPayment = value;
    }

    public ReceivePurchaseOrderDialogViewModel(decimal itemsSubtotal, decimal totalAmount, bool isDrawerSystemEnabled, bool isDrawerSessionActive)
    {
        // Assigned before IsFullPayment is set, because that property's change handler reads the
        // subtotal.
        _itemsSubtotal = itemsSubtotal;
        _totalAmount = totalAmount;
        IsDrawerSystemEnabled = isDrawerSystemEnabled;
        IsDrawerSessionActive = isDrawerSessionActive;
        
        // Defaults
        IsFullPayment = true;
        // The default amount is the items subtotal, not TotalAmount.
        PaymentAmount = _itemsSubtotal;
        IsPaymentMethodCashSelected = true;
        // When the drawer is unavailable, paying from it is kept off.
        if (!IsDrawerEnabled)
        {
            IsPayFromDrawer = false;
        }
    }

    /// <summary>
    /// Plná položková suma objednávky.
    /// </summary>
    public decimal ItemsSubtotal => _itemsSubtotal;

    /// <summary>
    /// Finálna suma objednávky.
    /// </summary>
    public decimal TotalAmount => _totalAmount;

    /// <summary>
    /// Only the cash flag is read here; whenever it is false, the result is Card.
    /// </summary>
    public PaymentMethod SelectedPaymentMethod =>
        IsPaymentMethodCashSelected ? PaymentMethod.Cash : PaymentMethod.Card;

    partial void OnIsFullPaymentChanged(bool value)
    {
        // Only switching full payment on resets the amount. For example, with a subtotal of 120
        // and a typed amount of 50, turning it on restores 120. Turning it off keeps 120 so it can
        // be edited.
        if (value)
        {
            PaymentAmount = _itemsSubtotal;
        }
    }

    [RelayCommand]
    private void Cancel() => RequestClose?.Invoke();

    [RelayCommand]
    private async Task ConfirmAsync()
    {
        // Without a callback, confirming does nothing.
        if (OnConfirmPayment is not null)
        {
            await OnConfirmPayment.Invoke();
        }
    }
}
