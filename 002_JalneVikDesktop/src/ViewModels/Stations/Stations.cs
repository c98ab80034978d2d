using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using JalneVik.Application.Stations;
using JalneVik.Core.Entities;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.ViewModels.Stations;

/// <summary>
///     Edits one station's printer settings.
/// </summary>
public sealed partial class StationRowViewModel : ObservableObject
{
    private readonly StationsViewModel _owner;
    private readonly int _fallbackPort = JalneVik.Desktop.Services.NetworkPrinterDiscoveryService.RawPrintPort;

    private readonly IReadOnlyList<PrintLanguageChoice> _printLanguageChoices = PrintLanguageChoice.All();

    private int _id;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ItemsSummary), nameof(ChooseItemsLabel), nameof(AllItemsHint))]
    private bool _includeAllItems;

    [ObservableProperty]
    private bool _isActive = true;

    [ObservableProperty]
    private string _name = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanTestPrinter))]
    private string _printerIp = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsPaper80))]
    private int _paperWidthMm = 80;

    [ObservableProperty]
    private PrintLanguageChoice _selectedPrintLanguage;

    [ObservableProperty]
    private bool _useCustomTicket;

    /// <summary>This station's own ticket format, edited on demand in the ticket dialog.</summary>
    private StationTicketOptionsViewModel _ticketOptions = new();

    public StationRowViewModel(StationsViewModel owner, Station? source = null)
    {
        _owner = owner;
        // Picked before the null check so a new station also starts with a language.
        _selectedPrintLanguage = PrintLanguageChoice.Find(PrintLanguageChoices, null);

        if (source is null)
        {
            return;
        }

        Id = source.Id;
        _name = source.Name;
        _printerIp = source.PrinterIp ?? string.Empty;
        // Saved stations keep their stored port, and ToEntity writes it back unchanged; only new
        // stations take the 9100 default. Nothing on this row edits it.
        _fallbackPort = source.PrinterPort;
        owner.PrinterDiscovery.EnsureContains(source.PrinterIp);
        _paperWidthMm = source.PaperWidthMm;
        _includeAllItems = source.IncludeAllItems;
        _isActive = source.IsActive;
        _useCustomTicket = source.UseCustomTicket;
        // Loading assigns backing fields directly, so the change hooks never run here: no
        // ConfigurePrinter call, no ticket seeding and no clearing of decisions.
        _selectedPrintLanguage = PrintLanguageChoice.Find(PrintLanguageChoices, source.PrintLanguage);
        // Set before TicketOptions so a blank or whitespace JSON falls back to the general ticket
        // and is not treated as the station's own.
        HasOwnTicketOptions = !string.IsNullOrWhiteSpace(source.TicketOptionsJson);
        TicketOptions = StationTicketOptionsViewModel.From(HasOwnTicketOptions
            ? StationTicketOptions.FromJson(source.TicketOptionsJson)
            : owner.GeneralTicket.ToOptions());

        foreach (var item in source.Items)
        {
            // IsExcluded is stored inverted. If a category id repeats, the last item wins.
            Decisions[item.CategoryId] = !item.IsExcluded;
        }
    }

    public int Id
    {
        get => _id;
        set => _id = value;
    }

    /// <summary>
    /// Id 0 marks a station that has not been saved yet.
    /// </summary>
    public bool IsNew => Id == 0;

    /// <summary>
    ///     True once this station has its own ticket format, either saved or started when the custom ticket was switched
    ///     on. Until then the station reads the general ticket.
    /// </summary>
    internal bool HasOwnTicketOptions { get; private set; }

    /// <summary>Plain-language description of which ticket this station prints.</summary>
    public string TicketSummary => StationsViewModel.Loc(UseCustomTicket ? "جانوسی تایبەت بەم بێژەیە" : "تیکەتی گشتی");

    [RelayCommand]
    private void EditTicket() => _owner.OpenStationTicket(this);

    /// <summary>
    ///     This station's ticket format: its own when it has one, otherwise a copy of the general one.
    /// </summary>
    public StationTicketOptionsViewModel TicketOptions
    {
        get => _ticketOptions;

        private set => _ticketOptions = value;
    }

    /// <summary>
    ///     Per-category decisions for this station, keyed by category id: true allows the category, false excludes it.
    /// </summary>
    public Dictionary<int, bool> Decisions { get; private set; } = [];

    public string ChooseItemsLabel =>
        StationsViewModel.Loc(IncludeAllItems ? "بڕیاری هەڵبژاردەت لابردن" : "هەڵبژاردەی بڕیار");

    public string AllItemsHint => StationsViewModel.Loc(IncludeAllItems
        ? "یەک بڕیار هەڵبژێرە بۆ لابردنی شتێک"
        : "یەک بڕیار هەڵبژێرە بۆ یەکخستن");

    public string ItemsSummary
    {
        get
        {
            var allowed = Decisions.Where(static pair => pair.Value).Select(Describe).ToList();
            var excluded = Decisions.Where(static pair => !pair.Value).Select(Describe).ToList();

            if (IncludeAllItems)
            {
                return excluded.Count == 0
                    ? StationsViewModel.Loc("هەموو شتەکان چاپ دەکرێن")
                    : string.Format(StationsViewModel.Loc("هەموو شتەکان جگە لە {0}"), Join(excluded));
            }

            if (allowed.Count == 0)
            {
                return StationsViewModel.Loc("هیچ بڕیارێک هەڵنەبژێردراوە");
            }

            // With both lists present, the allowed names are shown with only a count of
            // exclusions, e.g. three names and 2.
            return excluded.Count == 0
                ? Join(allowed)
                : string.Format(StationsViewModel.Loc("{0} لە جیاتی {1}"), Join(allowed), excluded.Count);
        }
    }

    internal void ReplaceDecisions(Dictionary<int, bool> decisions)
    {
        Decisions = decisions;
        OnPropertyChanged(nameof(ItemsSummary));
    }

    /// <summary>
    ///     Whether the station prints on 80 mm paper rather than 58 mm.
    /// </summary>
    public bool IsPaper80
    {
        // Any width of 70 mm or more counts as 80 mm paper, so a stored 72 reads as true. Setting
        // the flag snaps the width to 80 or 58.
        get => PaperWidthMm >= 70;
        set => PaperWidthMm = value ? 80 : 58;
    }

    public bool CanTestPrinter => !string.IsNullOrWhiteSpace(PrinterIp);

    /// <summary>
    ///     Languages a station may print in.
    /// </summary>
    public IReadOnlyList<PrintLanguageChoice> PrintLanguageChoices => _printLanguageChoices;

    public Station ToEntity() => new()
    {
        Id = Id,
        Name = (Name ?? string.Empty).Trim(),
        PrinterIp = string.IsNullOrWhiteSpace(PrinterIp) ? null : PrinterIp.Trim(),
        PrinterPort = _fallbackPort,
        PaperWidthMm = PaperWidthMm,
        IncludeAllItems = IncludeAllItems,
        IsActive = IsActive,
        UseCustomTicket = UseCustomTicket,
        PrintLanguage = SelectedPrintLanguage is null || SelectedPrintLanguage.IsGeneral
            ? null
            : SelectedPrintLanguage.Code,
        TicketOptionsJson = UseCustomTicket || HasOwnTicketOptions ? TicketOptions.ToOptions().ToJson() : null,
        Items = Decisions.Select(static pair => new StationItem { CategoryId = pair.Key, IsExcluded = !pair.Value }).ToList()
    };

    [RelayCommand]
    private Task Save() => _owner.SaveAsync(this);

    [RelayCommand]
    private Task Delete() => _owner.DeleteAsync(this);

    [RelayCommand]
    private void EditItems() => _owner.OpenItemsWindow(this);

    [RelayCommand]
    private Task TestPrinter() => _owner.TestPrintAsync(this);

    /// <summary>
    ///     For a station that is already saved, hands a newly chosen print language to the owner.
    /// </summary>
    partial void OnSelectedPrintLanguageChanged(PrintLanguageChoice value)
    {
        // New stations (Id 0) and null selections are not passed on.
        if (Id == 0 || value == null)
        {
            return;
        }

        _ = _owner.ApplyPrintLanguageAsync(this);
    }

    /// <summary>
    /// The same category id means opposite things in the two modes: true allows it, false excludes
    /// it. Flipping the mode therefore starts from an empty map. The toolkit runs this hook before
    /// it raises ItemsSummary, so the summary already sees the empty map.
    /// </summary>
    partial void OnIncludeAllItemsChanged(bool value) => Decisions = [];

    partial void OnUseCustomTicketChanged(bool value)
    {
        OnPropertyChanged(nameof(TicketSummary));
        CopySavedTicketIfFirstEdit(value);
    }

    /// <summary>
    ///     Seeds a station's own format from the general one the first time it is edited, so turning the toggle on starts
    ///     from what the station was already printing instead of a blank ticket.
    /// </summary>
    private void CopySavedTicketIfFirstEdit(bool enabled)
    {
        // Seeds only on the first switch-on. Later toggles keep whatever was edited since.
        if (!enabled || HasOwnTicketOptions)
        {
            return;
        }

        TicketOptions.CopyFrom(_owner.GeneralTicket);
        HasOwnTicketOptions = true;
    }

    private string Describe(KeyValuePair<int, bool> pair) => _owner.GetSectionName(pair.Key);

    private static string Join(List<string> items)
    {
        // Shows at most three names plus the count left over: five items give three names and 2.
        if (items.Count > 3)
        {
            return string.Format(StationsViewModel.Loc("{0} و {1} ترتر"), string.Join("، ", items.Take(3)), items.Count - 3);
        }

        return string.Join("، ", items);
    }
}
