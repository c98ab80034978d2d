/*
 * Runs the purchase orders screen: it lists orders page by page, opens the new order page,
 * receives pending orders with their expenses and a payment, and voids orders. ReloadAsync resets
 * the paging state and loads page one through LoadNextPageAsync. Every successful create, receive
 * or void ends in that reload, so the list starts again from the first page. Receiving is split
 * into steps: OpenReceiveAsync builds the payment and expense dialogs over the shared
 * ReceiveExpenses collection, and the payment dialog's confirm callback then runs ReceiveAsync.
 * Failures of receive and void are shown in ErrorMessage rather than thrown.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.ViewModels.PurchaseOrders;

/// <summary>
/// Purchase orders screen: the list read a page at a time, the new order page, receiving an order
/// (with its extra expenses and a payment) and voiding one.
/// </summary>
public partial class PurchaseOrdersViewModel : ViewModelBase
{
    private const int PageSize = 20;
    private readonly IPurchaseOrderService _purchaseOrderService;
    private readonly ICashDrawerService _cashDrawerService;
    private readonly IAuthService _authService;
    /// <summary>
    /// Number of pages loaded so far; 0 means nothing has been read since the last reset.
    /// </summary>
    private int _page;
    /// <summary>
    /// Server-side match count from the latest page, compared with Orders.Count to decide whether
    /// another page exists.
    /// </summary>
    private int _totalCount;

    public ObservableCollection<PurchaseOrder> Orders { get; } = new();

    /// <summary>Extra expenses (transport, customs, ...) of the order being received.</summary>
    public ObservableCollection<PurchaseOrderExpense> ReceiveExpenses { get; } = new();

    public CreatePurchaseOrderViewModel CreateOrderViewModel { get; }

    [ObservableProperty]
    private string? _searchText;

    [ObservableProperty]
    private bool _isCreateOpen;

    [ObservableProperty]
    private PurchaseOrder? _selectedOrder;

    [ObservableProperty]
    private ReceivePurchaseOrderDialogViewModel? _receiveDialog;

    [ObservableProperty]
    private bool _isReceiveDialogOpen;

    /// <summary>The expense dialog of the order being received; it fills ReceiveExpenses.</summary>
    [ObservableProperty]
    private PurchaseOrderExpenseDialogViewModel? _expenseDialog;

    [ObservableProperty]
    private string _voidReason = string.Empty;

    [ObservableProperty]
    private string? _errorMessage;

    public PurchaseOrdersViewModel(IPurchaseOrderService purchaseOrderService, ICashDrawerService cashDrawerService,
        IAuthService authService, CreatePurchaseOrderViewModel createOrderViewModel)
    {
        _purchaseOrderService = purchaseOrderService;
        _cashDrawerService = cashDrawerService;
        _authService = authService;
        CreateOrderViewModel = createOrderViewModel;
        // When the create page reports a saved order, the page is closed and the list is read
        // again from page one so the new order appears.
        CreateOrderViewModel.OrderSaved += async _ =>
        {
            IsCreateOpen = false;
            await ReloadAsync();
        };
    }

    /// <summary>
    /// With no signed-in user this is 0, and that value is passed on to the cash drawer lookup and
    /// the void call.
    /// </summary>
    private int UserId => _authService.CurrentUser?.Id ?? 0;

    public Task InitializeAsync() => ReloadAsync();

    [RelayCommand]
    private async Task ReloadAsync()
    {
        // Resetting _page to 0 makes CanLoadNextPage true again, even though the total is not yet
        // known.
        _page = 0;
        _totalCount = 0;
        Orders.Clear();
        // Called directly rather than through LoadNextPageCommand, so CanExecute is not checked
        // here.
        await LoadNextPageAsync();
    }

    /// <summary>
    /// The first page is always allowed; after that, a load is allowed only while fewer rows are
    /// held than the total. For example, with 45 matches and pages of 20, the loads stop after the
    /// third page, once 45 rows are held.
    /// </summary>
    private bool CanLoadNextPage() => _page == 0 || Orders.Count < _totalCount;

    [RelayCommand(CanExecute = nameof(CanLoadNextPage))]
    private async Task LoadNextPageAsync()
    {
        // The service's page numbers start at 1, so the next page is _page + 1.
        var result = await _purchaseOrderService.QueryAsync(new PurchaseOrderListQuery
        {
            SearchText = SearchText,
            PageNumber = _page + 1,
            PageSize = PageSize
        });
        _page++;
        _totalCount = result.TotalCount;
        foreach (var o in result.Items) Orders.Add(o);
        // _page and _totalCount are plain fields, so the command has to be told to check
        // CanLoadNextPage again.
        LoadNextPageCommand.NotifyCanExecuteChanged();
    }

    private bool CanCreate() => _authService.HasPermission(_authService.CurrentUser, JalneVik.Core.Constants.PermissionKeys.PurchaseOrderCreate);

    [RelayCommand(CanExecute = nameof(CanCreate))]
    private async Task NewOrderAsync()
    {
        await CreateOrderViewModel.InitializeAsync();
        IsCreateOpen = true;
    }

    [RelayCommand]
    private void CloseCreate() => IsCreateOpen = false;

    /// <summary>The user holds the key the host asks for the same write (RoutePermissions).</summary>
    private bool CanReceive(PurchaseOrder? order) => _authService.HasPermission(_authService.CurrentUser, JalneVik.Core.Constants.PermissionKeys.PurchaseOrderEdit);

    private bool CanVoid(PurchaseOrder? order) => _authService.HasPermission(_authService.CurrentUser, JalneVik.Core.Constants.PermissionKeys.PurchaseOrderVoid);

    [RelayCommand(CanExecute = nameof(CanReceive))]
    private async Task OpenReceiveAsync(PurchaseOrder? order)
    {
        // Only pending orders can be received; any other status, or no order, does nothing.
        if (order == null || order.Status != PurchaseOrderStatus.Pending) return;
        SelectedOrder = order;
        // Expenses left over from an earlier receive are cleared before the dialogs are built over
        // this collection.
        ReceiveExpenses.Clear();
        var session = await _cashDrawerService.GetCurrentSessionAsync(UserId);

        // Both amount arguments are the order total; the last argument tells the dialog whether
        // the user has an open cash drawer session.
        ReceiveDialog = new ReceivePurchaseOrderDialogViewModel(order.Total, order.Total, true, session != null);
        ReceiveDialog.RequestClose = () => IsReceiveDialogOpen = false;
        // The lambda captures the order and the session id found here, so confirming always refers
        // to this order and session.
        ReceiveDialog.OnConfirmPayment = () => ReceiveAsync(order, session?.Id);
        // The expense dialog fills the same ReceiveExpenses collection that ReceiveAsync later
        // sends to the service.
        ExpenseDialog = new PurchaseOrderExpenseDialogViewModel(ReceiveExpenses, isDrawerEnabled: ReceiveDialog.IsDrawerEnabled);
        IsReceiveDialogOpen = true;
    }

    private async Task ReceiveAsync(PurchaseOrder order, int? sessionId)
    {
        // Guards against a confirm arriving after the dialog has been cleared.
        if (ReceiveDialog == null) return;
        ErrorMessage = null;
        try
        {
            await _purchaseOrderService.ReceiveOrderAsync(
                order.Id,
                ReceiveDialog.PaymentAmount,
                cashDrawerSessionId: sessionId,
                paymentMethod: ReceiveDialog.SelectedPaymentMethod,
                affectsCashDrawer: ReceiveDialog.IsPayFromDrawer && ReceiveDialog.IsDrawerEnabled,
                expenses: ReceiveExpenses.ToList());
            IsReceiveDialogOpen = false;
            await ReloadAsync();
        }
        catch (Exception ex)
        {
            // On failure the dialog stays open and the message is shown, so the user can correct
            // the input and confirm again.
            ErrorMessage = ex.Message;
        }
    }

    [RelayCommand(CanExecute = nameof(CanVoid))]
    private async Task VoidOrderAsync(PurchaseOrder? order)
    {
        if (order == null) return;
        ErrorMessage = null;
        try
        {
            // The current user's id and the typed reason go with the void request.
            await _purchaseOrderService.VoidOrderAsync(order.Id, UserId, VoidReason);
            // The reason is cleared only after a successful void; on failure it is kept for
            // another try.
            VoidReason = string.Empty;
            await ReloadAsync();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
    }
}
