/*
 * Wraps one ItemNote for editing as a bindable row. The constructor copies the entity into text
 * fields and flags, and ToEntity turns them back. Section scope lives in Decisions, keyed by
 * category id: true marks a section as included and false marks it as excepted. ScopeSummary
 * renders this through the owner's SectionName. The save, delete and scope commands hand the row
 * to the owning ItemNotesViewModel. Toggling IncludeAllItems empties Decisions, so decisions
 * applied before a toggle are lost.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.ItemNotes;

public sealed partial class ItemNoteRowViewModel : ObservableObject
{
    private readonly ItemNotesViewModel _owner;

    public ItemNoteRowViewModel(ItemNotesViewModel owner, ItemNote? source = null)
    {
        _owner = owner;

        // A null source leaves Id at 0, so IsNew is true, the texts are empty and both flags are
        // true.
        if (source is null)
            return;

        Id = source.Id;
        _text = source.Text;
        // Zero is shown as empty text, and ParseAmount maps empty text back to zero, so the value
        // survives a round trip.
        _priceText = source.Price == decimal.Zero
            ? string.Empty
            : source.Price.ToString(CultureInfo.InvariantCulture);
        _costText = source.Cost == decimal.Zero
            ? string.Empty
            : source.Cost.ToString(CultureInfo.InvariantCulture);
        _includeAllItems = source.IncludeAllItems;
        _isActive = source.IsActive;

        // Each stored value is the inverse of IsExcluded. If a CategoryId repeats, the last row's
        // value wins.
        foreach (var row in source.Sections)
            Decisions[row.CategoryId] = !row.IsExcluded;
    }

    public int Id { get; set; }

    [ObservableProperty]
    private string _text = string.Empty;

    [ObservableProperty]
    private string _priceText = string.Empty;

    [ObservableProperty]
    private string _costText = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ScopeSummary), nameof(ChooseSectionsLabel), nameof(AllItemsHint))]
    private bool _includeAllItems = true;

    [ObservableProperty]
    private bool _isActive = true;

    public bool IsNew => Id == 0;

    public Dictionary<int, bool> Decisions { get; private set; } = new();

    public string ChooseSectionsLabel =>
        ItemNotesViewModel.L(IncludeAllItems ? "Excepciones…" : "Escoger secciones…");

    public string AllItemsHint =>
        ItemNotesViewModel.L(IncludeAllItems
            ? "Excepciones: secciones excluidas (tiene prioridad si alguna sección con más detalle coincide)."
            : "Alcance: solo las secciones marcadas. Tiene prioridad sobre «Todos».");

    /// <summary>
    /// In all-items mode only false entries are listed, as exceptions. Otherwise only true entries
    /// are listed. For example, with IncludeAllItems false and no true entries, the result is
    /// "Ninguna sección".
    /// </summary>
    public string ScopeSummary
    {
        get
        {
            var included = Decisions
                .Where(static kv => kv.Value)
                .Select(a => _owner.SectionName(a.Key))
                .ToList();
            var excepted = Decisions
                .Where(static kv => !kv.Value)
                .Select(a => _owner.SectionName(a.Key))
                .ToList();

            if (IncludeAllItems)
            {
                if (excepted.Count > 0)
                    return string.Format(ItemNotesViewModel.L("Todos, excepto: {0}"), Summarize(excepted));
                return ItemNotesViewModel.L("Todos los artículos");
            }

            if (included.Count > 0)
                return Summarize(included);
            return ItemNotesViewModel.L("Ninguna sección");
        }
    }

    /// <summary>
    /// Lists of more than three names are cut to three plus a count. For example, five names give
    /// "A / B / C (+2 más)".
    /// </summary>
    private static string Summarize(List<string> path)
    {
        if (path.Count > 3)
            return string.Format(
                ItemNotesViewModel.L("{0} (+{1} más)"),
                string.Join(" / ", path.Take(3)),
                path.Count - 3);

        return string.Join(" / ", path);
    }

    /// <summary>
    /// The dictionary is replaced whole, not merged. ScopeSummary is raised by hand because
    /// Decisions itself sends no change notification.
    /// </summary>
    internal void ApplyDecisions(Dictionary<int, bool> decisions)
    {
        Decisions = decisions;
        OnPropertyChanged(nameof(ScopeSummary));
    }

    /// <summary>
    /// The toolkit's generated setter runs this before raising the dependent notifications, so
    /// ScopeSummary already reads the emptied dictionary.
    /// </summary>
    partial void OnIncludeAllItemsChanged(bool value) => Decisions = new Dictionary<int, bool>();

    [RelayCommand]
    private Task SaveAsync() => _owner.Save(this);

    [RelayCommand]
    private Task DeleteAsync() => _owner.Remove(this);

    [RelayCommand]
    private void EditScope() => _owner.CopyToCategory(this);

    public decimal? ParsePrice()
    {
        return ParseAmount(PriceText);
    }

    public decimal? ParseCost()
    {
        return ParseAmount(CostText);
    }

    /// <summary>
    /// Commas become dots, so "12,5" parses as 12.5. Empty text gives zero, while negative or
    /// unparseable text gives null. For example, "1,234.5" becomes "1.234.5" and yields null.
    /// </summary>
    private static decimal? ParseAmount(string? raw)
    {
        var text = (raw ?? string.Empty).Replace(',', '.').Trim();
        if (text.Length == 0)
            return decimal.Zero;

        return decimal.TryParse(
            text,
            NumberStyles.Number,
            CultureInfo.InvariantCulture,
            out var value) && value >= decimal.Zero
            ? value
            : null;
    }

    /// <summary>
    /// An invalid amount is stored as zero here. Only a null from ParsePrice or ParseCost shows the
    /// text was bad. One section is written for each Decisions entry.
    /// </summary>
    public ItemNote ToEntity() => new()
    {
        Id = Id,
        Text = (Text ?? string.Empty).Trim(),
        Price = ParsePrice() ?? decimal.Zero,
        Cost = ParseCost() ?? decimal.Zero,
        IncludeAllItems = IncludeAllItems,
        IsActive = IsActive,
        Sections = Decisions
            .Select(kv => new ItemNoteSection
            {
                CategoryId = kv.Key,
                IsExcluded = !kv.Value,
            })
            .ToList(),
    };
}
