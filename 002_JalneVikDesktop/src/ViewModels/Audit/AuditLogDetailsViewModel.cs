/*
 * Loads one audit log entry by id and turns it into what a details dialog binds to: a translated
 * change table, optional product line changes, an entity snapshot and, for some entity kinds, a
 * rebuilt document. The constructor stores the services and starts LoadDataAsync without awaiting
 * it. LoadDataAsync fetches the log, classifies it by EntityName and ActionType, fills Changes
 * through ProcessChanges and decides CanViewDocument. It then either pre-builds old and new states
 * with BuildFullSnapshotsAsync or opens the document at once with ViewDocumentAsync. The commands
 * only swap between those prepared objects, open or close the document view, or raise
 * RequestClose.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using JalneVik.Desktop.Services;

using static eaa.fkk;

namespace JalneVik.Desktop.ViewModels.Audit;

/// <summary>
/// ViewModel for displaying audit log details.
/// </summary>
public partial class AuditLogDetailsViewModel : ViewModelBase
{
    /// <summary>
    /// Set only by the parameterized constructor; the design-time constructor leaves every service
    /// null and never starts LoadDataAsync, so those instances stay empty.
    /// </summary>
    private readonly IAuditService _auditService;
    private readonly IInvoiceService _invoiceService;
    private readonly IPurchaseOrderService _purchaseOrderService;
    private readonly ICashDrawerService _cashDrawerService;
    private readonly ICustomerService _customerService;
    private readonly IProductService _productService;
    private readonly ISupplierService _supplierService;
    private readonly IAuthService _authService;
    /// <summary>
    /// Identifies the single log entry that LoadDataAsync fetches; nothing reassigns it after
    /// construction.
    /// </summary>
    private readonly int _auditLogId;

    /// <summary>
    /// Bound dialog size. ViewDocumentAsync sets it to 1100x750 for invoices, purchase orders and
    /// drawer sessions, and to 600 wide for adjustments and receipts. CloseDocument restores
    /// 600x500.
    /// </summary>
    [ObservableProperty]
    private double _modalWidth = 600;

    [ObservableProperty]
    private double _modalHeight = 500;

    /// <summary>
    /// Null until the audit service returns the entry; every command checks it or uses
    /// null-conditional access before reading EntityName.
    /// </summary>
    [ObservableProperty]
    private AuditLog? _log;
    [ObservableProperty]
    private bool _isLoading;
    [ObservableProperty]
    private string? _errorMessage;
    /// <summary>
    /// True only for Update, InvoiceEdit or LoyaltyReward logs that are neither loyalty entries nor
    /// of the EdC() entity. It enables the old/new toggle and stops LoadDataAsync from opening the
    /// document directly.
    /// </summary>
    [ObservableProperty]
    private bool _isUpdateLog = false;
    /// <summary>
    /// Records which side of the old/new toggle is shown; ToggleState, ViewOldDocument and
    /// ViewNewDocument set it.
    /// </summary>
    [ObservableProperty]
    private bool _isViewingOldState = false;

    [ObservableProperty]
    private string _oldStateButtonText = string.Empty;

    [ObservableProperty]
    private string _newStateButtonText = string.Empty;
    /// <summary>
    /// True when LoadDataAsync opened the document itself. CloseDocument then closes the whole
    /// dialog instead of returning to an empty change list.
    /// </summary>
    [ObservableProperty]
    private bool _isDirectView = false;
    [ObservableProperty]
    private bool _isLoyaltyReward = false;
    /// <summary>
    /// Formatted text built from the amount and points in NewValues, or the raw NewValues when the
    /// pattern does not match.
    /// </summary>
    [ObservableProperty]
    private string? _loyaltyRewardInfo;
    [ObservableProperty]
    private bool _isUserEntity = false;
    [ObservableProperty]
    private bool _isProductEntity = false;
    [ObservableProperty]
    private bool _isCustomerSupplierEntity = false;
    /// <summary>
    /// One row per key found in the old or new JSON, built by ProcessChanges. It is cleared again
    /// when a document can be viewed or when a Create log is shown as a snapshot.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<AuditChangeItem> _changes = new();
    /// <summary>
    /// Decided once in LoadDataAsync. ViewDocumentAsync returns immediately while it is false.
    /// </summary>
    [ObservableProperty]
    private bool _canViewDocument = false;
    [ObservableProperty]
    private bool _isViewingDocument = false;
    [ObservableProperty]
    private Invoice? _selectedInvoiceDetails;
    [ObservableProperty]
    private PurchaseOrder? _selectedPurchaseOrder;
    [ObservableProperty]
    private CashDrawerSession? _selectedCashDrawerSession;
    [ObservableProperty]
    private CashDrawerSessionSummaryDto? _selectedCashDrawerSessionSummary;
    [ObservableProperty]
    private StockAdjustmentDto? _selectedStockAdjustment;
    [ObservableProperty]
    private PaymentReceiptDto? _selectedPaymentReceipt;

    [ObservableProperty]
    private EntitySnapshotDto? _selectedEntitySnapshot;

    [ObservableProperty]
    private PromotionAuditDetailDto? _selectedPromotionDetail;

    // Dual snapshots for Old/New states
    private EntitySnapshotDto? _oldSnapshot;
    /// <summary>
    /// Built by BuildFullSnapshotsAsync for the EL(), cT(), kF() and awW() entities. ToggleState
    /// swaps SelectedEntitySnapshot between this and _oldSnapshot, so no service call is needed on
    /// toggle.
    /// </summary>
    private EntitySnapshotDto? _newSnapshot;
    /// <summary>
    /// Document objects that ViewOldDocument and ViewNewDocument show. They stay null until
    /// BuildFullSnapshotsAsync loads the entity, so those commands can set a null document.
    /// </summary>
    private Invoice? _selectedInvoiceOld;
    private Invoice? _selectedInvoiceNew;
    /// <summary>
    /// The old purchase order is a separate copy whose lines are rolled back to their old
    /// quantities and costs. The new one is the object the service returned.
    /// </summary>
    private PurchaseOrder? _selectedPurchaseOrderOld;
    private PurchaseOrder? _selectedPurchaseOrderNew;

    /// <summary>
    /// Line items taken from the dsv() array in NewValues. ProcessChanges removes that key
    /// afterwards so the array does not also appear as a row in Changes.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ProductChangeItem> _productChanges = new();
    /// <summary>
    /// Set only when NewValues carries a dsW() value that is not null and not equal to nh();
    /// ProcessChanges resets it to null at the start.
    /// </summary>
    [ObservableProperty]
    private string? _paymentSource;

    /// <summary>
    /// Resolves the localization service on every call. A missing container or service, or a null
    /// result from Get, returns the key itself, so the UI never shows an empty label.
    /// </summary>
    private string Translate(string key) => (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;
    /// <summary>
    /// Resolved on each access; when absent, callers fall back to the translated aOg() message.
    /// </summary>
    private static IErrorTranslationService? ErrorTranslationService => App.Services?.GetService(typeof(IErrorTranslationService)) as IErrorTranslationService;

    /// <summary>
    /// Event raised when the view requests to be closed (e.g. by user or parent).
    /// </summary>
    public event Action? RequestClose;


    /// <summary>
    /// Default constructor for design-time support.
    /// </summary>
    public AuditLogDetailsViewModel()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AuditLogDetailsViewModel"/> class.
    /// </summary>
    /// <param name="auditLogId">The identifier of the audit log entry to display.</param>
    /// <param name="auditService">The service for accessing audit log data.</param>
    /// <param name="invoiceService">The service for accessing invoice data.</param>
    /// <param name="purchaseOrderService">The service for accessing purchase order data.</param>
    /// <param name="cashDrawerService">The service for accessing cash drawer session data.</param>
    /// <param name="customerService">The service for accessing customer data.</param>
    /// <param name="productService">The service for accessing product data.</param>
    /// <param name="supplierService">The service for accessing supplier data.</param>
    /// <param name="authService">The service for accessing user data.</param>
    public AuditLogDetailsViewModel(int auditLogId, IAuditService auditService, IInvoiceService invoiceService, IPurchaseOrderService purchaseOrderService, ICashDrawerService cashDrawerService, ICustomerService customerService, IProductService productService, ISupplierService supplierService, IAuthService authService)
    {
        // Assignment order does not matter here, because LoadDataAsync only starts after every
        // field is set.
        _auditLogId = auditLogId;
        _auditService = auditService;
        _invoiceService = invoiceService;
        _purchaseOrderService = purchaseOrderService;
        _cashDrawerService = cashDrawerService;
        _customerService = customerService;
        _productService = productService;
        _supplierService = supplierService;
        _authService = authService;

        // Fire-and-forget, so the constructor returns while loading is still running. Exceptions
        // are caught inside LoadDataAsync and appear through ErrorMessage, not as an unobserved
        // task fault.
        _ = LoadDataAsync();
    }

    /// <summary>
    /// The steps run in a fixed order. Flags come first, then the change table and document
    /// eligibility, then the snapshot or loyalty data. After that the change table is cleared for
    /// viewable documents, and last a pure document log opens directly. ViewDocumentAsync depends
    /// on CanViewDocument, and the direct-open check depends on IsUpdateLog, so both must already
    /// be set when they run.
    /// </summary>
    private async Task LoadDataAsync()
    {
        // ViewDocumentAsync, called at the end, sets IsLoading again and clears it in its own
        // finally block. The flag therefore drops once the inner call ends, and this method's
        // finally sets it false again.
        IsLoading = true;
        try
        {
            // When the service returns null, no flag or collection is set, and the finally block
            // only clears IsLoading.
            Log = await _auditService.GetAuditLogByIdAsync(_auditLogId);
            if (Log != null)
            {
                // EntityName is compared exactly, so a value that differs only in case matches
                // none of these flags.
                IsUserEntity = Log.EntityName == awW();
                IsProductEntity = Log.EntityName == EL();
                IsCustomerSupplierEntity = Log.EntityName == cT() || Log.EntityName == kF();

                // Translate Details on the fly to match user's current language
                var loc = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
                // Replaces Details on the loaded object itself. The loyalty check further down
                // searches this translated text, not the stored one.
                if (loc != null && !string.IsNullOrEmpty(Log.Details))
                {
                    Log.Details = loc.TranslateLogDetails(Log.Details, nL(), loc.CurrentLanguage);
                }

                // Runs only when at least one side has JSON. Otherwise Changes keeps its initial
                // empty collection.
                if (!string.IsNullOrEmpty(Log.OldValues) || !string.IsNullOrEmpty(Log.NewValues))
                    ProcessChanges(Log.OldValues, Log.NewValues);

                // Check whether a document can be viewed
                if (Log.EntityName == Cz() && int.TryParse(Log.EntityId, out int invoiceId))
                {
                    // An existing invoice can always be shown. A deleted one is viewable only when
                    // OldValues contains the EdB() text, because ViewDocumentAsync rebuilds a
                    // temporary invoice from that nested JSON.
                    var invoice = await _invoiceService.GetByIdAsync(invoiceId);
                    if (invoice != null) CanViewDocument = true;
                    else if (!string.IsNullOrEmpty(Log.OldValues) && Log.OldValues.Contains(EdB()))
                        CanViewDocument = true;
                }
                else if ((Log.EntityName == dTq() || Log.EntityName == Edb()) && int.TryParse(Log.EntityId, out _))
                {
                    // These entities only need a numeric EntityId here. Whether a purchase order
                    // or session is actually found is decided later in ViewDocumentAsync, which
                    // leaves the view closed if nothing loads.
                    CanViewDocument = true;
                }
                else if (Log.EntityName == EL() && IsInventoryAdjustment(Log.ActionType))
                {
                    // IsInventoryAdjustment accepts four action types, and any of them on an EL()
                    // log marks the document as viewable.
                    CanViewDocument = true;
                }
                else if (Log.EntityName == cT() && Log.ActionType == AuditActionType.PaymentReceived)
                {
                    CanViewDocument = true;
                }
                else if (Log.EntityName == kF() && Log.ActionType == AuditActionType.SupplierPaymentMade)
                {
                    CanViewDocument = true;
                }

                // For logs that IsDataUpdateLog accepts, a Create shows the state from NewValues
                // and any other action shows the state from OldValues.
                if (IsDataUpdateLog(Log))
                {
                    var snapshotJson = Log.ActionType == AuditActionType.Create
                        ? Log.NewValues
                        : Log.OldValues;

                    if (!string.IsNullOrEmpty(snapshotJson))
                    {
                        try
                        {
                            // Case-insensitive matching lets camelCase or PascalCase JSON keys
                            // fill the DTO. A parse failure is swallowed and leaves
                            // SelectedEntitySnapshot unchanged.
                            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                            SelectedEntitySnapshot = JsonSerializer.Deserialize<EntitySnapshotDto>(snapshotJson, options);
                        }
                        catch (Exception) { }
                    }
                }

                // Promotion audit detail parse
                if (Log.EntityName == EdC())
                {
                    // Prefers NewValues and falls back to OldValues when NewValues is null or
                    // empty.
                    var promotionJson = !string.IsNullOrEmpty(Log.NewValues) ? Log.NewValues : Log.OldValues;
                    if (!string.IsNullOrEmpty(promotionJson))
                    {
                        try
                        {
                            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                            SelectedPromotionDetail = JsonSerializer.Deserialize<PromotionAuditDetailDto>(promotionJson, options);
                        }
                        catch (Exception) { }
                    }
                }

                // Only these three action types reach the old/new toggle or loyalty handling.
                // Other logs keep IsUpdateLog and IsLoyaltyReward false.
                if (Log.ActionType == AuditActionType.Update || Log.ActionType == AuditActionType.InvoiceEdit || Log.ActionType == AuditActionType.LoyaltyReward)
                {
                    // A LoyaltyReward action is always loyalty. A cT() entity also counts when the
                    // translated Details contains one of the literal phrases or Edc(). The "==
                    // true" comparisons turn a null Details into false.
                    bool isLoyalty = Log.ActionType == AuditActionType.LoyaltyReward || (Log.EntityName == cT() && ((Log.Details?.Contains("تسوية نقاط الولاء") == true ||
                        Log.Details?.Contains("loyalty points final settlement") == true ||
                        Log.Details?.Contains("دفع نقاط ولاء") == true ||
                        Log.Details?.Contains(Edc()) == true)));

                    IsLoyaltyReward = isLoyalty;

                    if (!isLoyalty && Log.EntityName != EdC())
                    {
                        // IsUpdateLog is set before the later direct-view check reads it, so an
                        // updatable document is not opened automatically.
                        IsUpdateLog = true;
                        // Picks a label per EntityName. Any entity not listed, including ones with
                        // no snapshot support, falls through to the generic BYL() key.
                        OldStateButtonText = Log.EntityName == Cz() ? Translate(BxZ())
                            : Log.EntityName == dTq() ? Translate(BYB())
                            : Log.EntityName == EL() ? Translate(BYD())
                            : Log.EntityName == cT() ? Translate(BYF())
                            : Log.EntityName == kF() ? Translate(BYH())
                            : Log.EntityName == awW() ? Translate(BYJ())
                            : Translate(BYL());

                        // Same mapping as the old-state label, using the paired new-state keys and
                        // BYM() as the fallback.
                        NewStateButtonText = Log.EntityName == Cz() ? Translate(BYA())
                            : Log.EntityName == dTq() ? Translate(BYC())
                            : Log.EntityName == EL() ? Translate(BYE())
                            : Log.EntityName == cT() ? Translate(BYG())
                            : Log.EntityName == kF() ? Translate(BYI())
                            : Log.EntityName == awW() ? Translate(BYK())
                            : Translate(BYM());

                        // Pre-load both snapshots so the toggle works without extra API calls
                        await BuildFullSnapshotsAsync();
                    }
                    else if (isLoyalty)
                    {
                        // A non-numeric EntityId skips the lookup, leaving SelectedEntitySnapshot
                        // unchanged. The snapshot replaces anything set earlier with the
                        // customer's current data, with TH() standing in for a missing phone or
                        // address.
                        if (int.TryParse(Log.EntityId, out int entityId))
                        {
                            var customer = await _customerService.GetByIdAsync(entityId);
                            if (customer != null)
                            {
                                SelectedEntitySnapshot = new EntitySnapshotDto
                                {
                                    Name = customer.Name,
                                    Phone = customer.Phone ?? TH(),
                                    Address = customer.Address ?? TH(),
                                    TotalDebt = customer.TotalDebt,
                                    IsActive = customer.IsActive
                                };
                            }
                        }

                        // Parse amount and points from NewValues
                        if (!string.IsNullOrEmpty(Log.NewValues))
                        {
                            // Both labels must sit on one line, because "." does not cross
                            // newlines. For example, "Amount: 1,250.50 | Points: 12" gives amt
                            // "1,250.50" and pts "12". The amount group accepts digits, commas and
                            // dots only.
                            var parts = System.Text.RegularExpressions.Regex.Match(Log.NewValues, @"(?:المبلغ|Amount):\s*([\d,.]+).*(?:النقاط|Points):\s*(\d+)");
                            if (parts.Success)
                            {
                                var amt = parts.Groups[1].Value;
                                var pts = parts.Groups[2].Value;
                                // The localized BYN() template receives the amount as {0} and the
                                // points as {1}.
                                LoyaltyRewardInfo = string.Format(Translate(BYN()), amt, pts);
                            }
                            else
                            {
                                // Without a match the raw NewValues text is shown, so the reward
                                // info is never empty when NewValues has content.
                                LoyaltyRewardInfo = Log.NewValues;
                            }
                        }
                    }
                }

                if (CanViewDocument)
                {
                    // A viewable document replaces the change table, so both lists are emptied
                    // even though ProcessChanges filled them earlier.
                    Changes.Clear();
                    ProductChanges.Clear();
                }

                // If this is purely a document print request (not a data change log), open modal immediately.
                if (CanViewDocument && !IsUpdateLog)
                {
                    // Set before the call so that CloseDocument, reached from the document view,
                    // closes the whole dialog instead of showing an empty details page.
                    IsDirectView = true;
                    await ViewDocumentAsync();
                }
            }
        }
        catch (Exception ex)
        {
            // The friendly message service may be absent; the translated aOg() text is the
            // fallback.
            ErrorMessage = ErrorTranslationService?.GetFriendlyMessage(ex) ?? Translate(aOg());
        }
        finally
        {
            // Runs on success, failure or an early null log, so the loading indicator never stays
            // on.
            IsLoading = false;
        }
    }

    /// <summary>
    /// The generated command calls this again from the view. The guard makes it do nothing until
    /// LoadDataAsync has set CanViewDocument and Log.
    /// </summary>
    [RelayCommand]
    private async Task ViewDocumentAsync()
    {
        if (!CanViewDocument || Log == null) return;

        // Each branch either fills one Selected* property and sets IsViewingDocument, or leaves
        // everything as it was when nothing could be loaded or parsed.
        IsLoading = true;
        try
        {
            // Invoice
            if (Log.EntityName == Cz() && int.TryParse(Log.EntityId, out int invoiceId))
            {
                // A deleted invoice is rebuilt from OldValues. The EdB() property holds a JSON
                // string that is parsed a second time, while the date and customer name come from
                // the outer object.
                var invoice = await _invoiceService.GetByIdAsync(invoiceId);
                if (invoice == null && !string.IsNullOrEmpty(Log.OldValues))
                {
                    try
                    {
                        using var doc = JsonDocument.Parse(Log.OldValues);
                        var root = doc.RootElement;
                        if (root.TryGetProperty(EdB(), out var invoiceElement) && !string.IsNullOrEmpty(invoiceElement.GetString()))
                        {
                            using var innerDoc = JsonDocument.Parse(invoiceElement.GetString()!);
                            var innerRoot = innerDoc.RootElement;

                            // A missing awv() property gives the current UTC time. A value that is
                            // not a date makes GetDateTime throw, and the catch below discards the
                            // whole reconstruction.
                            var dateStr = root.TryGetProperty(awv(), out var dateEl) ? dateEl.GetDateTime() : DateTime.UtcNow;
                            var custName = root.TryGetProperty(aYd(), out var custEl) ? custEl.GetString() ?? Edd() : Edd();

                            // The number is EdE() followed by the id formatted with Ede(). The
                            // customer and user are stubs that carry only a name, for display.
                            var tempInvoice = new Invoice
                            {
                                Id = invoiceId,
                                InvoiceNumber = EdE() + invoiceId.ToString(Ede()),
                                Date = dateStr,
                                Customer = new Customer { Name = custName },
                                User = new User { FullName = Log.UserName },
                                Items = new List<InvoiceItem>()
                            };

                            // The payment kind is not recovered from the JSON, so a rebuilt
                            // invoice always shows cash.
                            tempInvoice.PaymentType = JalneVik.Core.Enums.PaymentType.Cash;
                            tempInvoice.PaymentMethod = JalneVik.Core.Enums.PaymentMethod.Cash;
                            // Discounts are read with GetString and then parsed. A discount stored
                            // as a JSON number makes GetString throw, and the catch drops the
                            // rebuilt invoice.
                            if (innerRoot.TryGetProperty(aXB(), out var disAmtEl) && decimal.TryParse(disAmtEl.GetString(), out var disAmt))
                                tempInvoice.DiscountAmount = disAmt;

                            if (innerRoot.TryGetProperty(ew(), out var disPercEl) && decimal.TryParse(disPercEl.GetString(), out var disPerc))
                                tempInvoice.DiscountPercentage = disPerc;

                            decimal subTotal = 0;
                            if (innerRoot.TryGetProperty(awy(), out var itemsElement) && itemsElement.ValueKind == JsonValueKind.Array)
                            {
                                foreach (var itemEl in itemsElement.EnumerateArray())
                                {
                                    // Missing properties fall back to id 0, zero quantity, price
                                    // and total, Retail price type, Major unit, cHf()/arr() names
                                    // and a conversion factor of 1.
                                    var item = new InvoiceItem
                                    {
                                        ProductId = itemEl.TryGetProperty(eN(), out var pid) ? pid.GetInt32() : 0,
                                        ProductName = itemEl.TryGetProperty(en(), out var pname) ? pname.GetString() ?? cHf() : cHf(),
                                        Quantity = itemEl.TryGetProperty(El(), out var qty) ? qty.GetDecimal() : 0m,
                                        UnitPrice = itemEl.TryGetProperty(eO(), out var up) ? up.GetDecimal() : 0m,
                                        Total = itemEl.TryGetProperty(ep(), out var tot) ? tot.GetDecimal() : 0m,
                                        PriceType = itemEl.TryGetProperty(eo(), out var ptEl) && Enum.TryParse<PriceType>(ptEl.GetString(), out var pt) ? pt : PriceType.Retail,
                                        UnitType = itemEl.TryGetProperty(eP(), out var utEl) && Enum.TryParse<JalneVik.Core.Enums.UnitType>(utEl.GetString(), out var ut) ? ut : JalneVik.Core.Enums.UnitType.Major,
                                        UnitName = itemEl.TryGetProperty(et(), out var ulEl) ? ulEl.GetString() ?? arr() : arr(),
                                        BaseUnitName = itemEl.TryGetProperty(GV(), out var bulEl) ? bulEl.GetString() ?? arr() : arr(),
                                        ConversionFactor = itemEl.TryGetProperty(Ha(), out var cfEl) ? cfEl.GetDecimal() : 1
                                    };

                                    // A stub product carries the names so bindings that go through
                                    // Product still show something.
                                    item.Product = new Product
                                    {
                                        Name = item.ProductName,
                                        BaseUnitName = item.BaseUnitName
                                    };

                                    // The subtotal adds the stored line totals and does not
                                    // recompute quantity times price.
                                    subTotal += item.Total;
                                    tempInvoice.Items.Add(item);
                                }
                            }

                            tempInvoice.SubTotal = subTotal;
                            // The total is clamped at zero. With a subtotal of 100, a
                            // DiscountAmount of 15 and a LoyaltyDiscount of 0, it is 85. A
                            // discount of 120 gives 0, not -20.
                            tempInvoice.Total = Math.Max(0, subTotal - tempInvoice.DiscountAmount - tempInvoice.LoyaltyDiscount);

                            invoice = tempInvoice;
                        }
                    }
                    catch (Exception) { /* Ignore parsing errors for temporary object */ }
                }

                // Stays null when the invoice is gone and OldValues could not be rebuilt; the view
                // then stays closed.
                if (invoice != null)
                {
                    SelectedInvoiceDetails = invoice;
                    ModalWidth = 1100;
                    ModalHeight = 750;
                    IsViewingDocument = true;
                }
            }
            // Purchase Order
            else if (Log.EntityName == dTq() && int.TryParse(Log.EntityId, out int poId))
            {
                // Reconstruction from OldValues happens only for Delete actions. For other
                // actions, a missing order leaves the view closed.
                var po = await _purchaseOrderService.GetByIdAsync(poId);

                if (po == null && Log.ActionType == AuditActionType.Delete && !string.IsNullOrEmpty(Log.OldValues))
                {
                    try
                    {
                        using var doc = JsonDocument.Parse(Log.OldValues);
                        var root = doc.RootElement;

                        // Attempt manual reconstruction
                        var tempPo = new PurchaseOrder
                        {
                            Id = root.TryGetProperty(gZ(), out var id) ? id.GetInt32() : 0,
                            OrderNumber = root.TryGetProperty(aww(), out var on) ? on.GetString() ?? CTI() : CTI(),
                            OrderDate = root.TryGetProperty(aXj(), out var od) ? od.GetDateTime() : DateTime.MinValue,
                            Total = root.TryGetProperty(ep(), out var tot) ? tot.GetDecimal() : 0m,
                            PaidAmount = root.TryGetProperty(Ht(), out var paid) ? paid.GetDecimal() : 0m,
                            Status = (PurchaseOrderStatus)(root.TryGetProperty(aXk(), out var st) ? st.GetInt32() : 0),
                            Notes = root.TryGetProperty(Dl(), out var note) ? note.GetString() : null,
                            SupplierId = root.TryGetProperty(EdF(), out var suppId) ? suppId.GetInt32() : 0,
                            Supplier = new Supplier
                            {
                                Name = root.TryGetProperty(kF(), out var supp) && supp.TryGetProperty(eaa.fkk.ca(), out var sn) ? sn.GetString() ?? cHf() : cHf()
                            },
                            Items = new List<PurchaseOrderItem>()
                        };

                        // Assigned before the lines are read, so an exception while reading items
                        // still leaves a partial order with the lines added so far to display.
                        po = tempPo;

                        if (root.TryGetProperty(awy(), out var items) && items.ValueKind == JsonValueKind.Array)
                        {
                            foreach (var item in items.EnumerateArray())
                            {
                                tempPo.Items.Add(new PurchaseOrderItem
                                {
                                    ProductId = item.TryGetProperty(eN(), out var pid) ? pid.GetInt32() : 0,
                                    Quantity = item.TryGetProperty(El(), out var qty) ? qty.GetDecimal() : 0m,
                                    UnitCost = item.TryGetProperty(ha(), out var cost) ? cost.GetDecimal() : 0m,
                                    Total = item.TryGetProperty(ep(), out var itot) ? itot.GetDecimal() : 0m,
                                    Product = new Product
                                    {
                                        Name = item.TryGetProperty(EL(), out var pObj) && pObj.TryGetProperty(eaa.fkk.ca(), out var pn) ? pn.GetString() ?? att() : att(),
                                        ImagePath = item.TryGetProperty(EL(), out var pObjs) && pObjs.TryGetProperty(eT(), out var pi) ? pi.GetString() : null
                                    }
                                });
                            }
                        }
                    }
                    catch (Exception) { /* Ignore parsing errors for temporary object */ }
                }

                // Whether loaded or rebuilt, the order is shown directly. The old/new copies are
                // used only by the toggle commands.
                if (po != null)
                {
                    SelectedPurchaseOrder = po;
                    ModalWidth = 1100;
                    ModalHeight = 750;
                    IsViewingDocument = true;
                }
            }
            else if (Log.EntityName == Edb() && int.TryParse(Log.EntityId, out int sessionId))
            {
                // Cash Drawer Session
                var session = await _cashDrawerService.GetSessionDetailsAsync(sessionId);
                // Only the summary comes from the service. The session object is a placeholder
                // carrying the id, with both timestamps set to DateTime.MinValue.
                if (session != null)
                {
                    SelectedCashDrawerSessionSummary = session.Summary;
                    SelectedCashDrawerSession = new CashDrawerSession
                    {
                        Id = sessionId,
                        OpenedAt = DateTime.MinValue,
                        ClosedAt = DateTime.MinValue
                    };
                    ModalWidth = 1100;
                    ModalHeight = 750;
                    IsViewingDocument = true;
                }
            }
            else if (Log.EntityName == EL() && IsInventoryAdjustment(Log.ActionType))
            {
                // Stock Adjustment / Inventory Count
                if (!string.IsNullOrEmpty(Log.NewValues))
                {
                    try
                    {
                        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                        // NewValues must deserialize into StockAdjustmentDto. JSON null or a parse
                        // failure leaves the view closed.
                        SelectedStockAdjustment = JsonSerializer.Deserialize<StockAdjustmentDto>(Log.NewValues, options);
                        if (SelectedStockAdjustment != null)
                        {
                            ModalWidth = 600;
                            ModalHeight = 550;
                            IsViewingDocument = true;
                        }
                    }
                    catch (Exception) { }
                }
            }
            else if (Log.EntityName == cT() && Log.ActionType == AuditActionType.PaymentReceived)
            {
                // Payment Receipt (Customer)
                if (!string.IsNullOrEmpty(Log.NewValues))
                {
                    try
                    {
                        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                        // Customer receipts use the same DTO and dialog size as supplier payments
                        // below.
                        SelectedPaymentReceipt = JsonSerializer.Deserialize<PaymentReceiptDto>(Log.NewValues, options);
                        if (SelectedPaymentReceipt != null)
                        {
                            ModalWidth = 600;
                            ModalHeight = 500;
                            IsViewingDocument = true;
                        }
                    }
                    catch (Exception) { }
                }
            }
            else if (Log.EntityName == kF() && Log.ActionType == AuditActionType.SupplierPaymentMade)
            {
                // Payment Receipt (Supplier)
                if (!string.IsNullOrEmpty(Log.NewValues))
                {
                    try
                    {
                        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                        SelectedPaymentReceipt = JsonSerializer.Deserialize<PaymentReceiptDto>(Log.NewValues, options);
                        if (SelectedPaymentReceipt != null)
                        {
                            ModalWidth = 600;
                            ModalHeight = 500;
                            IsViewingDocument = true;
                        }
                    }
                    catch (Exception) { }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors from any branch that escaped the inner catches surface here; the finally
            // below resets IsLoading.
            ErrorMessage = ErrorTranslationService?.GetFriendlyMessage(ex) ?? Translate(aOg());
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Returns true for four action types. Callers combine it with the EL() entity check both when
    /// deciding CanViewDocument and when choosing the document branch.
    /// </summary>
    private bool IsInventoryAdjustment(AuditActionType actionType)
    {
        return actionType == AuditActionType.StockAdjustment
            || actionType == AuditActionType.InventoryCount
            || actionType == AuditActionType.PaymentReceived
            || actionType == AuditActionType.SupplierPaymentMade;
    }

    /// <summary>
    /// In direct view there is nothing behind the document, so the dialog closes. Otherwise the
    /// view returns to the change list, clearing these selections and restoring the default size.
    /// </summary>
    [RelayCommand]
    private void CloseDocument()
    {
        if (IsDirectView)
        {
            Close();
            return;
        }

        IsViewingDocument = false;
        SelectedInvoiceDetails = null;
        SelectedPurchaseOrder = null;
        SelectedCashDrawerSession = null;
        SelectedCashDrawerSessionSummary = null;
        SelectedStockAdjustment = null;
        ModalWidth = 600;
        ModalHeight = 500;
    }

    /// <summary>
    /// Any argument other than akg() means the new state. Snapshots swap only for the four entity
    /// kinds that have them; invoices and purchase orders use ViewOldDocument and ViewNewDocument.
    /// </summary>
    [RelayCommand]
    private void ToggleState(string state)
    {
        if (state == akg())
        {
            // Show OLD state
            IsViewingOldState = true;

            // For entity logs, swap snapshot to old
            if (Log?.EntityName == cT() || Log?.EntityName == EL() || Log?.EntityName == kF() || Log?.EntityName == awW())
            {
                // Can be null when BuildFullSnapshotsAsync found no entity, which clears the
                // snapshot display.
                SelectedEntitySnapshot = _oldSnapshot;
            }
        }
        else
        {
            // Show NEW state
            IsViewingOldState = false;
            // For entity logs, swap snapshot to new
            if (Log?.EntityName == cT() || Log?.EntityName == EL() || Log?.EntityName == kF() || Log?.EntityName == awW())
            {
                SelectedEntitySnapshot = _newSnapshot;
            }
        }
    }

    /// <summary>
    /// Shows the prepared old document. For entities other than Cz() and dTq(), only
    /// IsViewingOldState changes.
    /// </summary>
    [RelayCommand]
    private async Task ViewOldDocument()
    {
        // Set before the branches, so the flag changes even when no document is shown.
        IsViewingOldState = true;
        if (Log?.EntityName == Cz())
        {
            // For invoices this is the same object as _selectedInvoiceNew, so both buttons show
            // the same invoice.
            SelectedInvoiceDetails = _selectedInvoiceOld;
            ModalWidth = 1100;
            ModalHeight = 750;
            IsViewingDocument = true;
        }
        else if (Log?.EntityName == dTq())
        {
            // Swap to the old PO object
            SelectedPurchaseOrder = _selectedPurchaseOrderOld;
            ModalWidth = 1100;
            ModalHeight = 750;
            IsViewingDocument = true;
        }
    }

    /// <summary>
    /// Mirror of ViewOldDocument. It sets the new-state flag and shows the object the service
    /// returned.
    /// </summary>
    [RelayCommand]
    private async Task ViewNewDocument()
    {
        IsViewingOldState = false;
        if (Log?.EntityName == Cz())
        {
            SelectedInvoiceDetails = _selectedInvoiceNew;
            ModalWidth = 1100;
            ModalHeight = 750;
            IsViewingDocument = true;
        }
        else if (Log?.EntityName == dTq())
        {
            // Swap to the new PO object
            SelectedPurchaseOrder = _selectedPurchaseOrderNew;
            ModalWidth = 1100;
            ModalHeight = 750;
            IsViewingDocument = true;
        }
    }

    /// <summary>
    /// Copies all non-collection properties from one snapshot to another.
    /// </summary>
    private void CopySnapshot(EntitySnapshotDto source, EntitySnapshotDto target)
    {
        // Copies values field by field, so later diffs applied to the target do not change the
        // source snapshot.
        target.Name = source.Name;
        target.Username = source.Username;
        target.IsActive = source.IsActive;
        target.Phone = source.Phone;
        target.Address = source.Address;
        target.JobTitle = source.JobTitle;
        target.IsAdmin = source.IsAdmin;
        target.TotalDebt = source.TotalDebt;
        target.Barcode = source.Barcode;
        target.RetailPrice = source.RetailPrice;
        target.WholesalePrice = source.WholesalePrice;
    }

    /// <summary>
    /// Deep clones the supplied PurchaseOrder into a package suitable for viewing (detaches from EF Core tracking).
    /// </summary>
    private PurchaseOrder HydratePurchaseOrderForView(PurchaseOrder source)
    {
        // Builds a new order and new line objects, so changing line quantities or costs on the
        // copy leaves the loaded order untouched. Supplier and each Product are still shared
        // references.
        var clone = new PurchaseOrder
        {
            Id = source.Id,
            OrderNumber = source.OrderNumber,
            OrderDate = source.OrderDate,
            Total = source.Total,
            PaidAmount = source.PaidAmount,
            Status = source.Status,
            Notes = source.Notes,
            SupplierId = source.SupplierId,
            Supplier = source.Supplier,
            Items = new List<PurchaseOrderItem>()
        };

        // A null Items list on the source gives the copy an empty list, not null.
        if (source.Items != null)
        {
            foreach (var item in source.Items)
            {
                var newItem = new PurchaseOrderItem
                {
                    Id = item.Id,
                    PurchaseOrderId = item.PurchaseOrderId,
                    ProductId = item.ProductId,
                    Quantity = item.Quantity,
                    UnitCost = item.UnitCost,
                    Total = item.Total,
                    Product = item.Product // product reference copies fine, no mutation intended on it
                };
                clone.Items.Add(newItem);
            }
        }
        
        return clone;
    }

    /// <summary>
    /// Only raises RequestClose; closing the window is left to whoever handles the event.
    /// </summary>
    [RelayCommand]
    private void Close()
    {
        RequestClose?.Invoke();
    }

    /// <summary>
    /// Builds both _oldSnapshot and _newSnapshot from the current stored entity + JSON diffs,
    /// and keeps the old/new documents for invoices and purchase orders.
    /// The toggle buttons then just swap between these pre-built snapshots — no extra API calls needed.
    /// 
    /// Logic:
    ///   _newSnapshot = current state of the entity + apply NewValues diff on top
    ///   _oldSnapshot = _newSnapshot + apply OldValues diff on top
    /// </summary>
    private async Task BuildFullSnapshotsAsync()
    {
        // The old state is derived from the new one. For example, if the current value of the GY()
        // key is 12, NewValues has 12 and OldValues has 10, the new snapshot shows 12 and the old
        // one 10. Fields absent from both diffs keep the stored value in both snapshots.
        if (Log == null) return;

        try
        {
            // A non-numeric EntityId builds nothing, so both snapshots and documents stay null.
            if (int.TryParse(Log.EntityId, out int entityId))
            {
                if (Log.EntityName == EL())
                {
                    var prodData = await _productService.GetByIdAsync(entityId);
                    if (prodData != null)
                    {
                        // Only name, barcode, prices and active flag are taken; a null wholesale
                        // price becomes 0.
                        var rawProduct = new EntitySnapshotDto
                        {
                            Name = prodData.Name,
                            Barcode = prodData.DefaultBarcode,
                            RetailPrice = prodData.RetailPrice,
                            WholesalePrice = prodData.WholesalePrice ?? 0m,
                            IsActive = prodData.IsActive
                        };

                        // NEW state: current data + apply NewValues on top
                        _newSnapshot = new EntitySnapshotDto();
                        // Order matters: the new snapshot must be complete before the old one
                        // copies it, or the old snapshot would lack the current values.
                        CopySnapshot(rawProduct, _newSnapshot);
                        ApplyDiffToSnapshot(_newSnapshot, Log.NewValues);

                        // OLD state: NEW state + apply OldValues on top
                        _oldSnapshot = new EntitySnapshotDto();
                        CopySnapshot(_newSnapshot, _oldSnapshot);
                        ApplyDiffToSnapshot(_oldSnapshot, Log.OldValues);
                    }
                }
                else if (Log.EntityName == cT())
                {
                    var custData = await _customerService.GetByIdAsync(entityId);
                    if (custData != null)
                    {
                        // Missing phone or address become TH(), which is also what
                        // ApplyDiffToSnapshot writes for JSON nulls.
                        var rawCust = new EntitySnapshotDto
                        {
                            Name = custData.Name,
                            Phone = custData.Phone ?? TH(),
                            Address = custData.Address ?? TH(),
                            TotalDebt = custData.TotalDebt,
                            IsActive = custData.IsActive
                        };

                        _newSnapshot = new EntitySnapshotDto();
                        CopySnapshot(rawCust, _newSnapshot);
                        ApplyDiffToSnapshot(_newSnapshot, Log.NewValues);

                        _oldSnapshot = new EntitySnapshotDto();
                        CopySnapshot(_newSnapshot, _oldSnapshot);
                        ApplyDiffToSnapshot(_oldSnapshot, Log.OldValues);
                    }
                }
                else if (Log.EntityName == kF())
                {
                    var suppData = await _supplierService.GetByIdAsync(entityId);
                    if (suppData != null)
                    {
                        // A supplier snapshot leaves TotalDebt at its default, because only
                        // customers supply a debt value.
                        var rawSupp = new EntitySnapshotDto
                        {
                            Name = suppData.Name,
                            Phone = suppData.Phone ?? TH(),
                            Address = suppData.Address ?? TH(),
                            IsActive = suppData.IsActive
                        };

                        _newSnapshot = new EntitySnapshotDto();
                        CopySnapshot(rawSupp, _newSnapshot);
                        ApplyDiffToSnapshot(_newSnapshot, Log.NewValues);

                        _oldSnapshot = new EntitySnapshotDto();
                        CopySnapshot(_newSnapshot, _oldSnapshot);
                        ApplyDiffToSnapshot(_oldSnapshot, Log.OldValues);
                    }
                }
                else if (Log.EntityName == awW())
                {
                    var userData = await _authService.GetUserByIdAsync(entityId);
                    if (userData != null)
                    {
                        // Users carry job title and admin flag; TH() replaces a missing name,
                        // phone or job title.
                        var rawUser = new EntitySnapshotDto
                        {
                            Name = userData.FullName ?? TH(),
                            Phone = userData.Phone ?? TH(),
                            JobTitle = userData.JobTitle ?? TH(),
                            IsAdmin = userData.IsAdmin,
                            IsActive = userData.IsActive
                        };

                        _newSnapshot = new EntitySnapshotDto();
                        CopySnapshot(rawUser, _newSnapshot);
                        ApplyDiffToSnapshot(_newSnapshot, Log.NewValues);

                        _oldSnapshot = new EntitySnapshotDto();
                        CopySnapshot(_newSnapshot, _oldSnapshot);
                        ApplyDiffToSnapshot(_oldSnapshot, Log.OldValues);
                    }
                }
                else if (Log.EntityName == Cz())
                {
                    var invoice = await _invoiceService.GetByIdAsync(entityId);
                    if (invoice != null)
                    {
                        // Invoices get no rolled-back copy, so the old and new fields hold the
                        // same loaded object.
                        _selectedInvoiceNew = invoice;
                        _selectedInvoiceOld = invoice;
                    }
                }
                else if (Log.EntityName == dTq())
                {
                    var po = await _purchaseOrderService.GetByIdAsync(entityId);
                    if (po != null)
                    {
                        _selectedPurchaseOrderNew = po;

                        // Create a view-only copy to avoid mutating the original tracked entity
                        try
                        {
                            // Works on a copy, so rolling lines back does not change
                            // _selectedPurchaseOrderNew.
                            _selectedPurchaseOrderOld = HydratePurchaseOrderForView(po);

                            if (!string.IsNullOrEmpty(Log.NewValues))
                            {
                                using var doc = JsonDocument.Parse(Log.NewValues);
                                var root = doc.RootElement;
                                if (root.TryGetProperty(dsv(), out var itemsElement) && itemsElement.ValueKind == JsonValueKind.Array)
                                {
                                    var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                                    // Reads the dsv() line array from NewValues, the same array
                                    // ProcessChanges shows as ProductChanges.
                                    var items = JsonSerializer.Deserialize<List<ProductChangeItem>>(itemsElement.GetRawText(), options);

                                    if (items != null)
                                    {
                                        foreach (var i in items)
                                        {
                                            // Lines are matched by product name, and only the
                                            // first line with that name is rolled back. Items with
                                            // no match keep their current values.
                                            var poi = _selectedPurchaseOrderOld.Items.FirstOrDefault(x => x.Product?.Name == i.ProductName);
                                            if (poi != null)
                                            {
                                                poi.Quantity = i.OldQty;
                                                poi.UnitCost = i.OldCost;
                                                // The line total is recomputed from the old values.
                                                // For example, OldQty 4 and OldCost 2.5 give 10.
                                                poi.Total = i.OldQty * i.OldCost;
                                            }
                                        }
                                        // The order total becomes the sum of all line totals,
                                        // matched or not, which replaces the stored total on the
                                        // copy.
                                        _selectedPurchaseOrderOld.Total = _selectedPurchaseOrderOld.Items.Sum(i => i.Total);
                                    }
                                }
                            }
                        }
                        catch { _selectedPurchaseOrderOld = po; }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Reports lookup failures. The snapshot assignment below still runs if the new
            // snapshot was built before the failure.
            ErrorMessage = ErrorTranslationService?.GetFriendlyMessage(ex) ?? Translate(aOg());
        }

        // Show the NEW state by default
        if (_newSnapshot != null)
        {
            // Only the entity snapshots become the default display; invoice and purchase order
            // states wait for the document commands.
            SelectedEntitySnapshot = _newSnapshot;
        }
    }

    /// <summary>
    /// Applies a JSON diff (as logged in OldValues or NewValues) onto a DTO.
    /// Only overwrites properties that were actually present in the JSON.
    /// </summary>
    private void ApplyDiffToSnapshot(EntitySnapshotDto dto, string? jsonDiff)
    {
        // Null or empty diffs change nothing. Keys are compared exactly and unknown keys are
        // ignored.
        if (string.IsNullOrEmpty(jsonDiff)) return;

        try
        {
            using var doc = JsonDocument.Parse(jsonDiff);
            var root = doc.RootElement;

            // If the root is not an object, or a value has the wrong JSON type, the exception
            // stops processing. Properties applied before it stay applied, and later ones are
            // skipped.
            foreach (var prop in root.EnumerateObject())
            {
                var value = prop.Value;
                var propName = prop.Name;

                if (propName == eaa.fkk.ca())
                    dto.Name = value.GetString() ?? TH();
                else if (propName == Qg())
                    dto.Username = value.GetString() ?? TH();
                else if (propName == Gv())
                    dto.Barcode = value.GetString() ?? TH();
                else if (propName == GY())
                    dto.RetailPrice = value.GetDecimal();
                else if (propName == Gy())
                    dto.WholesalePrice = value.GetDecimal();
                else if (propName == Ik())
                    dto.Phone = value.GetString() ?? TH();
                else if (propName == aXK())
                    dto.Address = value.GetString() ?? TH();
                else if (propName == kt())
                    dto.JobTitle = value.GetString() ?? TH();
                else if (propName == kU())
                    dto.IsAdmin = value.GetBoolean();
                else if (propName == axG())
                    dto.TotalDebt = value.GetDecimal();
                else if (propName == cB())
                    dto.IsActive = value.GetBoolean();
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Converts a JSON element into its plain value; any other value is passed through.
    /// </summary>
    private object? MapValue(object? value)
    {
        // Values deserialized as object arrive as JsonElement. Numbers become decimal, and objects
        // or arrays become their raw JSON text.
        if (value is JsonElement jsonElement)
        {
            return jsonElement.ValueKind switch
            {
                JsonValueKind.String => jsonElement.GetString(),
                JsonValueKind.Number => jsonElement.GetDecimal(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                JsonValueKind.Null => null,
                _ => jsonElement.ToString()
            };
        }

        return value;
    }

    /// <summary>
    /// Converts a value into a readable display value, translating known codes, dates, booleans and enum values.
    /// </summary>
    private object? FormatSnapshotValue(string key, object? value)
    {
        // Null and blank values, and the dsw() string, all display as dOy().
        if (value == null) return dOy();

        if (value is string s)
        {
            if (string.IsNullOrWhiteSpace(s) || s == dsw()) return dOy();

            // Under the Kr() key, known codes become translated labels; unknown codes pass through
            // unchanged.
            if (key.Equals(Kr(), StringComparison.OrdinalIgnoreCase))
            {
                return s == ajL() ? Translate(bOT())
                    : s == ajM() ? Translate(bOZ())
                    : s == cHK() ? Translate(boF())
                    : s == dsx() ? Translate(bOu())
                    : s == aEO() ? Translate(bOt())
                    : s == dsX() ? Translate(bOo())
                    : s == dsy() ? Translate(bOK())
                    : s == dsZ() ? Translate(bOL())
                    : s == cHN() ? Translate(boe())
                    : s == dsY() ? Translate(bOY())
                    : s;
            }

            // Only keys containing awv(), CVh() or dsz(), or equal to dTA(), are treated as dates.
            // A midnight time uses the aRz() format and any other time uses dTa().
            if (key.Contains(awv(), StringComparison.OrdinalIgnoreCase) || key.Contains(CVh(), StringComparison.OrdinalIgnoreCase) || key.Contains(dsz(), StringComparison.OrdinalIgnoreCase) || key.Equals(dTA(), StringComparison.OrdinalIgnoreCase))
            {
                if (DateTime.TryParse(s, out var dt))
                {
                    return dt.TimeOfDay == TimeSpan.Zero ? dt.ToString(aRz()) : dt.ToString(dTa());
                }
            }

            // The dTB() and dTb() words get active/inactive labels under the cB() key and generic
            // yes/no labels elsewhere.
            if (s.Equals(dTB(), StringComparison.OrdinalIgnoreCase))
            {
                return key.Equals(cB(), StringComparison.OrdinalIgnoreCase) ? Translate(bQx()) : Translate(bQw());
            }
            if (s.Equals(dTb(), StringComparison.OrdinalIgnoreCase))
            {
                return key.Equals(cB(), StringComparison.OrdinalIgnoreCase) ? Translate(bQg()) : Translate(bQZ());
            }

            // Integer text can still map to an enum label. When the key has no mapping, the string
            // is returned unchanged.
            if (int.TryParse(s, out int intVal))
            {
                var enumResult = ResolveEnumValue(key, intVal);
                if (enumResult != null) return enumResult;
            }
        }
        else if (value is bool bVal)
        {
            if (key.Equals(cB(), StringComparison.OrdinalIgnoreCase))
                return bVal ? Translate(bQx()) : Translate(bQg());
            
            return bVal ? Translate(bQw()) : Translate(bQZ());
        }
        else if (value is DateTime dtVal)
        {
            return dtVal.TimeOfDay == TimeSpan.Zero ? dtVal.ToString(aRz()) : dtVal.ToString(dTa());
        }
        else if (value is DateTimeOffset dtoVal)
        {
            return dtoVal.TimeOfDay == TimeSpan.Zero ? dtoVal.ToString(aRz()) : dtoVal.ToString(dTa());
        }
        else
        {
            // Try generic enum parse for any value type
            try
            {
                // Numbers from MapValue are decimal, and Convert.ToInt64 rounds them, so 2.7 is
                // looked up as 3. Non-numeric objects throw and are returned unchanged.
                var longVal = Convert.ToInt64(value);
                var enumResult = ResolveEnumValue(key, longVal);
                if (enumResult != null) return enumResult;
            }
            catch { /* Not a numeric type, return as-is */ }
        }
        return value;
    }

    /// <summary>
    /// Resolves an enum integer value to a translated label based on the field key.
    /// </summary>
    private string? ResolveEnumValue(string key, long val)
    {
        // Each key has a small fixed table. A value outside the table returns null, and the caller
        // then shows the raw value.
        if (key.Equals(awx(), StringComparison.OrdinalIgnoreCase))
            return val switch { 0 => Translate(aCq()), 1 => Translate(aMR()), _ => null };

        if (key.Equals(awY(), StringComparison.OrdinalIgnoreCase))
            return val switch { 0 => Translate(aCq()), 1 => Translate(bQY()), _ => null };

        if (key.Equals(aXk(), StringComparison.OrdinalIgnoreCase))
            return val switch { 0 => Translate(bPT()), 1 => Translate(bQQ()), 2 => Translate(bQV()), _ => null };

        if (key.Equals(CSZ(), StringComparison.OrdinalIgnoreCase))
            return val switch { 0 => Translate(bQy()), 1 => Translate(bQW()), _ => null };

        // The HN() and dTC() keys share labels offset by one: 0 and 1 differ between the keys,
        // while 2 means the same for both.
        if (key.Equals(HN(), StringComparison.OrdinalIgnoreCase) || key.Equals(dTC(), StringComparison.OrdinalIgnoreCase))
        {
            bool isHn = key.Equals(HN(), StringComparison.OrdinalIgnoreCase);
            return val switch
            {
                0 => isHn ? Translate(bQD()) : Translate(bpL()),
                1 => isHn ? Translate(bpL()) : Translate(bpv()),
                2 => Translate(bpv()),
                _ => null
            };
        }

        if (key.Equals(dTc(), StringComparison.OrdinalIgnoreCase))
            return val switch { 0 => Translate(aoL()), 1 => Translate(aon()), 2 => Translate(bPt()), _ => null };

        if (key.Equals(eo(), StringComparison.OrdinalIgnoreCase))
            return val switch { 0 => Translate(aoL()), 1 => Translate(aon()), _ => null };

        if (key.Equals(aXM(), StringComparison.OrdinalIgnoreCase))
            return val switch
            {
                0 => Translate(bpM()),
                1 => Translate(bpN()),
                2 => Translate(bpD()),
                3 => Translate(bpE()),
                4 => Translate(bpF()),
                _ => null
            };

        if (key.Equals(eP(), StringComparison.OrdinalIgnoreCase))
            return val switch { 0 => Translate(bQE()), 1 => Translate(bQC()), 2 => Translate(aty()), _ => null };

        return null;
    }

    /// <summary>
    /// Built once per type. Lookups are exact and case-sensitive. Several keys point to the same
    /// label key, and if two helpers returned the same text, the later entry would overwrite the
    /// earlier one.
    /// </summary>
    private static readonly Dictionary<string, string> FieldNameKeys = new()
    {
        [Kr()] = bpG(),
        [eaa.fkk.ca()] = bQp(),
        [dTD()] = bQh(),
        [axd()] = bQI(),
        [awv()] = bQl(),
        [dd()] = bPu(),
        [Qg()] = bPV(),
        [kt()] = bPE(),
        [Fs()] = bPj(),
        [cB()] = bQx(),
        [BFq()] = boV(),
        [kF()] = bod(),
        [cT()] = boE(),
        [ha()] = bPZ(),
        [et()] = bpr(),
        [dTd()] = bPX(),
        [El()] = bQM(),
        [aXs()] = bQS(),
        [BDJ()] = bpz(),
        [dTE()] = boY(),
        [dTe()] = bpg(),
        [aXM()] = bpO(),
        [aXN()] = bpp(),
        [dTF()] = bPg(),
        [dTf()] = bpu(),
        [BfE()] = bpI(),
        [dTG()] = bpy(),
        [GV()] = boT(),
        [gF()] = boX(),
        [HN()] = bQB(),
        [ayH()] = boy(),
        [Ik()] = bQm(),
        [BbR()] = bQR(),
        [dTg()] = bpW(),
        [BbP()] = bQi(),
        [ep()] = bQF(),
        [Dl()] = bQL(),
        [aXK()] = bQH(),
        [cLA()] = boZ(),
        [EL()] = bQP(),
        [Gv()] = bQc(),
        [kU()] = bpA(),
        [dTH()] = boP(),
        [dTh()] = bPe(),
        [axG()] = bPv(),
        [dTA()] = bpX(),
        [dTI()] = bPl(),
        [eT()] = bQn(),
        [dsW()] = bpq(),
        [Bad()] = bQt(),
        [BDX()] = bPR(),
        [ayg()] = bPr(),
        [dTi()] = bPe(),
        [aww()] = bpY(),
        [Ez()] = bQs(),
        [BDW()] = bpW(),
        [awx()] = bQb(),
        [dTJ()] = bPf(),
        [dTj()] = bPk(),
        [awY()] = bpj(),
        [GZ()] = boV(),
        [aXm()] = bpo(),
        [dTK()] = bPc(),
        [Gx()] = bpk(),
        [dTk()] = bPY(),
        [ge()] = bPp(),
        [dTL()] = bow(),
        [cCU()] = bQN(),
        [aXk()] = bQO(),
        [eZ()] = bQo(),
        [cs()] = bQr(),
        [CSZ()] = bQU(),
        [dTl()] = bQf(),
        [dTM()] = bPw(),
        [dTm()] = bPs(),
        [Ht()] = bQJ(),
        [gz()] = bov(),
        [HA()] = boU(),
        [dTN()] = bpH(),
        [aXJ()] = bPn(),
        [dTn()] = bPi(),
        [BU()] = bPC(),
        [HP()] = bPo(),
        [HC()] = bPd(),
        [dTO()] = bQA(),
        [dTo()] = bPm(),
        [Ha()] = bPq(),
        [ayb()] = bQK(),
        [gd()] = boQ(),
        [BDI()] = boR(),
        [aXa()] = bpt(),
        [dTP()] = bPh(),
        [ew()] = bps(),
        [Gy()] = bpR(),
        [cu()] = bPb(),
        [Gz()] = bpB(),
        [gD()] = bpC(),
        [aXB()] = bpS(),
        [gA()] = bpi(),
        [BDi()] = bPB(),
        [DN()] = boS(),
        [gf()] = bPA(),
    };

    /// <summary>
    /// Translates a property key into its localized label.
    /// </summary>
    private string TranslateFieldName(string key)
    {
        // Known keys get a translated label; any other key is shown as it is.
        return key != null && FieldNameKeys.TryGetValue(key, out var labelKey)
            ? Translate(labelKey)
            : key!;
    }

    /// <summary>
    /// Resets both lists and the payment source first, so repeated calls never mix results from
    /// different logs.
    /// </summary>
    private void ProcessChanges(string? oldValuesJson, string? newValuesJson)
    {
        Changes.Clear();
        ProductChanges.Clear();
        PaymentSource = null;

        try
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

            Dictionary<string, object?>? newDict = null;
            Dictionary<string, object?>? oldDict = null;

            if (!string.IsNullOrEmpty(newValuesJson))
            {
                // A side that fails to parse is treated as absent, so a malformed NewValues still
                // lets OldValues produce rows.
                try { newDict = JsonSerializer.Deserialize<Dictionary<string, object?>>(newValuesJson, options); } catch (Exception) { }
            }

            if (!string.IsNullOrEmpty(oldValuesJson))
            {
                try { oldDict = JsonSerializer.Deserialize<Dictionary<string, object?>>(oldValuesJson, options); } catch (Exception) { }
            }

            if (newDict != null)
            {
                if (newDict.ContainsKey(dsv()))
                {
                    // The array is unboxed from JsonElement. A JSON null there throws, and the
                    // outer catch stops the rest of the table from being built.
                    var itemsElement = (JsonElement)newDict[dsv()]!;
                    var items = JsonSerializer.Deserialize<List<ProductChangeItem>>(itemsElement.GetRawText(), options);
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            ProductChanges.Add(item);
                        }
                    }
                    // Removed so the array is not listed again as a raw change row.
                    newDict.Remove(dsv());
                }

                if (newDict.ContainsKey(dsW()))
                {
                    var source = MapValue(newDict[dsW()]);
                    // The nh() value is treated as no source at all.
                    if (source != null && source.ToString() != nh())
                    {
                        PaymentSource = string.Format(Translate(boN()), source);
                    }
                    newDict.Remove(dsW());
                }
            }

            // Both sides failing or absent leaves the lists empty.
            if (oldDict == null && newDict == null) return;

            // Old keys come first, then keys found only in the new values, with no duplicates. For
            // example, old {A,B} and new {B,C} give rows A, B and C, and A's new side is null,
            // shown as dOy().
            foreach (var key in (oldDict?.Keys ?? Enumerable.Empty<string>()).Union(newDict?.Keys ?? Enumerable.Empty<string>()))
            {
                var oldVal = oldDict != null && oldDict.ContainsKey(key) ? oldDict[key] : null;
                var newVal = newDict != null && newDict.ContainsKey(key) ? newDict[key] : null;

                var cleanOld = MapValue(oldVal);
                var cleanNew = MapValue(newVal);

                Changes.Add(new AuditChangeItem
                {
                    PropertyName = TranslateFieldName(key),
                    OldValue = FormatSnapshotValue(key, cleanOld),
                    NewValue = FormatSnapshotValue(key, cleanNew),
                    IsImage = key.Equals(eT(), StringComparison.OrdinalIgnoreCase)
                });
            }

            // A Create log that IsDataUpdateLog accepts is shown through SelectedEntitySnapshot,
            // so its one-sided change rows are dropped.
            if (Log?.ActionType == AuditActionType.Create && IsDataUpdateLog(Log!))
            {
                Changes.Clear();
            }
        }
        catch (Exception) { }
    }
}
