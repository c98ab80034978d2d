/*
 * Backs an audit log screen: it keeps filter state (date range, quick date period, search text,
 * entity and action type) and the pages of log rows fetched from the audit service. Every filter
 * change handler recounts the active filters and calls LoadLogsAsync with reset, which restarts at
 * page 1. IsLoading keeps loads from overlapping, and a reset requested while one runs is
 * remembered in _reloadPending and run when that load ends. LoadNextPageAsync appends pages, and a
 * 60-second timer, started by OnActivated and stopped by OnDeactivated, reloads the current page
 * in place. Messenger registrations open an invoice panel and rebuild the entity labels.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Desktop.ViewModels.Audit
{
    /// <summary>
    /// ViewModel for the Audit Log screen.
    /// Displays a paginated list of system events with filtering capabilities.
    /// </summary>
    public partial class AuditLogViewModel : ViewModelBase
    {
        private readonly ILocalizationService _localizationService;
        private readonly IAuditService _auditService;
        private readonly IViewNavigationService _navigationService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Holds every page loaded so far, in order. LoadLogsAsync clears, trims and appends it in
        /// place and never assigns a new collection.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<AuditLogListItemDto> _auditLogs = new();

        /// <summary>
        /// Also acts as the guard against overlapping loads, and OpenInvoiceDetailsAsync sets it
        /// too.
        /// </summary>
        [ObservableProperty]
        private bool _isLoading;

        [ObservableProperty]
        private DateTimeOffset? _startDate;

        [ObservableProperty]
        private DateTimeOffset? _endDate;

        /// <summary>
        /// Capped at 50 characters by OnSearchTermChanged.
        /// </summary>
        [ObservableProperty]
        private string _searchTerm;

        [ObservableProperty]
        private AuditActionType? _selectedActionType;

        /// <summary>
        /// Counts the filter groups in use, from 0 to 4, since both dates together count as one.
        /// Only UpdateActiveFilterCount sets it.
        /// </summary>
        [ObservableProperty]
        private int _activeFilterCount;

        /// <summary>
        /// Static so the _entities field initializer can call it, since field initializers cannot
        /// use instance members. It resolves the service from App.Services on each call and returns
        /// the key itself when no service is registered or Get yields null.
        /// </summary>
        private static string L(string key)
        {
            return (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;
        }

        /// <summary>
        /// Neither property is raised by collection changes, so OnIsLoadingChanged and the finally
        /// block of LoadLogsAsync notify them. While a next page loads over existing rows both are
        /// false, so the list stays visible.
        /// </summary>
        public bool ShowEmptyState => !IsLoading && (AuditLogs == null || AuditLogs.Count == 0);

        public bool ShowLoadingState => IsLoading && (AuditLogs == null || AuditLogs.Count == 0);

        partial void OnIsLoadingChanged(bool value)
        {
            OnPropertyChanged(nameof(ShowEmptyState));
            OnPropertyChanged(nameof(ShowLoadingState));
        }

        partial void OnStartDateChanged(DateTimeOffset? value)
        {
            // Only a manual date change clears the quick filter, checks and loads here:
            // SetDateFilter sets _isInitializingDates while it writes both dates (the range is
            // inverted between the two writes) and loads once both are written.
            if (_isInitializingDates) return;
            SelectedQuickFilter = null;

            ValidateDateRange();
            UpdateActiveFilterCount();
            LoadLogsAsync(true);
        }

        partial void OnEndDateChanged(DateTimeOffset? value)
        {
            if (_isInitializingDates) return;
            SelectedQuickFilter = null;

            ValidateDateRange();
            UpdateActiveFilterCount();
            LoadLogsAsync(true);
        }

        /// <summary>
        /// Only warns with a toast, and an inverted range is still queried as it stands. It also
        /// starts a page-1 load, so the date handlers request two in a row and the second only
        /// marks a pending reset while the first runs.
        /// </summary>
        private void ValidateDateRange()
        {
            if (StartDate.HasValue && EndDate.HasValue && StartDate.Value > EndDate.Value)
            {
                _dialogService.ShowToast(L("Common.Warning"),
                    L("Audit.FilterDateInvalid"),
                    JalneVik.Desktop.Services.NotificationType.Warning);
            }
            LoadLogsAsync(true);
        }

        partial void OnSearchTermChanged(string value)
        {
            // Input over 50 characters is cut back to its first 50. Assigning SearchTerm re-enters
            // this handler with the 50-character value, which counts and loads, and then this
            // outer call counts and requests a load too. A pasted 60-character string, for
            // example, is searched as its first 50 characters and a warning toast is shown.
            if (value?.Length > 50)
            {
                SearchTerm = value.Substring(0, 50);
                _dialogService.ShowToast(L("Common.Warning"), L("Audit.SearchTooLong"), JalneVik.Desktop.Services.NotificationType.Warning);
            }

            UpdateActiveFilterCount();
            LoadLogsAsync(true);
        }

        /// <summary>
        /// Also reached from UpdateFilteredActions when an entity switch drops the chosen action.
        /// </summary>
        partial void OnSelectedActionTypeChanged(AuditActionType? value)
        {
            UpdateActiveFilterCount();
            LoadLogsAsync(true);
        }

        /// <summary>
        /// Both members expose the same list instance. An empty Value means no entity filter, and
        /// UpdateActiveFilterCount and UpdateFilteredActions treat the first entry that way. Labels
        /// are resolved through L once, when the view model is built.
        /// </summary>
        public List<EntityFilterItem> Entities => _entities;
        private readonly List<EntityFilterItem> _entities = new()
        {
            new EntityFilterItem(L("Audit.Filter.Entities.All"),             "",               "Icon.All"),
            new EntityFilterItem(L("Audit.Filter.Entities.Product"),         "Product",        "Icon.Product"),
            new EntityFilterItem(L("Audit.Filter.Entities.Customer"),        "Customer",       "Icon.Customer"),
            new EntityFilterItem(L("Audit.Filter.Entities.DiscountGroup"),   "DiscountGroup",  "Icon.DiscountGroup"),
            new EntityFilterItem(L("Audit.Filter.Entities.PaymentPlan"),     "PaymentPlan",    "Icon.PaymentPlan"),
            new EntityFilterItem(L("Audit.Filter.Entities.CustomerCredit"),  "CustomerCredit", "Icon.CustomerCredit"),
            new EntityFilterItem(L("Audit.Filter.Entities.ExchangeRate"),    "ExchangeRate",   "Icon.ExchangeRate"),
            new EntityFilterItem(L("Audit.Filter.Entities.Invoice"),         "Invoice",        "Icon.Invoice"),
            new EntityFilterItem(L("Audit.Filter.Entities.LoginAttempt"),    "LoginAttempt",   "Icon.LoginAttempt"),
            new EntityFilterItem(L("Audit.Filter.Entities.System"),          "System",         "Icon.System")
        };

        /// <summary>
        /// Choices offered for the action filter, whose first item is null for all actions.
        /// UpdateFilteredActions replaces the whole collection instead of editing it.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<AuditActionType?> _filteredActionTypes = null!;

        /// <summary>
        /// Built once in the constructor as null followed by every AuditActionType value, and used
        /// whenever no entity is chosen.
        /// </summary>
        private List<AuditActionType?> _allActionTypes = null!;

        /// <summary>
        /// Holds the period key last applied by SetDateFilter, or null after a manual date change
        /// or a toggle off.
        /// </summary>
        [ObservableProperty]
        private string _selectedQuickFilter;

        /// <summary>
        /// One-based page number sent to the service. Any reset load sets it back to 1, and
        /// LoadNextPageAsync advances it.
        /// </summary>
        [ObservableProperty]
        private int _currentPage = 1;

        [ObservableProperty]
        private int _pageSize = 50;

        /// <summary>
        /// Starts true, and LoadLogsAsync then sets it from the size of each fetched page.
        /// </summary>
        [ObservableProperty]
        private bool _hasMore = true;

        [ObservableProperty]
        private EntityFilterItem _selectedEntity;

        [ObservableProperty]
        private bool _isInvoiceDetailsOpen;

        [ObservableProperty]
        private Invoice _selectedInvoiceDetails;
        private readonly IInvoiceService _invoiceService;
        private readonly IA4DocumentService _a4Service;
        /// <summary>
        /// Created stopped in the constructor, so it only ticks between OnActivated and
        /// OnDeactivated.
        /// </summary>
        private readonly DispatcherTimer _autoRefreshTimer;
        private bool _isInitializingDates;
        /// <summary>
        /// Set by a reset request that arrives while IsLoading is true. LoadLogsAsync clears it and
        /// runs one reset load after the current load ends, so several such requests merge into
        /// one.
        /// </summary>
        private bool _reloadPending;

        public AuditLogViewModel(IAuditService auditService, IViewNavigationService navigationService, IInvoiceService invoiceService, IDialogService dialogService, IA4DocumentService a4Service, ILocalizationService localizationService)
        {
            _auditService = auditService;
            _navigationService = navigationService;
            _invoiceService = invoiceService;
            _dialogService = dialogService;
            _a4Service = a4Service;
            _localizationService = localizationService;

            _allActionTypes = new List<AuditActionType?> { null };         // index 0 = "All Actions"
            _allActionTypes.AddRange(Enum.GetValues<AuditActionType>().Cast<AuditActionType?>());

            FilteredActionTypes = new ObservableCollection<AuditActionType?>(_allActionTypes);

            // WeakReferenceMessenger holds this recipient weakly, and the handler starts the
            // invoice fetch without awaiting it.
            WeakReferenceMessenger.Default.Register<OpenInvoiceDetailsMessage>(this, (r, m) => _ = OpenInvoiceDetailsAsync(m.InvoiceId));

            // Changing SelectedEntity from null fires OnSelectedEntityChanged, which starts the
            // first page-1 load. The LoadLogsAsync call at the end of the constructor then
            // normally finds IsLoading set and returns without a pending reset. Assigning null to
            // the already null SelectedActionType raises no change.
            SelectedEntity = Entities[0];
            SelectedActionType = null;
            // On a branding update the entity entries are rebuilt with labels read again through
            // L, a change for FormattedTitleSubtitle is raised and page 1 is reloaded.
            WeakReferenceMessenger.Default.Register<BrandingUpdatedMessage>(this, (r, m) =>
            {
                Entities.Clear();
                Entities.Add(new EntityFilterItem(L("Audit.Filter.Entities.All"), "", "Icon.All"));
                Entities.Add(new EntityFilterItem(L("Audit.Filter.Entities.Product"), "Product", "Icon.Product"));
                Entities.Add(new EntityFilterItem(L("Audit.Filter.Entities.Customer"), "Customer", "Icon.Customer"));
                Entities.Add(new EntityFilterItem(L("Audit.Filter.Entities.DiscountGroup"), "DiscountGroup", "Icon.DiscountGroup"));
                Entities.Add(new EntityFilterItem(L("Audit.Filter.Entities.PaymentPlan"), "PaymentPlan", "Icon.PaymentPlan"));
                Entities.Add(new EntityFilterItem(L("Audit.Filter.Entities.CustomerCredit"), "CustomerCredit", "Icon.CustomerCredit"));
                Entities.Add(new EntityFilterItem(L("Audit.Filter.Entities.ExchangeRate"), "ExchangeRate", "Icon.ExchangeRate"));
                Entities.Add(new EntityFilterItem(L("Audit.Filter.Entities.Invoice"), "Invoice", "Icon.Invoice"));
                Entities.Add(new EntityFilterItem(L("Audit.Filter.Entities.LoginAttempt"), "LoginAttempt", "Icon.LoginAttempt"));
                Entities.Add(new EntityFilterItem(L("Audit.Filter.Entities.System"), "System", "Icon.System"));

                OnPropertyChanged("FormattedTitleSubtitle");
                _ = LoadLogsAsync(true);
            });

            // The tick loads without reset, so CurrentPage stays put and LoadLogsAsync replaces
            // the last shown page rather than starting over. A tick that lands during a load is
            // dropped by the IsLoading check.
            _autoRefreshTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(60) };
            _autoRefreshTimer.Tick += (s, e) => _ = LoadLogsAsync(reset: false);
            
            _ = LoadLogsAsync();
        }

        public void OnActivated()
        {
            _autoRefreshTimer?.Start();
        }

        public void OnDeactivated()
        {
            _autoRefreshTimer?.Stop();
        }

        /// <summary>
        /// Shares IsLoading with LoadLogsAsync, so log loads requested during the fetch return
        /// early and resets are only recorded as pending. A missing invoice leaves the panel
        /// closed, and any exception is swallowed, leaving the panel as it was.
        /// </summary>
        [RelayCommand]
        public async Task OpenInvoiceDetailsAsync(int invoiceId)
        {
            try
            {
                IsLoading = true;
                var invoice = await _invoiceService.GetByIdAsync(invoiceId);
                if (invoice != null)
                {
                    SelectedInvoiceDetails = invoice;
                    IsInvoiceDetailsOpen = true;
                }
            }
            catch (Exception)
            {
                // Sessizce atla
            }
            finally
            {
                IsLoading = false;
            }
        }

        [RelayCommand]
        private void CloseInvoiceDetails()
        {
            IsInvoiceDetailsOpen = false;
            SelectedInvoiceDetails = null;
        }

        /// <summary>
        /// Loads audit logs with current filter settings and pagination.
        /// </summary>
        /// <param name="reset">If true, resets pagination to page 1 and clears existing logs.</param>
        /// <returns>Task representing the asynchronous operation.</returns>
        /// <remarks>
        /// Prevents concurrent loads using IsLoading flag. Releases this flag on completion.
        /// </remarks>
        [RelayCommand]
        public async Task LoadLogsAsync(bool reset = false)
        {
            // The page is reset before the busy check. A reset arriving while a load is running
            // sets CurrentPage to 1 and is loaded once that load has ended.
            if (reset)
                CurrentPage = 1;

            // A non-reset call during a load, such as a timer tick or a next-page request, is
            // dropped. The |= operator keeps an earlier pending reset.
            if (IsLoading) { _reloadPending |= reset; return; }

            try
            {
                IsLoading = true;

                // Prepare parameters
                // The entries are stamped in UTC (AuditService), so the picked local days go
                // through ReportDays as the reports' periods do.
                DateTime? startDate = StartDate.HasValue ? ReportDays.StartUtc(StartDate.Value.DateTime) : null;
                // EndDate - tarih seçildiğinde o günün sonunu dahil et
                DateTime? endDate = null;
                if (EndDate.HasValue)
                {
                    var endDateTime = EndDate.Value.DateTime;
                    // The picked end day is made inclusive up to the last tick before the next
                    // local midnight.
                    endDate = ReportDays.Range(endDateTime, endDateTime).To;
                }
                // The filter values are copied into locals on the calling thread before Task.Run.
                // The background query therefore uses one consistent snapshot even if a filter
                // changes during the await.
                var actionType = SelectedActionType;
                var entityName = SelectedEntity?.Value;
                var searchTerm = SearchTerm;
                var currentPage = CurrentPage;
                var pageSize = PageSize;

                // Execute service in background
                List<AuditLogListItemDto> items = await Task.Run(() => _auditService.GetAuditLogsAsync(startDate, endDate, type: actionType, entity: entityName, search: searchTerm, page: currentPage, pageSize: pageSize));

                // Populate collection on UI thread
                if (reset || CurrentPage == 1)
                    AuditLogs.Clear();
                // A page already shown (the auto refresh reloads the current page) is replaced, not added again.
                while (AuditLogs.Count > (CurrentPage - 1) * PageSize) AuditLogs.RemoveAt(AuditLogs.Count - 1);

                // Worked example with PageSize 50 and CurrentPage 3: the loop above keeps the
                // first 100 rows. A first fetch of page 3 appends after them, and a timer reload
                // of page 3 drops its old 50 before adding the new ones.
                foreach (var item in items) AuditLogs.Add(item);

                // A short page marks the end, so 37 rows out of 50 sets HasMore false. A final
                // page of exactly 50 leaves it true, so one more request returns 0 rows and then
                // sets it false.
                HasMore = items.Count == PageSize;
            }
            catch (Exception ex)
            {
                // When the fetch throws, the collection is left untouched and the rows shown stay
                // as they were. The message comes from IErrorTranslationService when one is
                // registered, and from the exception otherwise.
                var msg = (App.Services?.GetService(typeof(IErrorTranslationService)) as IErrorTranslationService)?.GetFriendlyMessage(ex) ?? ex.Message;
                _dialogService.ShowToast(L("Common.Error"), msg, JalneVik.Desktop.Services.NotificationType.Error);
            }
            finally
            {
                IsLoading = false;

                // OnPropertyChanged for UI binding
                OnPropertyChanged(nameof(ShowEmptyState));
                OnPropertyChanged(nameof(ShowLoadingState));
            }
            // Runs after finally has cleared IsLoading, so the repeated call passes the busy
            // check. It resets CurrentPage again and reloads page 1 with the filters current at
            // that moment.
            if (_reloadPending) { _reloadPending = false; await LoadLogsAsync(reset: true); }
        }

        /// <summary>
        /// Each assignment that changes a value fires its own handler, and the first of these
        /// starts a reset load. The later calls, including the awaited one at the end, then find
        /// IsLoading set and only mark a pending reset, so the method can return before the cleared
        /// results arrive. When no filter changed, the final call does the load itself.
        /// </summary>
        [RelayCommand]
        public async Task ClearFiltersAsync()
        {
            StartDate = null;
            EndDate = null;
            SearchTerm = null;
            SelectedActionType = null;
            SelectedEntity = Entities[0];
            CurrentPage = 1;
            UpdateActiveFilterCount();
            await LoadLogsAsync(reset: true);
        }

        [RelayCommand]
        public async Task LoadNextPageAsync()
        {
            // Ignored during a load or after a short page. The page number is raised before
            // loading without reset, so the fetched rows are appended after those already shown.
            if (IsLoading || !HasMore) return;

            CurrentPage++;
            await LoadLogsAsync();
        }

        [RelayCommand]
        public void ShowDetails(AuditLogListItemDto log)
        {
            // A null row is ignored; otherwise the row's Id is passed as the navigation parameter
            // along with the detail key.
            if (log == null) return;
            _navigationService.NavigateTo("NavigationKeys.AuditDetail", log.Id);
        }

        /// <summary>
        /// Sets the date filter based on the selected period and updates SelectedQuickFilter.
        /// </summary>
        /// <param name="period">The period identifier (Today, Yesterday, Last7Days, Last30Days, ThisMonth).</param>
        [RelayCommand]
        private void SetDateFilter(string period)
        {
            // Picking the active period again switches it off. With the flag down, the null dates
            // go through the normal handlers, which reload page 1 without a date filter.
            if (SelectedQuickFilter == period)
            {
                SelectedQuickFilter = null;
                StartDate = null;
                EndDate = null;
                return;
            }

            // The flag is raised before the dates are assigned so that OnStartDateChanged and
            // OnEndDateChanged keep the quick filter instead of clearing it, and neither checks nor
            // loads the half-written range. The finally block lowers it even if an assignment
            // throws; once both dates are written the range is counted and loaded once.
            _isInitializingDates = true;
            SelectedQuickFilter = period;

            try
            {
                // Periods are matched by their key strings and count whole local days including
                // today. With today the 10th, Last7 gives the 4th to the 10th, Last30 goes back 29
                // days, and ThisMonth starts on the 1st. An unknown key matches no case, so the
                // dates stay as they were while SelectedQuickFilter still takes the key.
                var dateNow = DateTime.Today;
                switch (period)
                {
                    case var p when p == "Audit.Filter.Today":
                        StartDate = dateNow;
                        EndDate = dateNow;
                        break;
                    case var p when p == "Audit.Filter.Yesterday":
                        StartDate = dateNow.AddDays(-1);
                        EndDate = dateNow.AddDays(-1);
                        break;
                    case var p when p == "Audit.Filter.Last7":
                        StartDate = dateNow.AddDays(-6);
                        EndDate = dateNow;
                        break;
                    case var p when p == "Audit.Filter.Last30":
                        StartDate = dateNow.AddDays(-29);
                        EndDate = dateNow;
                        break;
                    case var p when p == "Audit.Filter.ThisMonth":
                        StartDate = new DateTime(dateNow.Year, dateNow.Month, 1);
                        EndDate = dateNow;
                        break;
                }
            }
            finally
            {
                _isInitializingDates = false;
            }
            UpdateActiveFilterCount();
            _ = LoadLogsAsync(true);
        }

        /// <summary>
        /// Rebuilds the action choices for the chosen entity. A missing or empty entity gives the
        /// full list; any other entity gives null followed by the actions GetFilteredActions allows
        /// for it.
        /// </summary>
        private void UpdateFilteredActions()
        {
            if (SelectedEntity == null || string.IsNullOrEmpty(SelectedEntity.Value))
            {
                FilteredActionTypes = new ObservableCollection<AuditActionType?>(_allActionTypes);
                return;
            }

            var entityValue = SelectedEntity.Value;
            var filtered = GetFilteredActions(entityValue);

            var newList = new List<AuditActionType?>();
            // "All Actions" seçeneği için null kullan
            AuditActionType? nullItem = null;
            newList.Add(nullItem); // "All Actions" için null
            newList.AddRange(filtered.Cast<AuditActionType?>());

            FilteredActionTypes = new ObservableCollection<AuditActionType?>(newList);

            // If current selection is not in the new list, reset it
            AuditActionType? currentSelection = SelectedActionType;
            // A selection outside the new list is cleared, which fires OnSelectedActionTypeChanged
            // and its reload. Switching to System while Create is chosen, for example, resets it,
            // since System allows only Backup and Restore.
            if (currentSelection != null && !filtered.Contains(currentSelection.Value))
            {
                SelectedActionType = null;
            }
        }

        /// <summary>
        /// Maps an entity key to the actions offered for it. Keys not listed get every
        /// AuditActionType value, and the null item for all actions is added by the caller, not
        /// here.
        /// </summary>
        private List<AuditActionType> GetFilteredActions(string entityName)
        {
            switch (entityName)
            {
                case "Product": 
                    return new List<AuditActionType> { AuditActionType.InventoryReceived, AuditActionType.InventoryDeducted, AuditActionType.StockAdjusted, AuditActionType.PriceOverride, AuditActionType.StockTransfer, AuditActionType.Create, AuditActionType.Update, AuditActionType.Delete };
                case "Customer": 
                    return new List<AuditActionType> { AuditActionType.Create, AuditActionType.Update, AuditActionType.Delete, AuditActionType.Activate, AuditActionType.Deactivate, AuditActionType.Prints, AuditActionType.Emails };
                case "DiscountGroup": 
                    return new List<AuditActionType> { AuditActionType.Create, AuditActionType.Update, AuditActionType.Delete, AuditActionType.Assign, AuditActionType.Unassign };
                case "PaymentPlan": 
                    return new List<AuditActionType> { AuditActionType.Create, AuditActionType.Update, AuditActionType.Delete, AuditActionType.Assign, AuditActionType.Unassign };
                case "CustomerCredit": 
                    return new List<AuditActionType> { AuditActionType.Create, AuditActionType.Update, AuditActionType.CustomerPaymentRecord, AuditActionType.ManualDebtAdded, AuditActionType.ManualDebtAdjusted };
                case "ExchangeRate": 
                    return new List<AuditActionType> { AuditActionType.Create, AuditActionType.Update, AuditActionType.RateSet, AuditActionType.CustomerPaymentRecord, AuditActionType.RateChange };
                case "Invoice": 
                    return new List<AuditActionType> { AuditActionType.InvoiceVoided, AuditActionType.Create, AuditActionType.Delete };
                case "LoginAttempt": 
                    return new List<AuditActionType> { AuditActionType.Login };
                case "System": 
                    return new List<AuditActionType> { AuditActionType.Backup, AuditActionType.Restore };
                default: 
                    return Enum.GetValues<AuditActionType>().ToList();
            }
        }

        private void UpdateActiveFilterCount()
        {
            int count = 0;
            // Both dates count as one filter, and the first entity entry with its empty Value is
            // not counted. For example, a start date and the search text abc, with all actions and
            // all entities, give 2.
            if (StartDate.HasValue || EndDate.HasValue) count++;
            if (SelectedActionType.HasValue) count++;
            if (SelectedEntity != null && !string.IsNullOrEmpty(SelectedEntity.Value)) count++;
            if (!string.IsNullOrEmpty(SearchTerm)) count++;
            
            ActiveFilterCount = count;
        }

        partial void OnSelectedEntityChanged(EntityFilterItem value)
        {
            // UpdateFilteredActions runs first, so an action choice it clears has already been
            // counted and loaded before this handler recounts and requests its own page-1 load.
            UpdateFilteredActions();
            UpdateActiveFilterCount();
            LoadLogsAsync(true);
        }

        // DTO entity filter item (lightweight)
        public record EntityFilterItem(string Name, string Value, string Icon);
    }
}
