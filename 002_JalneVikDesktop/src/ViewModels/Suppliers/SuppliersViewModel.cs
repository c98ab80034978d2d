using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.ViewModels.Customers;

namespace JalneVik.Desktop.ViewModels.Suppliers;

/// <summary>
/// Suppliers screen: the list with a search, the form to add or edit a supplier, and the chosen
/// supplier's account (balance and ledger of orders, payments and manual debts) with a payment and
/// a manual debt.
/// </summary>
public partial class SuppliersViewModel : ViewModelBase
{
    private readonly ISupplierService _supplierService;
    private readonly ISupplierDebtService _supplierDebtService;
    private readonly IPurchaseOrderService _purchaseOrderService;
    private readonly ICashDrawerService _cashDrawerService;
    private readonly IAuthService _authService;
    private bool _reselecting;

    public ObservableCollection<Supplier> Suppliers { get; } = new();

    /// <summary>The chosen supplier's ledger, newest first.</summary>
    public ObservableCollection<DebtHistoryItemDto> Ledger { get; } = new();

    [ObservableProperty]
    private string? _searchText;

    [ObservableProperty]
    private Supplier? _selectedSupplier;

    [ObservableProperty]
    private decimal _balance;

    /// <summary>The supplier in the form while it is open (Id 0: a new one, with its opening debt).</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNewSupplier))]
    private Supplier? _editingSupplier;

    [ObservableProperty]
    private SupplierPaymentViewModel? _paymentDialog;

    /// <summary>
    /// The manual debt dialog. AddSupplierManualDebtViewModel reads its separators through a
    /// hidden-string class (JalneVikRuntime) whose stand-in gives the empty string, and
    /// string.Replace refuses an empty one, so the customers' dialog of the same shape is used.
    /// </summary>
    [ObservableProperty]
    private AddManualDebtViewModel? _manualDebtDialog;

    [ObservableProperty]
    private string? _errorMessage;

    public bool IsNewSupplier => EditingSupplier?.Id == 0;

    public SuppliersViewModel(ISupplierService supplierService, ISupplierDebtService supplierDebtService,
        IPurchaseOrderService purchaseOrderService, ICashDrawerService cashDrawerService, IAuthService authService)
    {
        _supplierService = supplierService;
        _supplierDebtService = supplierDebtService;
        _purchaseOrderService = purchaseOrderService;
        _cashDrawerService = cashDrawerService;
        _authService = authService;
    }

    private int UserId => _authService.CurrentUser?.Id ?? 0;

    public Task InitializeAsync() => ReloadAsync();

    partial void OnSearchTextChanged(string? value) => _ = SearchAsync();

    /// <summary>The list for the search, and the chosen supplier's account again (the list's reload empties it).</summary>
    private async Task SearchAsync()
    {
        await ReloadAsync();
        await LoadAccountAsync();
    }

    partial void OnSelectedSupplierChanged(Supplier? value)
    {
        if (!_reselecting) _ = LoadAccountAsync();
    }

    [RelayCommand]
    private async Task ReloadAsync()
    {
        var selectedId = SelectedSupplier?.Id;
        Suppliers.Clear();
        var search = SearchText;
        var found = await _supplierService.SearchAsync(search?.Trim() ?? string.Empty);
        // A later keystroke's search fills the list; this one's answer came too late.
        if (search != SearchText) return;
        foreach (var s in found) Suppliers.Add(s);
        // The same supplier is chosen again in the new list; its account is reloaded by the caller.
        _reselecting = true;
        SelectedSupplier = Suppliers.FirstOrDefault(s => s.Id == selectedId);
        _reselecting = false;
    }

    private async Task LoadAccountAsync()
    {
        var supplier = SelectedSupplier;
        var balance = supplier == null ? 0m : await _supplierDebtService.GetCurrentBalanceAsync(supplier.Id);
        var rows = supplier == null ? Enumerable.Empty<DebtHistoryItemDto>() : await _supplierDebtService.GetDebtHistoryAsync(supplier.Id);
        Balance = balance;
        Ledger.Clear();
        foreach (var row in rows) Ledger.Add(row);
    }

    [RelayCommand]
    private void NewSupplier() => EditingSupplier = new Supplier();

    [RelayCommand]
    private void EditSupplier(Supplier? supplier)
    {
        if (supplier == null) return;
        EditingSupplier = new Supplier
        {
            Id = supplier.Id, Name = supplier.Name, Phone = supplier.Phone, Email = supplier.Email,
            Address = supplier.Address, Rc = supplier.Rc, Nif = supplier.Nif, Nis = supplier.Nis
        };
    }

    [RelayCommand]
    private void CloseForm() => EditingSupplier = null;

    [RelayCommand]
    private async Task SaveSupplierAsync()
    {
        if (EditingSupplier == null) return;
        ErrorMessage = null;
        try
        {
            var saved = EditingSupplier.Id == 0
                ? await _supplierService.CreateAsync(EditingSupplier)
                : await _supplierService.UpdateAsync(EditingSupplier);
            EditingSupplier = null;
            await ReloadAsync();
            SelectedSupplier = Suppliers.FirstOrDefault(s => s.Id == saved.Id);
            await LoadAccountAsync();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
    }

    /// <summary>Deactivates the supplier; it leaves the list.</summary>
    [RelayCommand]
    private async Task DeleteSupplierAsync(Supplier? supplier)
    {
        if (supplier == null) return;
        await _supplierService.DeleteAsync(supplier.Id);
        if (SelectedSupplier?.Id == supplier.Id) SelectedSupplier = null;
        await ReloadAsync();
        await LoadAccountAsync();
    }

    /// <summary>Opens the payment dialog with the supplier's open orders to choose from.</summary>
    [RelayCommand]
    private async Task OpenPaymentAsync()
    {
        if (SelectedSupplier == null) return;
        var session = await _cashDrawerService.GetCurrentSessionAsync(UserId);
        var dialog = new SupplierPaymentViewModel(Balance, (_, _, _, _, _) => ConfirmPaymentCommand.Execute(null),
            () => PaymentDialog = null, session != null);
        dialog.SetOpenOrders((await _purchaseOrderService.GetUnpaidBySupplierIdAsync(SelectedSupplier.Id))
            .Select(o => new OpenInvoiceChoice
            {
                InvoiceId = o.Id, InvoiceNumber = o.OrderNumber, Date = o.ReceivedDate ?? o.OrderDate,
                Total = o.Total, Remaining = o.RemainingAmount
            }));
        PaymentDialog = dialog;
    }

    [RelayCommand]
    private async Task ConfirmPaymentAsync()
    {
        if (PaymentDialog == null || SelectedSupplier == null) return;
        ErrorMessage = null;
        try
        {
            var orderIds = PaymentDialog.SelectedOrderIds;
            await _supplierDebtService.RecordPaymentAsync(SelectedSupplier.Id, PaymentDialog.Amount, PaymentDialog.Notes ?? string.Empty,
                UserId, PaymentDialog.SelectedPaymentMethod, PaymentDialog.IsPayFromDrawer, orderIds.Count > 0 ? orderIds : null);
            PaymentDialog = null;
            await ReloadAsync();
            await LoadAccountAsync();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
    }

    [RelayCommand]
    private void OpenManualDebt()
    {
        if (SelectedSupplier == null) return;
        ManualDebtDialog = new AddManualDebtViewModel((_, _) => ConfirmManualDebtCommand.Execute(null), () => ManualDebtDialog = null);
    }

    [RelayCommand]
    private async Task ConfirmManualDebtAsync()
    {
        if (ManualDebtDialog == null || SelectedSupplier == null) return;
        ErrorMessage = null;
        try
        {
            await _supplierDebtService.AddManualDebtAsync(SelectedSupplier.Id, ManualDebtDialog.Amount, ManualDebtDialog.Reason.Trim(), UserId);
            ManualDebtDialog = null;
            await ReloadAsync();
            await LoadAccountAsync();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
    }
}
