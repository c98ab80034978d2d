/*
 * Part of the point-of-sale view model: it wires the screen's services and message subscriptions,
 * builds the category tiles and quick-button grid, and turns parked sales into list rows. Category
 * tiles and section headers set or clear ActiveCategoryFilterId; selecting a tile always sets it,
 * while a header or the toggle method clears it when the same category is picked again. Quick
 * buttons are numbered by display order, with each category button placed with the action buttons
 * that share its order. Each suspended record's JSON is read into a summary row, and restoring one
 * re-fetches the record before loading it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Serilog;

using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Stations;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.QuickButtons;
using JalneVik.Desktop.Views.Customers;
using JalneVik.Infrastructure.Data;


namespace JalneVik.Desktop.ViewModels.POS
{
    public partial class PosViewModel : ViewModelBase
    {
        /// <summary>
        /// Every service field is assigned once in the constructor and never replaced, so the view
        /// model keeps the same instances for its whole life.
        /// </summary>
        private readonly IInvoiceService _invoiceService;
        private readonly IProductService _productService;
        private readonly IQuickButtonService _quickButtonService;
        private readonly ICategoryService _categoryService;
        private readonly IDialogService _dialogService;
        private readonly IAuthService _authService;
        private readonly ICustomerService _customerService;
        private readonly IHardwarePrintingService _printService;
        private readonly ICashDrawerService _cashDrawerService;
        private readonly IPosDiagnosticService _diagnosticLogService;
        private readonly ILoyaltyService _loyaltyService;
        private readonly ISettingsService _settingsService;
        private readonly IUserPreferencesService _preferencesService;
        private readonly IA4DocumentService _a4InvoicePrintService;
        private readonly IShortcutService _shortcutService;
        private readonly IBarcodeService _barcodeService;
        private readonly IViewNavigationService _navigationService;
        private readonly ILocalizationService _localizationService;
        private readonly IErrorTranslationService _errorHandler;

        /// <summary>
        /// The constructor assigns services and runs initializers in a set order; the subscriptions
        /// are registered only after the layout, shortcut, data-load and event-handler initializers
        /// have run.
        /// </summary>
        public PosViewModel(
            IInvoiceService invoiceService,
            IProductService productService,
            IQuickButtonService quickButtonService,
            IDialogService dialogService,
            IAuthService authService,
            ICustomerService customerService,
            IHardwarePrintingService receiptService,
            ICashDrawerService cashDrawerService,
            IPosDiagnosticService posDiagnosticService,
            ILoyaltyService loyaltyService,
            ISettingsService settingsService,
            IA4DocumentService a4Service,
            IShortcutService shortcutService,
            ILocalizationService localizationService,
            IBarcodeService barcodeService,
            IViewNavigationService navigationService,
            ICategoryService categoryService,
            IErrorTranslationService errorTranslationService,
            IUserPreferencesService userPreferencesService)
        {
            _errorHandler = errorTranslationService;
            _localizationService = localizationService;
            _headerText = BuildHeaderText();
            _statusText = L("");
            _primaryAmountText = "";
            _secondaryAmountText = "";
            _hintText = L("");
            _invoiceService = invoiceService;
            _productService = productService;
            _quickButtonService = quickButtonService;
            _categoryService = categoryService;
            _dialogService = dialogService;
            _authService = authService;
            // InitializeCurrentUser runs when only the fields assigned above it are set; customer,
            // printing, drawer, loyalty, settings and the other fields below are still null here,
            // so it must not depend on them unless this call is moved down.
            InitializeCurrentUser();
            _customerService = customerService;
            _printService = receiptService;
            _cashDrawerService = cashDrawerService;
            _diagnosticLogService = posDiagnosticService;
            _loyaltyService = loyaltyService;
            _settingsService = settingsService;
            _preferencesService = userPreferencesService;
            _a4InvoicePrintService = a4Service;
            _shortcutService = shortcutService;
            _barcodeService = barcodeService;
            _navigationService = navigationService;
            // The four initializers run after every service field has been assigned, so any of
            // those fields they use is available.
            InitializeLayout();
            InitializeShortcuts();
            InitializeDataLoad();
            InitializeEventHandlers();

            // WeakReferenceMessenger keeps only a weak reference to this recipient, so these
            // registrations do not keep the view model alive on their own.
            WeakReferenceMessenger.Default.Register<InvoiceTotalsRefreshMessage>(this, OnInvoiceTotalsRefresh);
            WeakReferenceMessenger.Default.Register<UserPreferenceChangedMessage>(this, OnUserPreferenceChanged);
            WeakReferenceMessenger.Default.Register<BrandingUpdatedMessage>(this, OnBrandingUpdated);
            WeakReferenceMessenger.Default.Register<CustomerUpdatedMessage>(this, OnCustomerUpdated);
        }

        /// <summary>
        /// Builds the tile list for one level of the category tree: one leading tile, then the
        /// direct children of activeId sorted by name.
        /// </summary>
        private List<PosGridItemBase> PrepareCategoryTiles(int activeId)
        {
            // Determine whether the active category has a parent (to show a Parent tile).
            var activeCategory = _categoryList.FirstOrDefault(c => c.Id == activeId);
            // If activeId matches no category, or the category has no parent, parentCategory stays
            // null and the leading tile becomes the global tile with id -1.
            var parentCategory = (activeCategory != null && activeCategory.ParentCategoryId.HasValue)
                ? _categoryList.FirstOrDefault(c => c.Id == activeCategory.ParentCategoryId.Value)
                : null;

            // Example: with active category 5 whose parent is 2, the first tile targets 2; with
            // active 2 and no parent, the first tile is the global one with id -1.
            var tiles = new List<PosGridItemBase>
            {
                parentCategory != null
                    ? NewCategoryTile(parentCategory.Id, parentCategory.Name)
                    : NewCategoryTile(-1, L("Pos.Category.Global"))
            };

            // Child category tiles
            foreach (var cat in _categoryList
                .Where(c => c.ParentCategoryId == activeId)
                .OrderBy(c => c.Name))
            {
                tiles.Add(new PosSectionTileItem
                {
                    TargetCategoryId = cat.Id,
                    Label = cat.Name,
                    Color = GetCategoryDotColor(cat.Id),
                    ImagePath = cat.ImagePath
                });
            }

            return tiles;
        }

        /// <summary>
        /// Unlike the header command and ToggleCategoryTileAsync, picking a tile always sets the
        /// filter and never clears it, even when that category is already active.
        /// </summary>
        [RelayCommand]
        private void SelectCategoryTile(PosSectionTileItem? tile)
        {
            if (tile == null) return;
            ActiveCategoryFilterId = tile.TargetCategoryId;
        }

        private async Task ToggleCategoryTileAsync(int categoryId)
        {
            // Example: with the filter at 4, toggling 4 sets it to null and toggling 6 sets it to
            // 6.
            var current = ActiveCategoryFilterId;

            // Toggle: clicking active category clears the filter
            ActiveCategoryFilterId = current == categoryId ? null : categoryId;
        }

        [RelayCommand]
        private void SelectCategoryHeader(PosSectionHeaderItem? header)
        {
            if (header == null) return;

            // Toggle: clicking active header collapses to "All"
            ActiveCategoryFilterId = ActiveCategoryFilterId == header.CategoryId ? null : header.CategoryId;
        }

        [RelayCommand]
        private void ClearCategoryFilter() => ActiveCategoryFilterId = null;

        /// <summary>
        /// Prepares the complete grid items list: category headers (empty cells)
        /// followed by quick action buttons.
        /// </summary>
        private static ObservableCollection<PosGridItemBase> PrepareGridItems(List<QuickButton> quickButtons)
        {
            // Null entries are dropped first. OrderBy is a stable sort, so buttons with the same
            // DisplayOrder keep their order from the input list.
            var qbSorted = quickButtons.Where(qb => qb != null).OrderBy(qb => qb.DisplayOrder).ToList();

            // 1. Filter out category header entries (IsHeader == true)
            var actionButtons = qbSorted.Where(qb => !qb.IsCategoryButton).ToList();

            // With no action buttons, every entry is a category button and all of them are
            // numbered 1, 2, 3… in display order.
            if (actionButtons.Count == 0)
            {
                // No action buttons — number every entry in order
                var simpleItems = new List<PosGridItemBase>();
                int n = 1;
                foreach (var qb in qbSorted)
                {
                    var vm = new QuickButtonViewModel(qb, lazyThumbnail: true) { BadgeNumber = n++ };
                    simpleItems.Add(new PosButtonItem { ButtonVm = vm });
                }

                return new ObservableCollection<PosGridItemBase>(simpleItems);
            }

            // 2. Build sorted list: headers first, then each action button in sort order.
            var headerOrders = actionButtons.Select(qb => qb.DisplayOrder).ToHashSet();
            var items = new List<PosGridItemBase>();
            int num = 1;

            // Headers that do not share a sort order with an action button
            foreach (var header in qbSorted.Where(qb => qb.IsCategoryButton && !headerOrders.Contains(qb.DisplayOrder)))
            {
                var vm = new QuickButtonViewModel(header, lazyThumbnail: true) { BadgeNumber = num++ };
                items.Add(new PosButtonItem { ButtonVm = vm });
            }

            // Each action button, together with the entries sharing its sort order
            foreach (var action in actionButtons.GroupBy(qb => qb.DisplayOrder).Select(g => g.First()))
            {
                // Every remaining entry has an order in the set, so each non-null button ends up
                // in the grid exactly once and the badges run without gaps.
                foreach (var entry in qbSorted.Where(qb => qb.DisplayOrder == action.DisplayOrder))
                {
                    var hVm = new QuickButtonViewModel(entry, lazyThumbnail: true) { BadgeNumber = num++ };
                    items.Add(new PosButtonItem { ButtonVm = hVm });
                }
            }

            return new ObservableCollection<PosGridItemBase>(items);
        }

        /// <summary>
        /// Builds the section header items from the given quick buttons.
        /// </summary>
        private static ObservableCollection<PosSectionHeaderItem> PrepareSectionHeaders(List<QuickButton> qbSorted)
        {
            // The list is sorted again by DisplayOrder here, so header order does not rely on the
            // caller's sorting.
            return new ObservableCollection<PosSectionHeaderItem>(
                qbSorted
                    .Where(qb => qb.IsCategoryButton)
                    .OrderBy(qb => qb.DisplayOrder)
                    .Select(qb => new PosSectionHeaderItem
                    {
                        CategoryButton = qb
                    }));
        }

        // ===== Suspended Invoice Summaries =====

        private void RefreshSuspendedInvoiceSummaries()
        {
            // Each suspended invoice's Data is parsed on its own, so a record that cannot be read
            // is skipped and the rest are still listed.
            var summaries = new List<SuspendedInvoiceSummary>();

            foreach (var suspended in SuspendedInvoices)
            {
                try
                {
                    // GetProperty("Items") throws when the array is missing. A missing array,
                    // malformed JSON or a value of the wrong type lands in the catch below, and
                    // that record is dropped.
                    var invoiceData = JsonSerializer.Deserialize<JsonElement>(suspended.Data);
                    var items = invoiceData.GetProperty("Items").EnumerateArray().ToList();

                    // A customer name is taken only when it is a JSON string. Null, a missing
                    // property or any other kind gives null, which becomes the walk-in label
                    // below.
                    var customerName = invoiceData.TryGetProperty("CustomerName", out var custNameEl)
                        && custNameEl.ValueKind == JsonValueKind.String
                            ? custNameEl.GetString()
                            : null;

                    // The order number is set only when the property found is an object holding a
                    // numeric OrderSequence. Any other shape leaves it null instead of failing the
                    // record.
                    int? orderNumber = invoiceData.TryGetProperty("", out var orderEl)
                        && orderEl.ValueKind == JsonValueKind.Object
                        && orderEl.TryGetProperty("OrderSequence", out var osEl)
                        && osEl.ValueKind == JsonValueKind.Number
                            ? osEl.GetInt32()
                            : null;

                    var (tableId, tableName) = TableAssignmentFromJson(invoiceData);

                    // Index is summaries.Count + 1, so the numbering counts only records that were
                    // read. Example: with three records and the second unreadable, the rows get
                    // indexes 1 and 2.
                    summaries.Add(new SuspendedInvoiceSummary
                    {
                        Invoice = suspended,
                        OrderNumber = orderNumber,
                        TableId = tableId,
                        TableName = tableName,
                        SuspendedAtLocal = suspended.SuspendedAt.ToLocalTime(),
                        ItemCount = items.Count,
                        // The amount due as parked; a sale parked without it shows its lines' sum.
                        Total = invoiceData.TryGetProperty("Total", out var totalEl)
                            ? totalEl.GetDecimal()
                            : items.Sum(i => i.GetProperty("TotalWithVat").GetDecimal()),
                        CustomerName = string.IsNullOrWhiteSpace(customerName)
                            ? L("Pos.WalkInCustomer")
                            : customerName,
                        Index = summaries.Count + 1
                    });
                }
                catch (Exception ex)
                {
                    // The failure is only logged. The record stays in SuspendedInvoices but gets
                    // no summary row.
                    Log.Warning(ex, "Suspended invoice {Id} could not be read", suspended.Id);
                }
            }

            // The whole collection is replaced in a single assignment rather than edited item by
            // item.
            SuspendedInvoiceSummaries = new ObservableCollection<SuspendedInvoiceSummary>(summaries);
        }

        /// <summary>
        /// Restores a suspended invoice by its record.
        /// </summary>
        [RelayCommand]
        private async Task RestoreSuspendedInvoiceAsync(SuspendedInvoice invoice)
        {
            // Re-fetch from DB to guard against concurrent pickup by another station
            // (event-driven summary list could be a few ms stale).
            var fresh = await _invoiceService.GetSuspendedInvoiceByIdAsync(invoice.Id);
            // A null result means the record no longer exists. The list is reloaded so the stale
            // row disappears.
            if (fresh == null)
            {
                await LoadSuspendedInvoicesAsync();
                StickyNoteText = L("Pos.Suspended.LoadFailed");
                return;
            }

            // SelectInvoiceAsync with null is awaited to completion before the fetched record is
            // loaded, so the two steps never overlap.
            await SelectInvoiceAsync(null!);
            // The re-fetched record is loaded, not the one passed in, so the data restored is what
            // the database returned just now.
            await LoadInvoiceFromJson(fresh);
        }

    }
}
