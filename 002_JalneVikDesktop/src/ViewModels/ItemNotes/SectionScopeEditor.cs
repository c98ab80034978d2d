using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Stations;

namespace JalneVik.Desktop.ViewModels.ItemNotes;

/// <summary>
/// Tri-state checkbox tree editor for section (category) scopes. Works on a
/// category id → decision map: explicit entries override, absent entries inherit
/// the parent chain and fall back to the mode default.
/// </summary>
public partial class SectionScopeEditor : ObservableObject, ISectionTreeHost
{
    private readonly Dictionary<int, SectionNode> _nodes = new();
    private readonly List<SectionNode> _roots = new();
    private Dictionary<int, bool> _decisions = new();
    private bool _defaultIncludeAll;
    private Action<Dictionary<int, bool>>? _onClose;

    [ObservableProperty] private bool isOpen;
    [ObservableProperty] private string title = string.Empty;
    [ObservableProperty] private string description = string.Empty;
    [ObservableProperty] private string searchText = string.Empty;
    [ObservableProperty] private string selectedCountText = string.Empty;

    /// <summary>The nodes currently shown (filtered / expanded), bound to the tree.</summary>
    public ObservableCollection<SectionNode> VisibleNodes { get; } = new();

    /// <summary>
    /// With no localization service, the key text itself is returned.
    /// </summary>
    private static string A(string d) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(d) ?? d;

    /// <summary>Section name for a category id, or the unsectioned placeholder.</summary>
    public string SectionName(int id) =>
        _nodes.TryGetValue(id, out var d) ? d.Name : A("Без раздела");

    /// <summary>
    /// Populate the tree from the non-deleted categories, including the
    /// synthetic unsectioned node 0.
    /// </summary>
    public void Load(IEnumerable<Core.Entities.Category> categories)
    {
        _nodes.Clear();
        _roots.Clear();
        var d = new SectionNode(this, 0, A("Без раздела"), null);
        _nodes[0] = d;
        _roots.Add(d);
        var e = categories.Where(c => !c.IsDeleted).ToList();
        Build(catId: null, parent: null, e);
    }

    private void Build(int? catId, SectionNode? parent, List<Core.Entities.Category> e)
    {
        var kids = e.Where(c => c.ParentCategoryId == catId).OrderBy(c => c.Name);
        foreach (var c in kids)
        {
            // Skips ids already placed, including the synthetic 0, so a repeated id never appears
            // twice. Only categories reachable from a null parent are added.
            if (_nodes.ContainsKey(c.Id)) continue;
            var node = new SectionNode(this, c.Id, c.Name, parent);
            _nodes[c.Id] = node;
            if (parent == null) _roots.Add(node); else parent.Children.Add(node);
            Build(c.Id, node, e);
        }
    }

    /// <summary>
    /// Open the editor with the current scope. Decisions for unknown sections are
    /// dropped, and the ancestors of every decided section are expanded.
    /// </summary>
    public void Open(string title, string description, bool includeAll,
        Dictionary<int, bool> decisions, Action<Dictionary<int, bool>> onClose)
    {
        _onClose = onClose;
        _defaultIncludeAll = includeAll;
        // Unknown ids are filtered out before EnforceMode, since Effective gives them the default
        // directly.
        _decisions = new Dictionary<int, bool>(decisions.Where(kv => _nodes.ContainsKey(kv.Key)));
        EnforceMode();
        Title = title;
        Description = description;
        foreach (var d in _nodes.Values) d.IsExpanded = false;
        foreach (var id in _decisions.Keys)
        {
            // Expansion starts at the parent, so the decided section itself stays collapsed but
            // visible.
            SectionNode? d = _nodes.TryGetValue(id, out var node) ? node.Parent : null;
            while (d != null) { d.IsExpanded = true; d = d.Parent; }
        }
        SearchText = string.Empty;
        RebuildVisible();
        RefreshAll();
        IsOpen = true;
    }

    /// <summary>
    /// Effective include for a section id: first explicit decision walking up the
    /// parent chain, otherwise the mode default. The walk is bounded in depth.
    /// </summary>
    private bool Effective(int id)
    {
        SectionNode? d = _nodes.TryGetValue(id, out var node) ? node : null;
        // Only 64 ancestors are checked; past that, the mode default applies.
        for (int g = 0; d != null && g < 64; d = d.Parent, g++)
        {
            if (_decisions.TryGetValue(d.Id, out var v)) return v;
        }
        return _defaultIncludeAll;
    }

    private bool? EffectiveState(SectionNode node)
    {
        var include = Effective(node.Id);
        // Null means mixed: some descendant's effective value differs from this node's.
        return AllChildrenMatch(node, include) ? include : null;
    }

    private bool AllChildrenMatch(SectionNode node, bool expected) =>
        node.Children.All(c => Effective(c.Id) == expected && AllChildrenMatch(c, expected));

    /// <summary>
    /// Drops explicit decisions that equal what the section would inherit anyway.
    /// </summary>
    private void EnforceMode()
    {
        bool dirty;
        do
        {
            dirty = false;
            // Keys are copied first because the loop removes entries. Shallowest first, so a
            // parent's redundant decision goes before its children are judged. Each entry is taken
            // out before its inherited value is computed, so it cannot match itself.
            foreach (var id in _decisions.Keys.ToList().OrderBy(Depth))
            {
                var value = _decisions[id];
                _decisions.Remove(id);
                var parentInclude = _nodes.TryGetValue(id, out var d) && d.Parent != null
                    ? Effective(d.Parent.Id)
                    : _defaultIncludeAll;
                // Dropping one decision can change what deeper sections inherit, so another pass
                // runs; each such pass removes at least one entry, so the loop ends.
                if (parentInclude == value) dirty = true;
                else _decisions[id] = value;
            }
        }
        while (dirty);
    }

    private void RefreshAll()
    {
        foreach (var d in _nodes.Values)
        {
            d.CheckState = EffectiveState(d);
            d.RaiseCheckState();
        }
        SelectedCountText = string.Format(
            A("Выбрано разделов: {0}"),
            _nodes.Values.Count(d => d.CheckState == true && (d.Parent == null || d.Parent.CheckState != true)));
    }

    /// <summary>
    /// Checkbox toggle: clears the decisions of all descendants, sets an explicit
    /// decision on the section and drops whatever became redundant.
    /// </summary>
    public void ToggleSection(SectionNode node)
    {
        // Mixed or unchecked becomes checked; only a fully checked node becomes unchecked.
        bool check = EffectiveState(node) != true;
        // Clears only the descendants; the node's own entry is overwritten on the next line.
        ClearDecisions(node);
        _decisions[node.Id] = check;
        EnforceMode();
        RefreshAll();
    }

    private void ClearDecisions(SectionNode node)
    {
        foreach (var c in node.Children)
        {
            _decisions.Remove(c.Id);
            ClearDecisions(c);
        }
    }

    /// <summary>Expand or collapse one node without touching the checkbox state.</summary>
    public void ToggleExpand(SectionNode node)
    {
        node.IsExpanded = !node.IsExpanded;
        RebuildVisible();
    }

    [RelayCommand]
    private void SelectShown()
    {
        var searching = !string.IsNullOrWhiteSpace(SearchText);
        var shown = new HashSet<SectionNode>(VisibleNodes);
        // While searching, children hidden by the filter keep their current value explicitly.
        if (searching)
            foreach (var d in VisibleNodes)
                foreach (var c in d.Children)
                    if (!shown.Contains(c)) _decisions[c.Id] = Effective(c.Id);
        foreach (var d in searching ? VisibleNodes : (IEnumerable<SectionNode>)_roots)
        {
            if (!searching) ClearDecisions(d);
            // Every shown node (or every root when not searching) gets a decision; EnforceMode
            // then drops those that equal what they inherit.
            _decisions[d.Id] = true;
        }
        EnforceMode();
        RefreshAll();
    }

    [RelayCommand]
    private void ClearSelection()
    {
        foreach (var d in _roots)
        {
            ClearDecisions(d);
            _decisions[d.Id] = false;
        }
        EnforceMode();
        RefreshAll();
    }

    /// <summary>Save the decision map and close.</summary>
    [RelayCommand]
    private void Close()
    {
        // A copy is handed back so later edits do not change it. Clearing the callback keeps a
        // second Close from invoking it again.
        _onClose?.Invoke(new Dictionary<int, bool>(_decisions));
        _onClose = null;
        IsOpen = false;
    }

    private int Depth(int id) => _nodes.TryGetValue(id, out var d) ? d.Depth : 0;

    partial void OnSearchTextChanged(string value) => RebuildVisible();

    private void RebuildVisible()
    {
        var target = (SearchText ?? string.Empty).Trim();
        var d = new List<SectionNode>();

        // While searching, a node shows when it *or any descendant* matches the
        // text, and its children are walked regardless of the expanded state.
        bool Matches(SectionNode node) =>
            node.Name.Contains(target, System.StringComparison.OrdinalIgnoreCase) ||
            node.Children.Any(Matches);

        void Walk(SectionNode node)
        {
            if (target.Length > 0 && !Matches(node)) return;
            d.Add(node);
            // While searching, children are walked even when collapsed.
            if (node.HasChildren && (target.Length > 0 || node.IsExpanded))
                foreach (var c in node.Children) Walk(c);
        }
        foreach (var node in _roots) Walk(node);

        VisibleNodes.Clear();
        foreach (var node in d) VisibleNodes.Add(node);
    }
}
