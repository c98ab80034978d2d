using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Stations;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.ViewModels.Stations;

/// <summary>
/// Stations: connecting platform devices to printers. Each station has a name, a printer and a
/// selection of categories it prints.
/// Every ticket takes its content from the general ticket settings or, when the station uses custom
/// ones, from the station's own; <see cref="IsTicketWindowOpen"/> is a small windowed editor for those settings.
/// </summary>
public partial class StationsViewModel : ViewModelBase, ISectionTreeHost
{
    private readonly IStationService? _stationService = App.Services?.GetService(typeof(IStationService)) as IStationService;
    private readonly ICategoryService? _categoryService = App.Services?.GetService(typeof(ICategoryService)) as ICategoryService;
    private readonly IDialogService? _dialogs = App.Services?.GetService(typeof(IDialogService)) as IDialogService;
    /// <summary>
    /// Any of these services may be null, for example in design-time construction, and each use
    /// checks for that.
    /// </summary>
    private readonly IHardwarePrintingService? _printing = App.Services?.GetService(typeof(IHardwarePrintingService)) as IHardwarePrintingService;

    /// <summary>All loaded sections, keyed by id, for resolving a node's name/depth from its decision key.</summary>
    private readonly Dictionary<int, SectionNode> _nodeById = new();
    /// <summary>The loaded sections as a forest (roots first); the window lists their flattened form.</summary>
    private readonly List<SectionNode> _roots = new();

    /// <summary>Returns a label from the active language, falling back to the key when no provider is loaded (for design-fallback constructions).</summary>
    internal static string Loc(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    public HostDiscoveryList PrinterDiscovery { get; } = new((timeout, onFound) => DiscoverNetworkPrintersAsync(timeout, onFound), null);

    /// <summary>Scans the network for printers, reporting each address as it answers.</summary>
    private static async Task<List<DiscoveredHost>> DiscoverNetworkPrintersAsync(TimeSpan timeout, Action<DiscoveredHost> onFound)
    {
        // The address serves as both fields of the discovered host, both as it is reported and in
        // the final list.
        var addresses = await NetworkPrinterDiscoveryService.DiscoverAsync(timeout, ip => onFound(new DiscoveredHost(ip, ip)));
        return addresses.Select(ip => new DiscoveredHost(ip, ip)).ToList();
    }

    [RelayCommand]
    private Task DiscoverPrintersAsync() => PrinterDiscovery.ScanAsync();

    private readonly ISettingsService? _settings = App.Services?.GetService(typeof(ISettingsService)) as ISettingsService;
    /// <summary>The general ticket settings — used by stations that don't define their own. Edited under "General".</summary>
    private readonly StationTicketOptionsViewModel _generalTicket = new();

    /// <summary>Empty state for the stations list.</summary>
    [ObservableProperty]
    private bool _hasItems;

    /// <summary>
    /// Whether the ticket-settings window is open. The main window binds an overlay to this; the
    /// window edits <see cref="TicketWindowOptions"/> and saves it into the station in <see cref="_ticketWindowTarget"/>
    /// (a station row), or into the general settings when the target is null.
    /// </summary>
    [ObservableProperty]
    private bool _isTicketWindowOpen;

    [ObservableProperty]
    private string _ticketWindowTitle = string.Empty;

    [ObservableProperty]
    private string _ticketWindowDesc = string.Empty;

    /// <summary>
    /// True when the ticket-settings window was opened from a station row (so it offers the
    /// per-station "Use custom settings" toggle). The general settings window leaves this false.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TicketWindowOptionsVisible))]
    private bool _ticketWindowForStation;

    /// <summary>Mirrors the target station's UseCustomTicket while the station window is open.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TicketWindowOptionsVisible))]
    private bool _ticketWindowUseCustom;

    /// <summary>
    /// The options editor is shown unless this is a station window with the toggle off (then the
    /// station uses the general ones and there's nothing to edit here).
    /// </summary>
    public bool TicketWindowOptionsVisible => !TicketWindowForStation || TicketWindowUseCustom;

    /// <summary>Editing the general ticket settings, or the custom settings of the station the window was opened for.</summary>
    private StationRowViewModel? _ticketWindowTarget;
    private readonly StationTicketOptionsViewModel _ticketWindowOptions = new();
    /// <summary>The ticket-settings editor in the window — a copy of the station's own settings or of the general ones.</summary>
    public StationTicketOptionsViewModel TicketWindowOptions => _ticketWindowOptions;

    public StationTicketOptionsViewModel GeneralTicket => _generalTicket;

    /// <summary>Opens the window editing the shared ticket settings (General).</summary>
    [RelayCommand]
    private void OpenGeneralTicket()
    {
        _ticketWindowTarget = null;
        TicketWindowForStation = false;
        TicketWindowUseCustom = false;
        TicketWindowTitle = Loc(LanguageKeys.StationsTicket);
        TicketWindowDesc = Loc(LanguageKeys.StationsTicketDesc);
        // The editor works on a copy. Closing without saving discards the edits, and the next open
        // overwrites the copy.
        _ticketWindowOptions.CopyFrom(_generalTicket);
        IsTicketWindowOpen = true;
    }

    /// <summary>
    /// Opens the window editing <paramref name="station"/>'s ticket settings. The target name is
    /// composed into the shared "Ticket for: {0}" title; unnamed stations fall back to the stations title.
    /// </summary>
    internal void OpenStationTicket(StationRowViewModel station)
    {
        _ticketWindowTarget = station;
        TicketWindowForStation = true;
        TicketWindowUseCustom = station.UseCustomTicket;
        TicketWindowTitle = string.Format(Loc(LanguageKeys.StationsTicketFor), string.IsNullOrWhiteSpace(station.Name) ? Loc(LanguageKeys.StationsTitle) : station.Name.Trim());
        TicketWindowDesc = Loc(LanguageKeys.StationsStationTicketDesc);
        // A station that has never had its own options starts the editor from the general values,
        // so turning on custom settings begins from them.
        _ticketWindowOptions.CopyFrom(station.UseCustomTicket || station.HasOwnTicketOptions ? station.TicketOptions : _generalTicket);
        IsTicketWindowOpen = true;
    }

    [RelayCommand]
    private void CloseTicketWindow()
    {
        // Nothing is written back on close; the target and the editor copy are left as they are.
        IsTicketWindowOpen = false;
    }

    /// <summary>Saves the editor into the target — the shared settings, or the station it was opened for.</summary>
    [RelayCommand]
    private async Task SaveTicketWindowAsync()
    {
        try
        {
            // A null target means the general settings are being edited.
            if (_ticketWindowTarget is null)
            {
                // General settings — always present. Copy the edited values into the general
                // settings and persist them as the shared defaults.
                if (_settings is not null)
                {
                    _generalTicket.CopyFrom(TicketWindowOptions);
                    await _settings.SetSettingAsync(StationSettingKeys.PrintingSettings, _generalTicket.ToOptions().ToJson());
                    _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), Loc(LanguageKeys.StationsToastSettingsSaved), NotificationType.Success);
                }
            }
            else
            {
                var station = _ticketWindowTarget;
                // The toggle is always stored. When it is off, the station's own options keep
                // their earlier values and are not overwritten.
                station.UseCustomTicket = TicketWindowUseCustom;
                if (TicketWindowUseCustom)
                {
                    station.TicketOptions.CopyFrom(TicketWindowOptions);
                }
                // SaveAsync reports a missing name or a service error by toast and does not throw,
                // so the window closes in those cases too.
                await SaveAsync(station);
            }

            IsTicketWindowOpen = false;
        }
        catch (Exception ex)
        {
            // Only an exception keeps the window open with the unsaved edits.
            _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), ex.Message, NotificationType.Error);
        }
    }

    /// <summary>The configured stations, one per row. Empty until values are loaded or the user adds one.</summary>
    public ObservableCollection<StationRowViewModel> Items { get; } = new();

    [RelayCommand]
    private void Add()
    {
        // The new row exists only in the list until it is saved.
        Items.Add(new StationRowViewModel(this, null));
        HasItems = true;
    }

    /// <summary>
    /// The decisions being edited in the category window. Each station's
    /// <see cref="StationRowViewModel.Decisions"/> is a sparse tri-state decision map: a section having
    /// no decision inherits its ancestor's (with none, the station's all-items flag applies).
    /// </summary>
    private Dictionary<int, bool> _decisions = new();
    /// <summary>
    /// Whether the loaded station is an "all items" station: an undecided section then counts as
    /// checked.
    /// </summary>
    private bool _includeAllItems;
    /// <summary>
    /// The row whose category-selection window is open — null doubles as
    /// the open state. The main window binds an overlay to <see cref="IsItemsWindowOpen"/>.
    /// </summary>
    private StationRowViewModel? _categoryWindowRow;

    /// <summary>
    /// The tree flattened for the grid's source, in display order: collapsed branches hide their
    /// descendants, and a non-empty search pulls in matching-name sections with their ancestors.
    /// </summary>
    public ObservableCollection<SectionNode> VisibleNodes { get; } = new();

    [ObservableProperty]
    private bool _isItemsWindowOpen;

    [ObservableProperty]
    private string _itemsWindowTitle = string.Empty;

    [ObservableProperty]
    private string _itemsWindowDesc = string.Empty;

    /// <summary>Filters the category tree; live, matched against each section's name.</summary>
    [ObservableProperty]
    private string _itemSearchText = string.Empty;

    /// <summary>The live "{0} selected" count, refreshed after every <see cref="_decisions"/> change.</summary>
    [ObservableProperty]
    private string _selectedCountText = string.Empty;

    /// <summary>Returns the name of the section with <paramref name="sectionId"/>, or the all-sections label when it isn't loaded.</summary>
    internal string GetSectionName(int sectionId)
    {
        if (!_nodeById.TryGetValue(sectionId, out var node))
        {
            return Loc(LanguageKeys.StationsAllSections);
        }
        return node.Name;
    }

    /// <summary>
    /// Reads the live tri-state decision at <paramref name="nodeId"/> by walking up the parents
    /// until a decision is present — with none, the station's all-items flag applies.
    /// </summary>
    private bool IsAllowed(int nodeId)
    {
        SectionNode? node = _nodeById.TryGetValue(nodeId, out var loaded) ? loaded : null;
        // The walk stops after 64 levels. A section nested deeper than that, with no decision
        // among its nearest 64 ancestors, reads as the all-items flag.
        for (var hops = 0; node is not null && hops < 64; node = node.Parent, hops++)
        {
            if (_decisions.TryGetValue(node.Id, out var allowed))
            {
                return allowed;
            }
        }
        return _includeAllItems;
    }

    /// <summary>
    /// Derives a node's tri-state display state from the live decisions: checked or unchecked when
    /// its subtree fully agrees, otherwise null.
    /// </summary>
    private bool? DeriveState(SectionNode node)
    {
        bool allowed = IsAllowed(node.Id);
        return AllAgree(node, allowed) ? allowed : null;
    }

    /// <summary>True when every descendant effectively resolves to <paramref name="allowed"/>.</summary>
    private bool AllAgree(SectionNode node, bool allowed) =>
        node.Children.All(child => IsAllowed(child.Id) == allowed && AllAgree(child, allowed));

    /// <summary>
    /// Collapses every decision that merely restates the effective allowed value implied by its
    /// ancestors — so the stored map is sparse. Repeats until a pass removes nothing.
    /// </summary>
    private void Normalize()
    {
        bool changed;
        do
        {
            changed = false;
            // Shallower sections first (depth resolved by id through _nodeById), so a
            // removal can expose the next level's redundancy within the same pass.
            foreach (var id in _decisions.Keys.OrderBy(depth).ToList())
            {
                // The decision is taken out before the comparison and put back only if it differs
                // from what the parent implies. For example, with all-items false and {A: true,
                // A/B: true}, A stays and B is dropped because A already resolves to true.
                bool allowed = _decisions[id];
                _decisions.Remove(id);
                // Roots, including the "all sections" node (id 0), and ids missing from the tree
                // compare against the all-items flag, since there is no parent to inherit from.
                bool parentAllow = _nodeById.TryGetValue(id, out var node) && node.Parent is not null
                    ? IsAllowed(node.Parent.Id) : _includeAllItems;
                if (parentAllow == allowed)
                {
                    // Only removals set the flag, so the loop ends after the first pass that keeps
                    // every remaining decision.
                    changed = true; // redundant — leave it removed
                }
                else
                {
                    _decisions[id] = allowed;
                }
            }
        } while (changed);
    }

    /// <summary>Re-derives every node's visual state and the selected count from <see cref="_decisions"/>.</summary>
    private void RefreshVisuals()
    {
        foreach (var node in _nodeById.Values)
        {
            node.CheckState = DeriveState(node);
            node.RaiseCheckState();
        }
        // Only checked nodes whose parent is not checked are counted, so a fully checked branch
        // counts once. A checked category with three checked children adds 1, not 4.
        SelectedCountText = string.Format(Loc(LanguageKeys.StationsCountSelected), _nodeById.Values.Count(n => n.CheckState == true && (n.Parent is null || n.Parent.CheckState != true)));
    }

    /// <summary>
    /// Handles a grid checkbox click: stores the clicked row's next state at that section (checked
    /// when it was unchecked or mixed, unchecked when checked), clears the decisions inside, then
    /// collapses and re-derives against its ancestors.
    /// </summary>
    public void ToggleSection(SectionNode node)
    {
        // A mixed (null) state also checks, so clicking a partly selected branch selects all of
        // it.
        bool allow = DeriveState(node) is not true;
        // Inner decisions are cleared first so the whole subtree follows the new value.
        ClearDescendants(node);
        _decisions[node.Id] = allow;
        // This may drop the decision just stored when the ancestors already imply it.
        Normalize();
        RefreshVisuals();
    }

    private void ClearDescendants(SectionNode root)
    {
        foreach (var child in root.Children)
        {
            _decisions.Remove(child.Id);
            ClearDescendants(child);
        }
    }

    /// <summary>
    /// Expands or collapses a branch by its persistent <see cref="SectionNode.IsExpanded"/> state —
    /// rebuilding from <see cref="_roots"/> re-applies it.
    /// </summary>
    public void ToggleExpand(SectionNode node)
    {
        node.IsExpanded = !node.IsExpanded;
        RefreshTreeView();
    }

    /// <summary>Copies the row's saved decisions into the tree and opens the window on it.</summary>
    internal void OpenItemsWindow(StationRowViewModel row)
    {
        _categoryWindowRow = row;
        _includeAllItems = row.IncludeAllItems;
        // This is a copy, so toggles don't touch the row until the window closes. Decisions for
        // sections that are no longer loaded are dropped here.
        _decisions = new Dictionary<int, bool>(row.Decisions.Where(IsKnownSection));
        // Saved maps may hold redundant entries, which are collapsed before the first render and
        // count.
        Normalize();

        ItemsWindowTitle = string.Format(Loc(row.IncludeAllItems ? LanguageKeys.StationsItemWindowTitleAfter : LanguageKeys.StationsItemWindowTitleBefore), string.IsNullOrWhiteSpace(row.Name) ? Loc(LanguageKeys.StationsTitle) : row.Name);
        ItemsWindowDesc = Loc(row.IncludeAllItems ? LanguageKeys.StationsItemWindowDescAfter : LanguageKeys.StationsItemWindowDescBefore);

        // Every node collapsed except the ancestors of the decided sections.
        foreach (var node in _nodeById.Values)
        {
            node.IsExpanded = false;
        }
        foreach (var id in _decisions.Keys)
        {
            // Expanding every ancestor of a decided section keeps each stored decision visible
            // when the window opens.
            for (var parent = _nodeById.TryGetValue(id, out var node) ? node.Parent : null; parent is not null; parent = parent.Parent)
            {
                parent.IsExpanded = true;
            }
        }

        // The changed hook fires only when the value actually differs. When the search is already
        // empty, the explicit refresh below is what rebuilds the grid.
        ItemSearchText = string.Empty; // resets the grid too — the search watcher re-flattens
        RefreshTreeView();
        RefreshVisuals();
        // This opens last, so the overlay appears with the tree, states and count already filled
        // in.
        IsItemsWindowOpen = true;
    }

    /// <summary>
    /// Re-flattens the tree into <see cref="VisibleNodes"/>: collapsed branches hide their
    /// descendants, while a non-empty search pulls in matching-name sections and their ancestors
    /// regardless of expansion.
    /// </summary>
    private void RefreshTreeView()
    {
        var filter = (ItemSearchText ?? string.Empty).Trim();
        var visible = new List<SectionNode>();
        // True when the node's name or any descendant's name contains the search text.
        bool MatchesSearch(SectionNode node) =>
            node.Name.Contains(filter, StringComparison.OrdinalIgnoreCase) ||
            node.Children.Any(MatchesSearch);
        void Walk(SectionNode node)
        {
            // A subtree that neither matches nor leads to a match contributes nothing.
            if (filter.Length > 0 && !MatchesSearch(node))
            {
                return;
            }
            visible.Add(node);
            // While a search is active, expansion is ignored and matching subtrees are shown
            // fully.
            if (!node.HasChildren || (filter.Length == 0 && !node.IsExpanded))
            {
                return;
            }
            foreach (var child in node.Children)
            {
                Walk(child);
            }
        }
        foreach (var node in _roots)
        {
            Walk(node);
        }
        // The list is rebuilt in full on every refresh rather than patched.
        VisibleNodes.Clear();
        foreach (var node in visible)
        {
            VisibleNodes.Add(node);
        }
    }

    partial void OnItemSearchTextChanged(string value) => RefreshTreeView();

    /// <summary>The "Select shown" button: checks the sections the search shows, or every section with no search.</summary>
    [RelayCommand]
    private void SelectShown()
    {
        var searching = !string.IsNullOrWhiteSpace(ItemSearchText);
        var shown = new HashSet<SectionNode>(VisibleNodes);
        // While searching, children hidden by the filter keep their current value explicitly.
        if (searching)
        {
            foreach (var node in VisibleNodes)
            {
                foreach (var child in node.Children.Where(c => !shown.Contains(c)))
                {
                    _decisions[child.Id] = IsAllowed(child.Id);
                }
            }
        }
        // Every shown section (or every root, the "all sections" node included, with no search)
        // gets a decision. Normalize then drops those that just repeat what they inherit.
        foreach (var node in searching ? VisibleNodes : (IEnumerable<SectionNode>)_roots)
        {
            if (!searching)
            {
                ClearDescendants(node);
            }
            _decisions[node.Id] = true;
        }
        Normalize();
        RefreshVisuals();
    }

    /// <summary>The "Clear" button: unchecks every section, leaving the selection empty.</summary>
    [RelayCommand]
    private void ClearSelection()
    {
        foreach (var node in _roots)
        {
            ClearDescendants(node);
            _decisions[node.Id] = false;
        }
        Normalize();
        RefreshVisuals();
    }

    /// <summary>Stores the normalized decisions on the row and closes the window.</summary>
    [RelayCommand]
    private void CloseItemsWindow()
    {
        // The row gets its own copy, so later toggles don't alias its map. Closing always applies
        // the edits; there is no discard path.
        _categoryWindowRow?.ReplaceDecisions(new Dictionary<int, bool>(_decisions));
        _categoryWindowRow = null;
        IsItemsWindowOpen = false;
    }

    /// <summary>Loads stations from the repository.</summary>
    public async Task LoadAsync()
    {
        // Without a station service, loading does nothing and the list stays as it was.
        if (_stationService is not null)
        {
            try
            {
                // The category tree builds alongside the stations; without one the window opens empty.
                var categories = _categoryService is not null ? await _categoryService.GetAllAsync() : new List<Category>();
                BuildCategoryTree(categories);

                // General ticket settings — the defaults of every station without custom ones.
                if (_settings is not null)
                {
                    _generalTicket.Load(StationTicketOptions.FromJson(
                        await _settings.GetSettingAsync(StationSettingKeys.PrintingSettings)));
                }

                var stations = await _stationService.GetAllAsync(true);

                // The list is cleared only after every await has succeeded, so a failed load keeps
                // the previous rows.
                Items.Clear();
                foreach (var i in stations)
                {
                    Items.Add(new StationRowViewModel(this, i));
                }
                HasItems = Items.Count > 0;
            }
            catch (Exception ex)
            {
                // A load failure is only logged, with no toast.
                Log.Error(ex, Loc(LanguageKeys.StationLogLoadFailed));
            }
        }
    }

    /// <summary>
    /// Builds the category forest: an "all sections" node, then the live categories (deleted ones
    /// excluded) as further roots with their children, sorted by name.
    /// </summary>
    private void BuildCategoryTree(List<Category> categories)
    {
        _nodeById.Clear();
        _roots.Clear();
        // Id 0 is reserved for the "all sections" node, so a category with id 0 is skipped as a
        // duplicate below.
        var root = new SectionNode(this, 0, Loc(LanguageKeys.StationsAllSections), null);
        _nodeById[0] = root;
        _roots.Add(root);
        var live = categories.Where(c => !c.IsDeleted).ToList();
        // Top-level categories become further roots beside "all sections", not its children.
        AddChildren(null, null, ref live);
    }

    /// <summary>Recursively attaches the live categories whose parent is <paramref name="parentId"/> under <paramref name="parent"/>.</summary>
    private void AddChildren(int? parentId, SectionNode? parent, ref List<Category> all)
    {
        // Only categories reachable from a top-level one are attached. Children of a deleted or
        // missing category are left out of the tree.
        foreach (var category in all.Where(c => c.ParentCategoryId == parentId).OrderBy(c => c.Name))
        {
            // When an id is placed more than once, the first placement wins.
            if (_nodeById.ContainsKey(category.Id))
            {
                continue;
            }
            var node = new SectionNode(this, category.Id, category.Name, parent);
            _nodeById[category.Id] = node;
            if (parent is null)
            {
                _roots.Add(node);
            }
            else
            {
                parent.Children.Add(node);
            }
            AddChildren(category.Id, node, ref all);
        }
    }

    /// <summary>Depth lookup for sorting keys shallow-first, resolved through every loaded section.</summary>
    private int depth(int nodeId) => _nodeById.TryGetValue(nodeId, out var node) ? node.Depth : 0;

    /// <summary>Drops a saved decision whose section no longer exists in the tree.</summary>
    private bool IsKnownSection(KeyValuePair<int, bool> decision) => _nodeById.ContainsKey(decision.Key);

    internal async Task DeleteAsync(StationRowViewModel row)
    {
        // An unsaved row (id 0), or any row when there is no station service, is removed from the
        // list without confirmation.
        if (row.Id != 0 && _stationService is not null)
        {
            // Without a dialog service, deletion goes ahead without asking.
            var ok = _dialogs is null ||
                     await _dialogs.ShowConfirmationAsync(Loc(LanguageKeys.StationsTitle), string.Format(Loc(LanguageKeys.StationsDeleteConfirm), row.Name));
            if (ok)
            {
                // On failure the method returns before the row is removed, so the list still
                // matches the store.
                try { await _stationService.DeleteAsync(row.Id); }
                catch (Exception ex) { _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), ex.Message, NotificationType.Error); return; }
            }
            else { return; }
        }

        Items.Remove(row);
        HasItems = Items.Any();
    }

    internal async Task SaveAsync(StationRowViewModel row)
    {
        if (_stationService is null) { return; }
        if (string.IsNullOrWhiteSpace(row.Name))
        {
            _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), Loc(LanguageKeys.StationsToastNameRequired), NotificationType.Warning);
            return;
        }

        try
        {
            Station saved = row.ToEntity();
            // Id 0 creates, anything else updates. The returned id is copied back so the next save
            // updates instead of creating again.
            saved = row.Id == 0 ? await _stationService.CreateAsync(saved) : await _stationService.UpdateAsync(saved);
            row.Id = saved.Id;
            _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), Loc(LanguageKeys.StationsToastSaved), NotificationType.Success);
        }
        catch (Exception ex) { _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), ex.Message, NotificationType.Error); }
    }

    /// <summary>
    /// Persists an existing station's current print language without the name check of a full save.
    /// </summary>
    internal async Task ApplyPrintLanguageAsync(StationRowViewModel row)
    {
        // Unsaved stations are skipped, since there is no stored record to update.
        if (row.Id == 0 || _stationService is null) { return; }

        try
        {
            // The stored entity is reloaded so only the print language changes, and other unsaved
            // edits on the row stay out of the store.
            var original = await _stationService.GetByIdAsync(row.Id);
            if (original is null) { return; }

            // The "general" choice, or no choice, is stored as null.
            original.PrintLanguage = row.SelectedPrintLanguage is null || row.SelectedPrintLanguage.IsGeneral
                ? null
                : row.SelectedPrintLanguage.Code;
            await _stationService.UpdateAsync(original);
            _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), Loc(LanguageKeys.StationsToastSaved), NotificationType.Success);
        }
        catch (Exception ex) { _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), ex.Message, NotificationType.Error); }
    }

    /// <summary>Prints a sample ticket for the station's primary printer, using its paper width and print language.</summary>
    internal async Task TestPrintAsync(StationRowViewModel row)
    {
        if (_printing is null) { return; }
        if (string.IsNullOrWhiteSpace(row.PrinterIp))
        {
            _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), Loc(LanguageKeys.StationsToastNoPrinterForTest), NotificationType.Warning);
            return;
        }
        var stationName = string.IsNullOrWhiteSpace(row.Name) ? Loc(LanguageKeys.StationsTitle) : row.Name.Trim();
        // This uses the same null mapping as the stored print language.
        var languageCode = row.SelectedPrintLanguage is null || row.SelectedPrintLanguage.IsGeneral ? null : row.SelectedPrintLanguage.Code;
        if (await _printing.PrintStationTestAsync(row.PrinterIp.Trim(), row.PaperWidthMm, stationName, languageCode))
        {
            _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), Loc(LanguageKeys.StationsToastPrintSent), NotificationType.Information);
        }
        else
        {
            _dialogs?.ShowToast(Loc(LanguageKeys.StationsTitle), string.Format(Loc(LanguageKeys.StationsToastPrintFailedFormat), row.PrinterIp.Trim()), NotificationType.Error);
        }
    }
}
