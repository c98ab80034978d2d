/*
 * Runs the service-order desk: a filtered list of orders, one order editor dialog, and a quick-add
 * customer form that can sit over that editor. Services are looked up from App.Services when the
 * view model is built. Any of them may be missing, and each command returns early when a service
 * it needs is absent. LoadAsync has to run first, because it fills _statuses, which the filter
 * options, BuildEditorAsync and the quick-delivery step in SaveAsync all read. Commands that
 * change an order call the service, then rebuild a fresh editor from the returned order through
 * OpenEditorFromEntityAsync and reload the list, so the screen shows what the service returned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Customers;

namespace JalneVik.Desktop.ViewModels.ServiceOrders;

public partial class ServiceOrdersViewModel : ViewModelBase
{
    /// <summary>
    /// Each service is resolved once, at construction. If App.Services is null or lacks the
    /// service, the field stays null, and the members that use it do nothing or fall back to empty
    /// results.
    /// </summary>
    private readonly IServiceOrderService? _orders = App.Services?.GetService(typeof(IServiceOrderService)) as IServiceOrderService;
    private readonly IServicesCatalogService? _catalog = App.Services?.GetService(typeof(IServicesCatalogService)) as IServicesCatalogService;
    private readonly ICustomerService? _customers = App.Services?.GetService(typeof(ICustomerService)) as ICustomerService;
    private readonly IProductService? _products = App.Services?.GetService(typeof(IProductService)) as IProductService;
    private readonly IAuthService? _auth = App.Services?.GetService(typeof(IAuthService)) as IAuthService;
    private readonly ISettingsService? _settings = App.Services?.GetService(typeof(ISettingsService)) as ISettingsService;
    private readonly IDialogService? _dialogs = App.Services?.GetService(typeof(IDialogService)) as IDialogService;
    private readonly IHardwarePrintingService? _printing = App.Services?.GetService(typeof(IHardwarePrintingService)) as IHardwarePrintingService;
    /// <summary>
    /// Holds every status, active or not, from the last LoadAsync. It is empty until then, so an
    /// editor built earlier gets no status options.
    /// </summary>
    private List<ServiceOrderStatus> _statuses = [];
    /// <summary>
    /// Fixed at construction from the user signed in at that moment. Unlike CanAddCustomer, which
    /// is checked each time an editor is built, it is not re-evaluated later.
    /// </summary>
    private readonly bool _canManage;
    /// <summary>
    /// Holds the pending search delay. It is replaced on every keystroke, so only the most recently
    /// started delay can trigger a reload.
    /// </summary>
    private CancellationTokenSource? _searchDebounce;

    /// <summary>
    /// LoadOrdersAsync clears and refills this one instance rather than replacing it, so bindings
    /// to Items stay attached.
    /// </summary>
    private readonly ObservableCollection<ServiceOrderRowViewModel> _items = [];
    public ObservableCollection<ServiceOrderRowViewModel> Items => _items;

    public ObservableCollection<OrderFilterOption> FilterOptions { get; } = [];

    [ObservableProperty] private OrderFilterOption? _selectedFilter;
    [ObservableProperty] private string _searchQuery = string.Empty;
    /// <summary>
    /// LoadOrdersAsync sets HasItems and IsEmpty together as opposites, from the same count.
    /// </summary>
    [ObservableProperty] private bool _hasItems;
    [ObservableProperty] private bool _isEmpty;
    [ObservableProperty] private string _countText = string.Empty;

    /// <summary>Quick-add customer window shown over the order editor.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsCustomerFormOpen))]
    private CustomerQuickAddViewModel? _customerForm;

    /// <summary>True while the order editor is showing.</summary>
    [ObservableProperty] private bool _isDialogOpen;

    /// <summary>
    /// Null while no editor is open. Each open assigns a newly built editor instead of reusing the
    /// previous one.
    /// </summary>
    [ObservableProperty] private ServiceOrderEditorViewModel? _editor;

    public ServiceOrdersViewModel()
    {
        // Without an auth service or a signed-in user, _canManage is false. That blocks
        // NewOrderAsync and is passed to every editor built here.
        var me = _auth?.CurrentUser;
        _canManage = me is not null && _auth!.HasPermission(me, JalneVik.Core.Constants.PermissionKeys.ServiceOrderManage);
    }

    public bool CanManage => _canManage;

    public bool IsCustomerFormOpen => CustomerForm is not null;

    private static string L(string key) => JalneVik.Desktop.Helpers.Localizer.Get(key);

    /// <summary>
    /// A null selection is ignored. LoadAsync restores its selection through the backing field, so
    /// this handler does not run for that restore.
    /// </summary>
    partial void OnSelectedFilterChanged(OrderFilterOption? value)
    {
        if (value is not null)
            _ = LoadOrdersAsync();
    }

    partial void OnSearchQueryChanged(string value)
    {
        // Debounce: each change cancels the previous 250 ms delay and starts a new one. Typing
        // "1", "12", "123" with gaps shorter than 250 ms produces a single load, 250 ms after the
        // last key.
        _searchDebounce?.Cancel();
        _searchDebounce = new CancellationTokenSource();
        var token = _searchDebounce.Token;
        _ = Task.Delay(250, token).ContinueWith(t =>
        {
            // ContinueWith runs whatever the delay's outcome, so a cancelled delay arrives here as
            // a cancelled task and is dropped. The surviving continuation runs on the thread pool,
            // so the load is posted back to the UI thread, which owns the bound collections.
            if (t.IsCanceled) return;
            Dispatcher.UIThread.Post(() => _ = LoadOrdersAsync());
        }, TaskScheduler.Default);
    }

    public async Task LoadAsync()
    {
        // Without the catalog or order service nothing loads, and FilterOptions stays empty.
        if (_catalog is null || _orders is null) return;

        try
        {
            // Runs before the status query, so whatever it sets up is included in the statuses
            // read next.
            await _catalog.EnsureDefaultsAsync();
            _statuses = await _catalog.GetOrderStatusesAsync(includeInactive: true);

            // The key is captured before Clear and matched again after the rebuild. If the
            // selected status has since been deactivated, its key is gone and the selection falls
            // back to FilterOptions[0].
            var filterKey = SelectedFilter?.Key;
            FilterOptions.Clear();
            // The pending filter is added first, which makes it the default both on first load and
            // on that fallback.
            FilterOptions.Add(new OrderFilterOption(OrderFilterKeys.Pending, null, L(OrderResources.Filter_Pending)));
            FilterOptions.Add(new OrderFilterOption(OrderFilterKeys.All, null, L(OrderResources.Filter_All)));
            foreach (var status in _statuses.Where(s => s.IsActive))
                FilterOptions.Add(new OrderFilterOption(OrderFilterKeys.StatusPrefix + status.Id, status.Id, status.Name));

            // Restoring the selection sets the field directly so it does not trigger a second load.
            _selectedFilter = FilterOptions.FirstOrDefault(f => f.Key == filterKey) ?? FilterOptions[0];
            // The field was set without the generated setter, so the change is raised here by
            // hand. The view updates, but OnSelectedFilterChanged does not run, leaving exactly
            // one load below.
            OnPropertyChanged(nameof(SelectedFilter));

            await LoadOrdersAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to load the service orders desk");
        }
    }

    [RelayCommand]
    private Task RefreshAsync() => LoadAsync();

    [RelayCommand]
    private async Task NewOrderAsync()
    {
        // Creating an order needs the manage permission captured at construction.
        if (!_canManage) return;
        var editor = await BuildEditorAsync(null);
        if (editor is null) return;

        if (editor.OpenStatuses.Count == 0)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), L(OrderResources.Error_NoOpenStatus), NotificationType.Warning);
            return;
        }

        Editor = editor;
        IsDialogOpen = true;
    }

    [RelayCommand]
    private async Task OpenOrderAsync(ServiceOrderRowViewModel row)
    {
        if (_orders is null) return;
        try
        {
            // The order is reloaded from the service rather than built from the row, so the editor
            // gets current lines and payments. If the order no longer exists, the list is
            // refreshed so the stale row goes away.
            var order = await _orders.GetOrderAsync(row.Id);
            if (order is null)
            {
                await LoadOrdersAsync();
                return;
            }
            await OpenEditorFromEntityAsync(order);
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), ex.Message, NotificationType.Error);
        }
    }

    /// <summary>Builds an order editor with its option lists and lookups wired up.</summary>
    private async Task<ServiceOrderEditorViewModel?> BuildEditorAsync(ServiceOrder? order)
    {
        // Returns null only when the catalog service is missing; every caller then opens nothing.
        if (_catalog is null) return null;

        // Example for the filter below: a deactivated worker assigned to one line of an open order
        // still appears for that order. For a new order, order is null, the comparisons never
        // match, and only active workers remain.
        var workers = await _catalog.GetWorkersAsync(includeInactive: true);
        // An inactive worker stays listed while the order still refers to them.
        var workerOptions = workers
            .Where(w => w.IsActive || w.Id == order?.WorkerId || (order?.Lines.Any(l => l.WorkerId == w.Id) ?? false))
            .Select(w => new OrderOption(w.Id, w.Name)).ToList();
        // Id 0 stands for "no worker" and is placed ahead of the real workers.
        workerOptions.Insert(0, new OrderOption(0, L(OrderResources.Option_NoWorker)));

        // Services get none of the keep-if-referenced filtering that workers, asset types and
        // statuses get.
        var services = await _catalog.GetServicesAsync(false);

        // Same rule as for workers, but only the order's own asset type is kept when it is
        // inactive.
        var assets = (await _catalog.GetAssetTypesAsync(true)).Where(a => a.IsActive || a.Id == order?.AssetTypeId).ToList();
        // Uses the cached _statuses rather than a fresh query, so the options reflect the last
        // LoadAsync.
        var statusOptions = _statuses.Where(s => s.IsActive || s.Id == order?.StatusId)
            .Select(s => new OrderStatusOption(s.Id, s.Name, s.Color, s.IsClosed)).ToList();

        // Optional: the shop can block a part that does not cover the order's stock use.
        var block = _settings is not null
            && await _settings.GetSettingAsync<bool>(StoreSetting.ServicesBlockOnShortage, defaultValue: false);

        var editor = new ServiceOrderEditorViewModel(workerOptions, services, assets, statusOptions, _canManage)
        {
            BlockOnShortage = block,
        };

        // Checked per editor against the current user, unlike _canManage.
        var meLookup = _auth?.CurrentUser;
        editor.CanAddCustomer = meLookup is not null
            && _auth!.HasPermission(meLookup, JalneVik.Core.Constants.PermissionKeys.CustomerAdd);
        // These are delegates the editor calls later. They read the service fields when called, so
        // a missing service produces an empty list instead of an error.
        editor.StockLookup = async (productIds, customerId) =>
            _orders is null
                ? new List<ServiceStockDto>()
                : await _orders.GetStockAsync(productIds, customerId);
        // Stock warnings use a persistent toast, unlike the other messages in this class.
        editor.StockWarning = message => _dialogs?.ShowPersistentToast(
            L(OrderResources.Stock_Title), message, NotificationType.Warning);
        editor.CustomerSearcher = async query => _customers is null
            ? new List<OrderCustomerOption>()
            : (await _customers.SearchAsync(query)).Select(c => new OrderCustomerOption(c.Id, c.Name, c.Phone)).ToList();
        // Tracked products show their quantity in Formats.Quantity. Untracked products show
        // OrderTexts.UntrackedStock instead of a number.
        editor.PartSearcher = async query => _products is null
            ? new List<OrderPartOption>()
            : (await _products.SearchAsync(query, false, false, false, 8))
                .Select(p => new OrderPartOption(p.Id, p.Name, p.EffectiveRetailPrice,
                    p.TrackStock ? p.Quantity.ToString(Formats.Quantity) : OrderTexts.UntrackedStock))
                .ToList();
        // Captures this particular editor, so the new customer is handed back to the editor that
        // asked for it.
        editor.NewCustomerRequested = name => OpenCustomerQuickAdd(editor, name);
        return editor;
    }

    /// <summary>
    /// Opens the quick customer form right on top of the order editor (the same window), so the
    /// worker never loses their in-progress order. The new client is carried back to the editor
    /// selected and ready while the form closes.
    /// </summary>
    private void OpenCustomerQuickAdd(ServiceOrderEditorViewModel editor, string? name)
    {
        // Without a customer service no form opens, and the request is dropped.
        if (_customers is null) return;
        var errors = App.Services?.GetService(typeof(IErrorTranslationService)) as IErrorTranslationService;
        var me = _auth?.CurrentUser;
        // Both callbacks clear CustomerForm, which removes the overlay while leaving the editor
        // open underneath. The success callback first hands the new customer's id, name and phone
        // to the editor.
        var form = new CustomerQuickAddViewModel(_customers, _dialogs, errors, name, c =>
        {
            editor.UseNewCustomer(c.Id, c.Name, c.Phone);
            CustomerForm = null;
        }, () => CustomerForm = null)
        {
            // The initial debt field appears only for users holding the customer-add-debt
            // permission.
            ShowInitialDebt = me is not null && _auth!.HasPermission(me, JalneVik.Core.Constants.PermissionKeys.CustomerAddDebt)
        };
        CustomerForm = form;
    }

    /// <summary>Load an order into a fresh editor and open it.</summary>
    private async Task OpenEditorFromEntityAsync(ServiceOrder order, OrderStatusOption? finishWith = null)
    {
        var editor = await BuildEditorAsync(order);
        if (editor is null) return;
        // The order carries only CustomerId, so name and phone are fetched separately. With no
        // customer, or a lookup that returns null, both stay null.
        var customerId = order.CustomerId;
        string? customerName = null, customerPhone = null;
        if (customerId is int cid && _customers is not null)
        {
            var c = await _customers.GetByIdAsync(cid);
            customerName = c?.Name;
            customerPhone = c?.Phone;
        }
        editor.Load(order, customerName, customerPhone);
        // MoveToStatusAsync passes finishWith after saving edits, so the finish panel opens on the
        // freshly loaded editor.
        if (finishWith is not null) editor.OpenFinish(finishWith);
        // Editor is assigned only after Load, so the view binds to an editor that is already
        // filled.
        Editor = editor;
        IsDialogOpen = true;
    }

    [RelayCommand]
    private async Task OpenByNumberAsync()
    {
        if (_orders is null) return;
        // Example: "  #1024 " becomes "1024", which parses to 1024. Text that is not a whole
        // number returns silently, with no toast.
        var raw = SearchQuery.Trim().TrimStart('#');
        if (!long.TryParse(raw, out var number)) return;
        try
        {
            var order = await _orders.GetOrderByNumberAsync(number);
            if (order is null)
            {
                // A well-formed number that matches no order produces a warning naming that
                // number.
                _dialogs?.ShowToast(L(SharedResources.Title_Information), string.Format(L(OrderResources.Info_NoOrderWithNumber), number), NotificationType.Warning);
                return;
            }
            await OpenEditorFromEntityAsync(order);
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), ex.Message, NotificationType.Error);
        }
    }

    [RelayCommand]
    private void CloseDialog()
    {
        // The customer overlay is cleared together with the editor, and Editor becomes null so the
        // next open builds a new one.
        CustomerForm = null;
        IsDialogOpen = false;
        Editor = null;
    }

    /// <summary>Saves the editor's order and warns when the deposits exceed the total.</summary>
    private async Task<ServiceOrder?> SaveEditorAsync(ServiceOrderEditorViewModel editor)
    {
        if (_orders is null) return null;

        // Problem returns a message when the editor's content is not valid, and null when it is; a
        // message stops the save.
        var problem = editor.Problem();
        if (problem is not null)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), problem, NotificationType.Warning);
            return null;
        }

        var me = _auth?.CurrentUser;
        // An Id of 0 marks an order that has never been stored. The overpayment warning below
        // applies only to updates.
        var isUpdate = editor.Id != 0;

        // A blank change note is sent as null rather than as whitespace.
        var saved = await _orders.SaveOrderAsync(editor.ToEntity(), me?.Id, me?.FullName,
            string.IsNullOrWhiteSpace(editor.ChangeNote) ? null : editor.ChangeNote);

        // Example: total 100 with deposits of 60 and 50 gives 110, which is more than 100, so a
        // warning shows; the save itself still stands. Orders with a total of 0 never warn.
        var advanced = saved.Payments.Sum(p => p.Amount);
        if (isUpdate && saved.Total > 0 && advanced > saved.Total)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), string.Format(L(OrderResources.Info_ExceedsTotal), advanced.ToString(Formats.Money), saved.Total.ToString(Formats.Money)), NotificationType.Warning);
        }

        return saved;
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        var editor = Editor;
        // Returns silently when the editor reports it cannot be saved.
        if (_orders is null || editor is null || !editor.CanSave) return;

        // The deposit is checked before anything is stored, so bad text stops the whole save.
        // Blank text gives null and is allowed; "-5" or "abc" is rejected.
        var deposit = TryDecimal(editor.DepositText);
        if (!string.IsNullOrWhiteSpace(editor.DepositText) && (!deposit.HasValue || deposit.Value < 0))
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), L(OrderResources.Error_InvalidDeposit), NotificationType.Warning);
            return;
        }

        // Declared outside the try so the catch can tell whether the order was already stored when
        // the failure happened.
        ServiceOrder? saved = null;
        try
        {
            var me = _auth?.CurrentUser;
            // IsNew is read before saving, since it drives the deposit, quick-delivery, message
            // and receipt steps afterwards.
            var isCreate = editor.IsNew;
            saved = await SaveEditorAsync(editor);
            if (saved is null) return;

            // A null deposit compares false, so blank text skips this step. A failed deposit is
            // only a warning, because the order itself is already stored.
            if (isCreate && deposit > 0)
            {
                try
                {
                    saved = await _orders.AddDepositAsync(saved.Id, deposit.Value, note: null, me?.Id, me?.FullName);
                }
                catch (Exception ex)
                {
                    _dialogs?.ShowToast(L(SharedResources.Title_Information), ex.Message, NotificationType.Warning);
                }
            }

            // A quick delivery finishes the new order straight away with the first closed status.
            var delivered = false;
            if (isCreate && editor.QuickDeliver)
            {
                // Picks the active closed status with the lowest SortOrder. When there is none,
                // the order stays in its chosen status and the message reports it as created.
                var closed = _statuses.Where(s => s.IsActive && s.IsClosed).OrderBy(s => s.SortOrder).FirstOrDefault();
                if (closed is not null)
                {
                    delivered = true;
                    // Example: total 80 with a deposit of 30 gives a due of 50. Deposits of 100
                    // clamp the due to 0. An invoice is requested only when the total is above 0.
                    var due = Math.Max(0m, saved.Total - saved.Payments.Sum(p => p.Amount));
                    saved = await _orders.FinishOrderAsync(new FinishOrderRequest
                    {
                        OrderId = saved.Id,
                        StatusId = closed.Id,
                        CreateInvoice = saved.Total > 0,
                        PaidNow = due,
                    }, me?.Id, me?.FullName);
                }
            }

            // Message priority: delivered, then created, then saved.
            _dialogs?.ShowToast(L(SharedResources.Title_Information), string.Format(L(delivered ? OrderResources.Info_Delivered : isCreate ? OrderResources.Info_Created : OrderResources.Info_Saved), saved.OrderNumber), NotificationType.Success);

            // Only new orders print automatically. The call is not awaited, and PrintReceiptAsync
            // catches and logs its own errors.
            if (isCreate)
                _ = PrintReceiptAsync(saved.Id);

            // The dialog closes before the reload, so a slow or failed reload does not keep the
            // editor on screen.
            CloseDialog();
            await LoadOrdersAsync();
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), ex.Message, NotificationType.Error);
            // When a later step failed after the order was stored, the stored order is reopened so
            // the editor holds it instead of the unsaved draft.
            if (saved is not null)
                await ReopenAfterFailureAsync(saved, editor.DepositText);
        }
    }

    /// <summary>Reopens an order that was saved before a later step failed, keeping the typed deposit.</summary>
    private async Task ReopenAfterFailureAsync(ServiceOrder order, string? typedDeposit)
    {
        try
        {
            await OpenEditorFromEntityAsync(order);
            // Editor can be null here if BuildEditorAsync returned null. The typed deposit is put
            // back so the user can try it again.
            if (Editor is not null)
                Editor.DepositText = typedDeposit ?? string.Empty;
            await LoadOrdersAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Could not reopen service order {OrderId}", order.Id);
            // If reopening fails too, the dialog is closed rather than left showing the editor
            // from before the failure.
            CloseDialog();
        }
    }

    [RelayCommand]
    private async Task MoveToStatusAsync(OrderStatusOption target)
    {
        var editor = Editor;
        // Choosing the status the order is already in does nothing.
        if (_orders is null || editor is null || !editor.CanMove || editor.CurrentStatusId == target.Id) return;
        try
        {
            var me = _auth?.CurrentUser;

            // A closed status goes through the finish panel; pending edits are saved first.
            if (target.IsClosed)
            {
                // An editable order is saved first and reopened with the finish panel set to the
                // target. If validation stops the save, nothing opens. A read-only editor opens
                // the panel directly.
                if (editor.CanEdit)
                {
                    var before = await SaveEditorAsync(editor);
                    if (before is not null) await OpenEditorFromEntityAsync(before, target);
                }
                else
                {
                    editor.OpenFinish(target);
                }
                return;
            }

            // Statuses that are not closed are changed directly, without the finish panel.
            var saved = await _orders.ChangeStatusAsync(editor.Id, target.Id, note: null, me?.Id, me?.FullName);
            _dialogs?.ShowToast(L(SharedResources.Title_Information), string.Format(L(OrderResources.Info_Finished), saved.OrderNumber, target.Name), NotificationType.Success);
            await OpenEditorFromEntityAsync(saved);
            await LoadOrdersAsync();
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), ex.Message, NotificationType.Error);
        }
    }

    [RelayCommand]
    private void CancelFinish()
    {
        // Only hides the panel; the chosen finish status is left as it is on the editor.
        if (Editor is not null) Editor.IsFinishOpen = false;
    }

    [RelayCommand]
    private async Task ConfirmFinishAsync()
    {
        var editor = Editor;
        if (_orders is null || editor is null || editor.FinishStatus is null) return;

        // The dialog is a gate: every reason to stop shows here, never underneath it.
        if (editor.FinishCreateInvoice && !string.IsNullOrWhiteSpace(editor.PaidNowText))
        {
            // The payment text is checked only when an invoice is requested and the text is not
            // blank. "-1" or unparsable text stops the finish.
            var paid = TryDecimal(editor.PaidNowText);
            if (!paid.HasValue || paid.Value < 0)
            {
                _dialogs?.ShowToast(L(SharedResources.Title_Information), L(OrderResources.Finish_InvalidPayment), NotificationType.Warning);
                return;
            }
        }

        // Checked after the payment check, so an invalid payment is reported first.
        if (editor.FinishNeedsCustomer)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), L(OrderResources.Error_NeedsCustomer), NotificationType.Warning);
            return;
        }

        try
        {
            var me = _auth?.CurrentUser;
            // The request takes the editor's already-computed PaidNow and Discount values, not the
            // raw payment text checked above.
            var saved = await _orders.FinishOrderAsync(new FinishOrderRequest
            {
                OrderId = editor.Id,
                StatusId = editor.FinishStatus.Id,
                CreateInvoice = editor.FinishCreateInvoice,
                PaidNow = editor.PaidNow,
                DiscountAmount = editor.Discount,
                DiscountScope = editor.DiscountScope,
                Note = editor.FinishNote,
            }, me?.Id, me?.FullName);

            _dialogs?.ShowToast(L(SharedResources.Title_Information), string.Format(L(OrderResources.Info_Finished), saved.OrderNumber, editor.FinishStatus.Name), NotificationType.Success);
            // A receipt prints only when finishing produced an invoice; like the other automatic
            // print, it is not awaited.
            if (saved.InvoiceId is not null)
                _ = PrintReceiptAsync(saved.Id);
            // The editor is rebuilt from the returned order, so the panel closes and the new
            // status shows.
            await OpenEditorFromEntityAsync(saved);
            await LoadOrdersAsync();
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), ex.Message, NotificationType.Error);
        }
    }

    [RelayCommand]
    private async Task TakeDepositAsync()
    {
        var editor = Editor;
        if (_orders is null || editor is null || !editor.CanTakeDeposit) return;

        // Here the deposit must be above 0. SaveAsync, by contrast, also accepts blank text or 0
        // and simply skips the deposit.
        var amount = TryDecimal(editor.DepositText);
        if (amount is null || amount <= 0)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), L(OrderResources.Error_InvalidDeposit), NotificationType.Warning);
            return;
        }

        ServiceOrder? saved = null;
        try
        {
            var me = _auth?.CurrentUser;
            // Pending edits are stored first, so the deposit is added to the saved version. If
            // validation stops the save, no deposit is taken.
            saved = await SaveEditorAsync(editor);
            if (saved is null) return;

            saved = await _orders.AddDepositAsync(saved.Id, amount.Value, note: null, me?.Id, me?.FullName);
            _dialogs?.ShowToast(L(SharedResources.Title_Information), string.Format(L(OrderResources.Info_DepositAdded), amount.Value.ToString(Formats.Money)), NotificationType.Success);

            await OpenEditorFromEntityAsync(saved);
            await LoadOrdersAsync();
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), ex.Message, NotificationType.Error);
            if (saved is not null)
                await ReopenAfterFailureAsync(saved, editor.DepositText);
        }
    }

    [RelayCommand]
    private async Task RefundDepositsAsync()
    {
        var editor = Editor;
        if (_orders is null || editor is null || !editor.CanRefund) return;

        try
        {
            // When _dialogs is null there is no prompt, and the refund goes ahead. The prompt
            // shows the editor's NetPaidDisplay amount.
            if (_dialogs is not null
                && !await _dialogs.ShowConfirmationAsync(L(SharedResources.Title_Information), string.Format(L(OrderResources.Info_RefundConfirm), editor.NetPaidDisplay)))
                return;

            var me = _auth?.CurrentUser;
            var saved = await _orders.RefundDepositsAsync(editor.Id, note: null, me?.Id, me?.FullName);
            _dialogs?.ShowToast(L(SharedResources.Title_Information), L(OrderResources.Info_Refunded), NotificationType.Success);
            await OpenEditorFromEntityAsync(saved);
            await LoadOrdersAsync();
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), ex.Message, NotificationType.Error);
        }
    }

    /// <summary>
    /// Creates a rework order from the order under edit and opens it.
    /// </summary>
    [RelayCommand]
    private async Task ReworkOrderAsync()
    {
        var editor = Editor;
        if (_orders is null || editor is null || !editor.CanRework) return;

        try
        {
            var me = _auth?.CurrentUser;
            // The returned order is the new rework order. The toast names both order numbers, and
            // the editor switches to the new order.
            var saved = await _orders.CreateReworkAsync(editor.Id, note: null, me?.Id, me?.FullName);
            _dialogs?.ShowToast(L(SharedResources.Title_Information), string.Format(L(OrderResources.Info_Reworked), saved.OrderNumber, editor.OrderNumber), NotificationType.Success);
            await OpenEditorFromEntityAsync(saved);
            await LoadOrdersAsync();
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), ex.Message, NotificationType.Error);
        }
    }

    [RelayCommand]
    private async Task PrintOrderReceiptAsync()
    {
        var editor = Editor;
        // An order that has never been stored has no receipt to print.
        if (_orders is null || editor is null || editor.IsNew) return;
        await PrintReceiptAsync(editor.Id);
        // PrintReceiptAsync reports no outcome, so this message follows every attempt that reaches
        // this line.
        _dialogs?.ShowToast(L(SharedResources.Title_Information), L(OrderResources.Info_ReceiptPrinted), NotificationType.Information);
    }

    /// <summary>Prints the receipt of an order with the current user as cashier. Failures are only logged.</summary>
    private async Task PrintReceiptAsync(int orderId)
    {
        if (_printing is null || _orders is null) return;
        try
        {
            var receipt = await _orders.GetReceiptAsync(orderId);
            if (receipt is null) return;
            // The cashier is the user signed in at print time, not the user who created the order.
            receipt.CashierName = _auth?.CurrentUser?.FullName;
            await _printing.PrintServiceOrderReceiptAsync(receipt);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Could not print the receipt for service order {OrderId}", orderId);
        }
    }

    [RelayCommand]
    private async Task PrintOrderLabelAsync()
    {
        var editor = Editor;
        if (_orders is null || _printing is null || editor is null || editor.IsNew) return;
        try
        {
            var receipt = await _orders.GetReceiptAsync(editor.Id);
            if (receipt is null)
               return;
            
            // The label call returns a success flag, which chooses between the success and warning
            // toasts. Thrown exceptions show as error toasts.
            var ok = await _printing.PrintServiceOrderLabelAsync(receipt);

            _dialogs?.ShowToast(L(SharedResources.Title_Information), L(ok ? OrderResources.Info_LabelPrinted : OrderResources.Error_LabelPrint),
                    ok ? NotificationType.Success : NotificationType.Warning);
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(L(SharedResources.Title_Information), ex.Message, NotificationType.Error);
        }
    }

    /// <summary>
    /// Blank or unparsable text gives null. Read as the editor's own figures are ("12,5" or "12.5").
    /// </summary>
    private static decimal? TryDecimal(string? value) => DecimalParser.TryParse(value);

    /// <summary>Loads the filtered list of orders.</summary>
    private async Task LoadOrdersAsync()
    {
        if (_orders is null) return;
        try
        {
            // A pending option sets PendingOnly; a status option sets StatusId to that status; the
            // All option sets neither. The search text is sent as typed.
            var filter = new ServiceOrderFilter
            {
                Search = SearchQuery,
                StatusId = SelectedFilter?.StatusId,
                PendingOnly = SelectedFilter?.Key == OrderFilterKeys.Pending,
            };

            // The old rows are cleared only after the new ones arrive, so on an error the previous
            // list stays on screen.
            var rows = await _orders.GetOrdersAsync(filter);
            _items.Clear();
            foreach (var row in rows)
                _items.Add(new ServiceOrderRowViewModel(row));

            HasItems = _items.Count > 0;
            IsEmpty = _items.Count == 0;
            // A count of 1 uses the singular text. Every other count, including 0, goes into the
            // plural format.
            CountText = _items.Count == 1 ? L(OrderResources.Count_One) : string.Format(L(OrderResources.Count_Many), _items.Count);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to load the service order list");
        }
    }
}
