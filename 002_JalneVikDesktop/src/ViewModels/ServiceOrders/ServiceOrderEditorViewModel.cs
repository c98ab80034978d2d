/*
 * Backs the editor for one service order. It holds the order's header fields, line items, asset
 * field values, status, payments and finish panel, and turns them back into a ServiceOrder through
 * ToEntity. The constructor builds lookups from the supplied workers, services, asset types and
 * statuses. Load fills the editor from a stored order while a loading flag mutes the handlers that
 * react to user edits. Every change to Lines recalculates the total and gives each added line its
 * stock callbacks. Adding a service, part or material first fetches stock rows into a shared cache
 * through StockLookup, then runs ReportStockShortage, which can block the addition.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;
using System.Diagnostics.CodeAnalysis;
using JalneVik.Core.Enums;
using JalneVik.Application.DTOs;

namespace JalneVik.Desktop.ViewModels.ServiceOrders;

public partial class ServiceOrderEditorViewModel : ObservableObject
{
    /// <summary>
    /// Maps each service id to default parts built from its resources. A resource with no product
    /// name is shown as "#" plus its product id, and one with no retail price gets 0. Duplicate
    /// service ids make ToDictionary throw.
    /// </summary>
    private readonly Dictionary<int, IReadOnlyList<OrderOptionPart>> partsByService;
    /// <summary>
    /// Asset types by id, used by FillAssetFields to find the fields of AssetTypeId. An id with no
    /// entry yields no fields.
    /// </summary>
    private readonly Dictionary<int, AssetType> assetTypeById;
    /// <summary>
    /// Stock rows keyed by product id. PrepareStockAsync fills and overwrites them and
    /// ReportStockShortage reads them. The cache is never cleared, so a row stays until a later
    /// lookup replaces it.
    /// </summary>
    private readonly Dictionary<int, ServiceStockDto> stockByProduct = new();
    /// <summary>
    /// True only while Load runs, so OnTotalTextChanged and OnAssetTypeIdChanged ignore the values
    /// Load assigns.
    /// </summary>
    private bool loading;
    /// <summary>
    /// Set by RecalculateTotal around its own write to TotalText, so OnTotalTextChanged does not
    /// treat that write as a total typed by the user.
    /// </summary>
    private bool updatingTotal;
    /// <summary>
    /// Sum of all loaded payment amounts, refunds included as stored. Only Load sets it; the
    /// remaining, refund and finish amounts read it.
    /// </summary>
    private decimal depositSum;

    public ServiceOrderEditorViewModel(
        IReadOnlyList<OrderOption> workers,
        IReadOnlyList<ServiceItem> services,
        IReadOnlyList<AssetType> assetTypes,
        IReadOnlyList<OrderStatusOption> statuses,
        bool canManage)
    {
        Workers = workers;
        // Each service gives a plain entry (option null) followed by one entry per option, so a
        // service with two options appears three times.
        Services = services
            .SelectMany(service => new[] { new OrderServiceOption(service, null) }
                .Concat(service.Options.Select(option => new OrderServiceOption(service, option))))
            .ToList();
        // Id 0 is prepended as the no-asset choice, and ToEntity turns AssetTypeId 0 back into
        // null.
        AssetTypeOptions = new[] { new OrderOption(0, C.A(JalneVikLanguage.NoAsset)) }
            .Concat(assetTypes.Select(type => new OrderOption(type.Id, type.Name)))
            .ToList();
        assetTypeById = assetTypes.ToDictionary(type => type.Id);
        Statuses = statuses;
        OpenStatuses = statuses.Where(status => !status.IsClosed).ToList();
        CanManage = canManage;
        // OnLinesChanged is attached before WireLine, so on each change the total is recalculated
        // first and added lines get their stock callbacks after.
        Lines.CollectionChanged += OnLinesChanged;
        WireLines();
        // A new order starts in the first open status, or in 0 when every status is closed.
        SelectedStatusId = OpenStatuses.FirstOrDefault()?.Id ?? 0;
        partsByService = services.ToDictionary(
            service => service.Id,
            service => (IReadOnlyList<OrderOptionPart>)service.Resources
                .Select(r => new OrderOptionPart(r.ProductId, r.ProductName ?? $"#{r.ProductId}", r.Quantity, r.RetailPrice ?? 0m))
                .ToList());
        // One finish action per open status, in status order; only the first is created with true
        // as its second argument.
        finishActions = statuses
            .Where(status => !status.IsClosed)
            .Select((status, index) => new OrderFinishAction(status, index == 0))
            .ToList();
    }

    private IReadOnlyList<OrderOptionPart> PartsFor(int? serviceId)
    {
        // A null id, or an id missing from the map, yields an empty list rather than null, so
        // callers can enumerate the result directly.
        return serviceId is { } id && partsByService.TryGetValue(id, out var parts)
            ? parts
            : Array.Empty<OrderOptionPart>();
    }

    public bool CanManage { get; }
    public IReadOnlyList<OrderOption> Workers { get; }
    public IReadOnlyList<OrderServiceOption> Services { get; }
    public IReadOnlyList<OrderOption> AssetTypeOptions { get; }
    public IReadOnlyList<OrderStatusOption> Statuses { get; }
    public IReadOnlyList<OrderStatusOption> OpenStatuses { get; }

    public int Id { get; private set; }
    public long OrderNumber { get; private set; }
    public int EditVersion { get; private set; }

    public bool IsNew => Id == 0;
    public string Title => IsNew
        ? C.A(JalneVikLanguage.NewOrder)
        : string.Format(C.A(JalneVikLanguage.OrderTitleFormat), OrderNumber);

    /// <summary>
    /// The status of a stored order. The listed flags all read CurrentStatus, so they are notified
    /// together with it.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(CanEdit), nameof(CanSave), nameof(CurrentStatus), nameof(IsClosed))]
    [ObservableProperty]
    private int currentStatusId;

    /// <summary>
    /// Stages are rebuilt only when the value really changes, so they stay empty until Load assigns
    /// a different status id.
    /// </summary>
    partial void OnCurrentStatusIdChanged(int value) => WireStageActions();

    /// <summary>
    /// Status chosen for a new order; ToEntity uses it only while IsNew is true.
    /// </summary>
    [ObservableProperty]
    private int selectedStatusId;

    [ObservableProperty]
    private bool quickDeliver;

    [NotifyPropertyChangedFor(nameof(ShowAddCustomer))]
    [ObservableProperty]
    private string customerSearch = string.Empty;

    [ObservableProperty]
    private bool hasCustomerResults;

    [ObservableProperty]
    private OrderCustomerOption? customer;

    /// <summary>
    /// HasCustomer and FinishNeedsCustomer are computed from Customer and have no notification of
    /// their own, so they are raised here.
    /// </summary>
    partial void OnCustomerChanged(OrderCustomerOption? value)
    {
        OnPropertyChanged(nameof(HasCustomer));
        OnPropertyChanged(nameof(FinishNeedsCustomer));
    }

    public OrderStatusOption? CurrentStatus => Statuses.FirstOrDefault(status => status.Id == CurrentStatusId);
    /// <summary>
    /// An unknown status id gives a null CurrentStatus and so counts as open.
    /// </summary>
    public bool IsClosed => CurrentStatus?.IsClosed == true;
    public bool CanEdit => CanManage && !IsClosed;
    public bool CanSave => CanEdit;

    public bool CanSaveChanges => CanEdit && !IsNew;
    public bool CanMove => CanManage && !IsNew && !HasInvoice;

    public System.Collections.ObjectModel.ObservableCollection<OrderCustomerOption> CustomerResults { get; } = new();
    public ObservableCollection<OrderAssetFieldViewModel> AssetFields { get; } = new();
    public bool HasAssetFields => AssetFields.Count > 0;
    public ObservableCollection<OrderLineViewModel> Lines { get; } = new();
    public ObservableCollection<OrderHistoryRow> History { get; } = new();
    public ObservableCollection<OrderPaymentRow> Payments { get; } = new();

    public int? InvoiceId { get; private set; }
    public bool HasInvoice => InvoiceId.HasValue;
    public bool HasPayments => Payments.Count > 0;

    /// <summary>
    /// Each line adds its own total plus its materials total, and the sum is rounded to two
    /// decimals.
    /// </summary>
    public decimal LinesSum => Math.Round(Lines.Sum(line => line.LineTotal + line.MaterialsTotal), 2);
    /// <summary>
    /// Difference between a total typed by the user and LinesSum. It is kept when lines change, so
    /// it shifts the new total instead of being recomputed.
    /// </summary>
    public decimal Adjustment { get; private set; }
    public bool HasAdjustment => Adjustment != 0m;
    /// <summary>
    /// A positive value gets an explicit plus sign, a negative one keeps its minus, and zero shows
    /// with no sign.
    /// </summary>
    public string AdjustmentDisplay => (Adjustment > 0m ? "+" : "") + Adjustment.ToString("F2");
    public decimal Total => Math.Round(LinesSum + Adjustment, 2);

    [ObservableProperty]
    private int assetTypeId;

    /// <summary>
    /// Every keystroke starts a search without awaiting it. SearchCustomersAsync itself drops
    /// results that arrive after the text has changed again.
    /// </summary>
    partial void OnCustomerSearchChanged(string value)
    {
        _ = SearchCustomersAsync(value);
    }

    private async Task SearchCustomersAsync(string value)
    {
        // Results are cleared before the length check, so emptying the search text also empties
        // the list.
        CustomerResults.Clear();
        HasCustomerResults = false;

        if (CustomerSearcher is null || value.Trim().Length < 1)
        {
            return;
        }

        var query = value.Trim();
        // Resuming on the captured context keeps the collection updates below on the thread that
        // started the search.
        var hits = await CustomerSearcher(query).ConfigureAwait(true);
        // The text may have changed while the searcher ran. If so, these hits belong to an older
        // query, and the newer search owns the list.
        if (!string.Equals(value, CustomerSearch, StringComparison.Ordinal))
        {
            return;
        }

        foreach (var hit in hits.Take(8))
        {
            CustomerResults.Add(hit);
        }

        HasCustomerResults = CustomerResults.Count > 0;
    }

    [ObservableProperty]
    private OrderServiceOption? pickedService;

    /// <summary>
    /// Picking a service only starts the addition; the task is kept in ServiceAdding so callers can
    /// await it.
    /// </summary>
    partial void OnPickedServiceChanged(OrderServiceOption? value)
    {
        if (value is not null)
        {
            ServiceAdding = AddServiceLine(value);
        }
    }

    public Task ServiceAdding { get; private set; } = Task.CompletedTask;

    /// <summary>Přidá výkon jako řádek i se spotřebním materiálem výkonu.</summary>
    private async Task AddServiceLine(OrderServiceOption pick)
    {
        // The service line gets this editor's removal and recalculation callbacks, and the pick's
        // price as invariant text with two decimals.
        var line = new OrderLineViewModel(OnMaterialForRemoval, RecalculateTotal)
        {
            ServiceItemId = pick.Id,
            Name = pick.Name,
            UnitPriceText = pick.Price.ToString("F2", System.Globalization.CultureInfo.InvariantCulture),
        };
        // Default materials are looked up by the picked id, and the line is filled from them
        // before its stock usage is read below.
        line.DefaultMaterials = PartsFor(pick.Id);
        line.FillDefaultMaterials();

        // Ověření se děje předem: když výkon nelze celý přidat, nezůstane po něm vlastní řádek.
        var usage = line.StockUsage().Concat(pick.Parts.Select(part => (part.ProductId, part.Quantity))).ToList();
        // Stock rows for every involved product are fetched first, because ReportStockShortage
        // sees only cached rows.
        await PrepareStockAsync(usage.Select(item => item.ProductId)).ConfigureAwait(true);
        // The new lines are not in Lines yet, so their usage is counted once, through usage. The
        // service line and its part lines are added together or not at all.
        if (ReportStockShortage(usage))
        {
            Lines.Add(line);
            foreach (var part in pick.Parts)
            {
                Lines.Add(NewLine(part.ProductId, part.Name, part.Quantity, part.Price));
            }
        }

        // Resetting to null lets the same service be picked again, because the generated setter
        // raises a change only when the value differs. The null pass through
        // OnPickedServiceChanged does nothing.
        PickedService = null;
    }

    /// <summary>Řádek materiálu – předvyplněný ceníkem, lze ručně upravit.</summary>
    private OrderLineViewModel NewLine(int productId, string name, decimal quantity, decimal price)
    {
        // Quantity and price are written as invariant text with two decimals, so 1.5 becomes
        // "1.50".
        return new OrderLineViewModel(OnMaterialForRemoval, RecalculateTotal)
        {
            ProductId = productId,
            Name = name,
            QuantityText = quantity.ToString("F2", System.Globalization.CultureInfo.InvariantCulture),
            UnitPriceText = price.ToString("F2", System.Globalization.CultureInfo.InvariantCulture),
        };
    }

    public ObservableCollection<OrderPartOption> PartResults { get; } = new();
    public Func<string, Task<List<OrderPartOption>>>? PartSearcher { get; set; }

    [ObservableProperty]
    private string partSearch = string.Empty;

    [ObservableProperty]
    private bool hasPartResults;

    partial void OnPartSearchChanged(string value)
    {
        _ = SearchPartsAsync(value);
    }

    private async Task SearchPartsAsync(string value)
    {
        PartResults.Clear();
        HasPartResults = false;

        if (PartSearcher is null || value.Trim().Length < 1)
        {
            return;
        }

        var hits = await PartSearcher(value.Trim());
        // Hits for a search text that has since changed are dropped.
        if (!string.Equals(value, PartSearch, StringComparison.Ordinal))
        {
            return;
        }

        foreach (var hit in hits.Take(8))
        {
            PartResults.Add(hit);
        }

        HasPartResults = PartResults.Count > 0;
    }

    [ObservableProperty]
    private int workerId;

    [ObservableProperty]
    private string notes = string.Empty;

    [ObservableProperty]
    private string totalDisplay = C.Fmt(JalneVikLanguage.MoneyTwoDecimalsFormat, 0m);

    [ObservableProperty]
    private string depositText = string.Empty;

    [ObservableProperty]
    private string totalText = C.Fmt(JalneVikLanguage.MoneyTwoDecimalsFormat, 0m);

    /// <summary>
    /// Lets the user type a target total; its difference from LinesSum becomes Adjustment.
    /// </summary>
    partial void OnTotalTextChanged(string value)
    {
        if (updatingTotal || loading)
        {
            return;
        }

        // When C.ParseMoney returns null, Adjustment stays as it was, so unfinished input does not
        // reset the total.
        if (C.ParseMoney(value) is not { } typed)
        {
            return;
        }

        // Example: LinesSum 1200.00 and a typed 1000 give Adjustment -200.00, so Total is 1000.00.
        Adjustment = Math.Round(typed - LinesSum, 2);
        // Only the display and notifications are refreshed; TotalText keeps what the user typed.
        RefreshTotals();
    }

    [ObservableProperty]
    private string changeNote = string.Empty;

    [RelayCommand]
    private void ResetAdjustment()
    {
        // Clearing the adjustment and rewriting TotalText returns the total to LinesSum.
        Adjustment = 0m;
        RecalculateTotal();
    }

    private void RefreshTotals()
    {
        TotalDisplay = $"{Total:F2}";
        OnPropertyChanged(nameof(Total));
        OnPropertyChanged(nameof(HasAdjustment));
        OnPropertyChanged(nameof(AdjustmentDisplay));
        OnPropertyChanged(nameof(RemainingDisplay));
        OnPropertyChanged(nameof(FinishShowsPayment));
    }

    public string NetPaidDisplay => $"{depositSum:F2}";
    /// <summary>
    /// Deposits above the total show 0.00 instead of a negative remainder.
    /// </summary>
    public string RemainingDisplay => $"{Math.Max(0m, Total - depositSum):F2}";
    public bool CanRework => CanManage && !IsNew && HasInvoice;
    public bool CanTakeDeposit => CanManage && !IsNew && !IsClosed;
    public bool CanRefund => CanManage && !IsNew && !HasInvoice && depositSum > 0m;

    [ObservableProperty]
    private bool isFinishOpen;

    [ObservableProperty]
    private OrderStatusOption? finishStatus;

    [NotifyPropertyChangedFor(nameof(FinishUnpaidDisplay), nameof(FinishNeedsCustomer), nameof(FinishHasUnpaid))]
    [ObservableProperty]
    private bool finishCreateInvoice = true;

    partial void OnFinishCreateInvoiceChanged(bool value)
    {
        OnPropertyChanged(nameof(FinishShowsPayment));
        OnPropertyChanged(nameof(FinishShowsDiscountScope));
    }

    [NotifyPropertyChangedFor(nameof(FinishUnpaidDisplay), nameof(FinishNeedsCustomer), nameof(FinishHasUnpaid))]
    [ObservableProperty]
    private string paidNowText = string.Empty;

    [NotifyPropertyChangedFor(nameof(FinishUnpaidDisplay), nameof(FinishNeedsCustomer), nameof(FinishHasUnpaid), nameof(FinishRemainingDisplay))]
    [ObservableProperty]
    private string discountText = string.Empty;

    partial void OnDiscountTextChanged(string value)
    {
        // Any change to the discount overwrites the paid amount with the full remainder after the
        // discount, replacing what was typed before.
        PaidNowText = FinishRemaining.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
        OnPropertyChanged(nameof(FinishShowsDiscountScope));
    }

    [ObservableProperty]
    private string finishNote = string.Empty;

    [ObservableProperty]
    private int discountScopeIndex;

    /// <summary>
    /// Indexes 1 and 2 pick the other scopes; any other index, 0 included, means proportional.
    /// </summary>
    public DiscountScope DiscountScope => DiscountScopeIndex switch
    {
        1 => DiscountScope.PartsFirst,
        2 => DiscountScope.ServiceOnly,
        _ => DiscountScope.Proportional,
    };

    public bool FinishShowsDiscountScope => FinishShowsPayment && Discount > 0m;

    /// <summary>
    /// A negative or null amount counts as 0.
    /// </summary>
    public decimal PaidNow => Math.Max(0m, C.ParseMoney(PaidNowText) ?? 0m);
    private decimal Remaining => Math.Max(0m, Total - depositSum);
    /// <summary>
    /// Without an invoice there is no discount. With one, the discount is clamped between 0 and
    /// Total, so 1500 off a 1000 total counts as 1000.
    /// </summary>
    public decimal Discount => FinishCreateInvoice
        ? Math.Min(Total, Math.Max(0m, C.ParseMoney(DiscountText) ?? 0m))
        : 0m;

    /// <summary>Zbývá doplatit se slevou.</summary>
    private decimal FinishRemaining => Math.Max(0m, Total - Discount - depositSum);
    public string FinishRemainingDisplay => FinishRemaining.ToString("F2");

    /// <summary>Nedoplatek – co zůstane pohledávkou po odečtení zaplacené částky.</summary>
    public decimal FinishUnpaid => FinishCreateInvoice
        ? Math.Max(0m, Math.Round(FinishRemaining - PaidNow, 2))
        : 0m;

    /// <summary>
    /// Example: Total 1000, deposits 300 and discount 100 leave 600 remaining; paying 400 now
    /// leaves 200 unpaid.
    /// </summary>
    public bool FinishHasUnpaid => FinishUnpaid > 0m;
    public string FinishUnpaidDisplay => FinishUnpaid.ToString("F2");
    /// <summary>
    /// False whenever nothing stays unpaid, whatever Customer holds.
    /// </summary>
    public bool FinishNeedsCustomer => FinishHasUnpaid && Customer == null;
    /// <summary>Platební oddíl dokončení – jen při skutečně kladné částce.</summary>
    public bool FinishShowsPayment => FinishCreateInvoice && Total > 0m;

    /// <summary>Otevře panel dokončení pro daný stav.</summary>
    public void OpenFinish(OrderStatusOption status)
    {
        FinishStatus = status;
        var closed = Statuses.FirstOrDefault(s => s.IsClosed);
        // An invoice is proposed only for a positive total, and only when the chosen status is the
        // first closed status or no closed status exists.
        FinishCreateInvoice = Total > 0m && (closed == null || closed.Id == status.Id);
        // The discount is cleared before PaidNowText is computed, so the proposed payment is the
        // full remainder with no leftover discount.
        DiscountText = string.Empty;
        DiscountScopeIndex = 0;
        PaidNowText = FinishRemaining.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
        // Raised explicitly because the generated setter stays silent when the text is unchanged;
        // the same holds for FinishNote below.
        OnPropertyChanged(nameof(PaidNowText));
        FinishNote = string.Empty;
        OnPropertyChanged(nameof(FinishNote));
        IsFinishOpen = true;
    }

    private static string? Localized(string? text)
    {
        // With null text, or with no localization service registered, the text is returned
        // unchanged.
        if (text is null ||
            App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService))
                is not JalneVik.Desktop.Services.ILocalizationService localization)
        {
            return text;
        }

        return JalneVik.Desktop.Services.ServiceSystemText.Translate(text, localization);
    }

    /// <summary>Naplní editor kompletní zakázkou (editace).</summary>
    public void Load(ServiceOrder order, string? customerName, string? customerPhone)
    {
        // Mutes the total and asset-type handlers while stored values are copied in; finally
        // resets the flag even if copying throws.
        loading = true;
        try
        {
            Id = order.Id;
            OrderNumber = order.OrderNumber;
            EditVersion = order.EditVersion;
            CurrentStatusId = order.StatusId;
            // The customer option pairs the order's customer id with the separately supplied name
            // and phone; a missing name becomes empty.
            Customer = order.CustomerId is { } customerId
                ? new OrderCustomerOption(customerId, customerName ?? string.Empty, customerPhone)
                : null;
            // A null worker or asset type becomes 0, matching the no-selection entries that
            // ToEntity maps back to null.
            WorkerId = order.WorkerId ?? 0;
            Notes = order.Notes ?? string.Empty;
            AssetTypeId = order.AssetTypeId ?? 0;
            // Values without a field id group under 0, and when several values share a field only
            // the first is kept. AssetTypeId is already set, so the stored type's fields are used.
            FillAssetFields(order.AssetValues
                .GroupBy(value => value.AssetFieldId ?? 0)
                .ToDictionary(group => group.Key, group => group.First().Value));

            Lines.Clear();
            // Set before the lines are added, so the recalculations they trigger already include
            // it.
            Adjustment = order.Adjustment;
            foreach (var line in order.Lines)
            {
                Lines.Add(new OrderLineViewModel(OnMaterialForRemoval, RecalculateTotal, line)
                {
                    DefaultMaterials = PartsFor(line.ServiceItemId),
                });
            }

            History.Clear();
            foreach (var entry in order.History)
            {
                // Stored times are treated as UTC and shown in local time.
                var changedAt = DateTime.SpecifyKind(entry.ChangedAt, DateTimeKind.Utc).ToLocalTime();
                History.Add(new OrderHistoryRow(
                    entry.StatusName,
                    changedAt.ToString(JalneVikLanguage.DateTimeMinuteLocalFormat, System.Globalization.CultureInfo.InvariantCulture),
                    entry.UserName,
                    Localized(entry.Note)));
            }

            InvoiceId = order.InvoiceId;

            Payments.Clear();
            foreach (var payment in order.Payments)
            {
                var paidAt = DateTime.SpecifyKind(payment.Date, DateTimeKind.Utc).ToLocalTime();
                var paidText = paidAt.ToString(JalneVikLanguage.DateTimeMinuteLocalFormat, System.Globalization.CultureInfo.InvariantCulture);
                Payments.Add(new OrderPaymentRow(payment.Amount, payment.Kind == ServiceOrderPaymentKind.Refund, paidText, payment.UserName));
            }

            // Every payment amount is summed as stored, refunds included, with no sign change.
            depositSum = order.Payments.Sum(payment => payment.Amount);
            DepositText = string.Empty;
            IsFinishOpen = false;
            ChangeNote = string.Empty;
        }
        finally
        {
            loading = false;
        }

        // Runs after loading ends, so TotalText is written while the handlers are live but guarded
        // by updatingTotal.
        RecalculateTotal();
        // Stock for every product used by the loaded lines is fetched without waiting;
        // StockLoading exposes that task.
        StockLoading = PrepareStockAsync(Lines.SelectMany(line => line.StockUsage()).Select(item => item.ProductId));
        // These values depend on Id, InvoiceId, Payments or depositSum, which raise no
        // notifications of their own.
        OnPropertyChanged(nameof(Title));
        OnPropertyChanged(nameof(IsNew));
        OnPropertyChanged(nameof(CanSaveChanges));
        OnPropertyChanged(nameof(CanMove));
        OnPropertyChanged(nameof(Services));
        OnPropertyChanged(nameof(HasInvoice));
        OnPropertyChanged(nameof(HasPayments));
        OnPropertyChanged(nameof(CanRework));
        OnPropertyChanged(nameof(CanTakeDeposit));
        OnPropertyChanged(nameof(CanRefund));
        OnPropertyChanged(nameof(NetPaidDisplay));
        OnPropertyChanged(nameof(RemainingDisplay));
        OnPropertyChanged(nameof(Payments));
    }

    public ObservableCollection<OrderStageViewModel> Stages { get; } = new();

    public IReadOnlyList<OrderFinishAction> FinishActions => finishActions;
    private readonly IReadOnlyList<OrderFinishAction> finishActions;

    private void WireStageActions()
    {
        Stages.Clear();
        // Index of the current status among the open statuses, or -1 when it is closed or unknown.
        var currentIndex = OpenStatuses.ToList().FindIndex(status => status.Id == CurrentStatusId);
        for (var i = 0; i < OpenStatuses.Count; i++)
        {
            // Example: with open statuses A, B, C and current B, A gets (false, true), B gets
            // (true, false) and C gets (false, false). With index -1 every stage gets (false,
            // false).
            Stages.Add(new OrderStageViewModel(
                OpenStatuses[i],
                i == currentIndex,
                currentIndex >= 0 && i < currentIndex));
        }
    }

    private void FillAssetFields(Dictionary<int, string> savedValues)
    {
        AssetFields.Clear();
        if (!assetTypeById.TryGetValue(AssetTypeId, out var type))
        {
            return;
        }

        // Only active, non-deleted fields appear, ordered by SortOrder; each takes its saved value
        // or an empty string.
        foreach (var field in type.Fields.Where(f => f.IsActive && !f.IsDeleted).OrderBy(f => f.SortOrder))
        {
            AssetFields.Add(new OrderAssetFieldViewModel(field, savedValues.TryGetValue(field.Id, out var value) ? value : string.Empty));
        }

        OnPropertyChanged(nameof(AssetFields));
    }

    partial void OnAssetTypeIdChanged(int value)
    {
        // A user's change of asset type starts with empty values; during Load, Load fills the
        // saved values itself.
        if (!loading)
        {
            FillAssetFields(new Dictionary<int, string>());
        }
    }

    /// <summary>Klient výdejky – nepovinný; zakázka zůstane i bez něj.</summary>
    public bool HasCustomer => Customer != null;

    /// <summary>Vyhledává klienty podle zadaného textu.</summary>
    public Func<string, Task<List<OrderCustomerOption>>>? CustomerSearcher { get; set; }

    /// <summary>Telefon/kód jde do nového klienta rovnou z hledání.</summary>
    public bool CanAddCustomer { get; set; }
    public Action<string>? NewCustomerRequested { get; set; }
    public bool ShowAddCustomer => CanAddCustomer && !string.IsNullOrEmpty(CustomerSearch);

    [RelayCommand]
    private void AddNewCustomer()
    {
        // Jen když se zrovna něco hledá.
        if (CanAddCustomer && Customer == null && !string.IsNullOrWhiteSpace(CustomerSearch))
        {
            // Passes the trimmed search text on; nothing happens when a customer is already
            // chosen.
            NewCustomerRequested?.Invoke(CustomerSearch.Trim());
        }
    }

    /// <summary>Klient zapsaný na místě jako nový.</summary>
    public void UseNewCustomer(int id, string name, string? phone)
    {
        PickCustomer(new OrderCustomerOption(id, name, phone));
    }

    [RelayCommand]
    private void PickCustomer(OrderCustomerOption? pick)
    {
        Customer = pick;
        // Clearing the search text also starts an empty search, which clears the results once more
        // and returns.
        CustomerSearch = string.Empty;
        CustomerResults.Clear();
        HasCustomerResults = false;
    }

    [RelayCommand]
    private void ClearCustomer() => Customer = null;

    /// <summary>
    /// Called with distinct product ids and this order's Id, which is 0 for a new order.
    /// </summary>
    public Func<List<int>, int, Task<List<ServiceStockDto>>>? StockLookup { get; set; }
    public bool BlockOnShortage { get; set; }
    public Action<string>? StockWarning { get; set; }
    public Task StockLoading { get; private set; } = Task.CompletedTask;

    [RelayCommand]
    private async Task PickPartAsync(OrderPartOption pick)
    {
        // Prodejní položka se do zakázky přidá rovnou jako řádek – materiál je sortiment jako každý jiný.
        await PrepareStockAsync([pick.Id]);
        // One unit is checked against stock, and the line is added with quantity 1 at the part's
        // price.
        if (ReportStockShortage([(pick.Id, 1m)]))
        {
            Lines.Add(NewLine(pick.Id, pick.Name, 1m, pick.Price));
        }

        // The part search is reset whether or not the line was added.
        PartSearch = string.Empty;
        PartResults.Clear();
        HasPartResults = false;
    }

    [RelayCommand]
    private void AddCustomLine()
    {
        Lines.Add(new OrderLineViewModel(OnMaterialForRemoval, RecalculateTotal));
    }

    private void OnMaterialForRemoval(OrderLineViewModel line)
    {
        // Callback handed to each line. Removing the line raises CollectionChanged, which
        // recalculates the total.
        Lines.Remove(line);
    }

    private void RecalculateTotal()
    {
        // The flag keeps OnTotalTextChanged from turning this write into a new Adjustment.
        updatingTotal = true;
        TotalText = Total.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
        updatingTotal = false;
        RefreshTotals();
    }

    private void OnLinesChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        RecalculateTotal();
    }

    /// <summary>Vrátí první chybu, která brání uložení, jinak null.</summary>
    public string? Problem()
    {
        // Checks run in order and the first failure wins: each line's name, quantity, price and
        // size, then the total, then the asset fields.
        foreach (var line in Lines)
        {
            if (string.IsNullOrWhiteSpace(line.Name))
            {
                return C.A(JalneVikLanguage.ServiceOrderLineNameRequired);
            }

            if (line.Quantity <= 0m)
            {
                return string.Format(C.A(JalneVikLanguage.ServiceOrderLineQuantityInvalid), line.Name);
            }

            // The price must give a value from C.ParseMoney and must not be negative; 0 passes.
            if (C.ParseMoney(line.UnitPriceText) is not { } price || price < 0m)
            {
                return string.Format(C.A(JalneVikLanguage.ServiceOrderLinePriceInvalid), line.Name);
            }

            // Each limit applies on its own and to the product. Quantity 50 at 3,000,000 passes
            // the first two limits, but its product of 150,000,000 exceeds 100,000,000.
            if (line.Quantity > 100000m || price > 10000000m || line.Quantity * price > 100000000m)
            {
                return string.Format(C.A(JalneVikLanguage.ServiceOrderLineTooLarge), line.Name);
            }
        }

        // Reachable through a negative Adjustment: lines of 100 with a typed total of -50 give
        // Total -50.
        if (Total < 0m)
        {
            return C.A(JalneVikLanguage.ServiceOrderTotalNegative);
        }

        foreach (var field in AssetFields)
        {
            if (field.IsRequired && string.IsNullOrWhiteSpace(field.Value))
            {
                return string.Format(C.A(JalneVikLanguage.ServiceOrderAssetFieldRequired), field.Name);
            }

            // A blank Number field passes this check; the required check above covers blanks.
            if (field.Kind == AssetFieldType.Number && !string.IsNullOrWhiteSpace(field.Value) && C.ParseMoney(field.Value) is null)
            {
                return string.Format(C.A(JalneVikLanguage.ServiceOrderAssetFieldNumberInvalid), field.Name);
            }
        }

        return null;
    }

    /// <summary>
    /// Builds the entity from current editor state; the EditVersion read by Load goes back
    /// unchanged, and is 0 for a new order.
    /// </summary>
    public JalneVik.Core.Entities.ServiceOrder ToEntity()
    {
        return new JalneVik.Core.Entities.ServiceOrder
        {
            Id = Id,
            CustomerId = Customer?.Id,
            AssetTypeId = AssetTypeId == 0 ? null : AssetTypeId,
            StatusId = IsNew ? SelectedStatusId : CurrentStatusId,
            WorkerId = WorkerId == 0 ? null : WorkerId,
            Notes = Notes,
            Adjustment = Adjustment,
            EditVersion = EditVersion,
            Lines = Lines.Select(line => line.ToEntity()).ToList(),
            AssetValues = AssetFields.Select(field => new ServiceOrderAssetValue
            {
                AssetFieldId = field.FieldId,
                FieldName = field.Name,
                Value = field.Value ?? string.Empty,
            }).ToList(),
        };
    }

    private void WireLines()
    {
        Lines.CollectionChanged += WireLine;
    }

    private async Task PrepareStockAsync(IEnumerable<int> productIds)
    {
        // Duplicate ids are removed, and nothing is fetched when there is no lookup delegate or no
        // id.
        var ids = productIds.Distinct().ToList();
        if (StockLookup is null || ids.Count == 0)
        {
            return;
        }

        try
        {
            // Returned rows overwrite cached ones; products that are not returned keep whatever
            // row they had.
            foreach (var row in await StockLookup(ids, Id))
            {
                stockByProduct[row.ProductId] = row;
            }
        }
        catch (Exception ex)
        {
            // A failed lookup is logged and swallowed, so checks go on with the cache as it is;
            // products with no cached row are not checked.
            Serilog.Log.Warning(ex, C.A(JalneVikLanguage.ServiceOrderStockCheckFailed));
        }
    }

    /// <summary>
    /// Returns true when the addition may go ahead: no shortage, or a shortage while
    /// BlockOnShortage is false. Quantities are grouped per product first.
    /// </summary>
    private bool ReportStockShortage(IEnumerable<(int ProductId, decimal Quantity)> adding)
    {
        var problems = new List<string>();
        foreach (var grouped in adding.GroupBy(item => item.ProductId))
        {
            // Products with no cached row, or whose stock is not tracked, are skipped.
            if (!stockByProduct.TryGetValue(grouped.Key, out var row) || !row.TrackStock)
            {
                continue;
            }

            // The needed amount is what the current lines already use for the product plus what is
            // being added, rounded to three decimals. Additions must not be in Lines yet, or they
            // count twice.
            var needed = Math.Round(Lines.SelectMany(line => line.StockUsage()).Where(u => u.ProductId == grouped.Key).Sum(u => u.Quantity) + grouped.Sum(u => u.Quantity), 3);
            // Example: lines use 2 and 1.5 is being added with 3 available. The needed 3.500
            // exceeds 3.000, so a shortage line is recorded. Available stock below zero is shown
            // as 0.000.
            if (needed > Math.Round(row.Available, 3))
            {
                problems.Add(string.Format(
                    C.A(JalneVikLanguage.ServiceOrderStockShortageLine),
                    row.Name,
                    needed.ToString("F3", System.Globalization.CultureInfo.InvariantCulture),
                    Math.Max(0m, row.Available).ToString("F3", System.Globalization.CultureInfo.InvariantCulture)));
            }
        }

        if (problems.Count == 0)
        {
            return true;
        }

        // One closing sentence says whether the shortage blocks, and all lines reach StockWarning
        // as a single text.
        problems.Add(C.A(BlockOnShortage ? JalneVikLanguage.ServiceOrderStockBlocking : JalneVikLanguage.ServiceOrderStockNonBlocking));
        StockWarning?.Invoke(string.Join(Environment.NewLine, problems));
        return !BlockOnShortage;
    }

    /// <summary>
    /// With zero added quantities, the needed amount equals what Lines already use, so this checks
    /// whether the current lines fit the cached stock. It fetches no stock first.
    /// </summary>
    private bool CanMutateStock(IReadOnlyList<int> productIds) => ReportStockShortage(productIds.Select(id => (id, 0m)));

    private async Task<bool> CanAddMaterialAsync(int productId)
    {
        // Fetches the product's stock first, then checks one more unit against it.
        await PrepareStockAsync([productId]);
        return ReportStockShortage([(productId, 1m)]);
    }

    private void WireLine(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Only additions are wired; every other collection change is ignored.
        if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add || e.NewItems is null)
        {
            return;
        }

        foreach (OrderLineViewModel line in e.NewItems)
        {
            // Every added line, including lines added by Load, gets these two stock callbacks.
            line.StockIncreased = CanMutateStock;
            line.CanAddMaterial = CanAddMaterialAsync;
        }
    }
}
