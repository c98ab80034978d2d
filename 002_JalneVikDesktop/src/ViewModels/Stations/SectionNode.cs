using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Stations;

/// <summary>
/// What a section tree's nodes call back into: the editor that owns the tree (the stations screen,
/// the item notes' scope editor).
/// </summary>
public interface ISectionTreeHost
{
    void ToggleSection(SectionNode node);
    void ToggleExpand(SectionNode node);
}

/// <summary>
///     A node of a station's access tree: either a section, with its categories nested beneath it, or a single category
///     placed at the level of a parent section.
/// </summary>
public sealed partial class SectionNode : ObservableObject
{
    private readonly ISectionTreeHost _owner;
    private readonly List<SectionNode> _children = [];
    private readonly int _depth;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCollapsed))]
    private bool _isExpanded;

    /// <summary>True when every category under this node is reachable; false when none is; <c>null</c> when partial.</summary>
    private bool? _checkState;

    public SectionNode(ISectionTreeHost owner, int id, string name, SectionNode? parent)
    {
        _owner = owner;
        Id = id;
        Name = name;
        Parent = parent;
        // Roots sit at depth 0, and each child is one deeper than its parent.
        _depth = parent is null ? 0 : parent.Depth + 1;
    }

    public int Id { get; }

    public string Name { get; }

    public SectionNode? Parent { get; }

    /// <summary>How deep the node sits in the tree, drawn as an indent.</summary>
    public int Depth => _depth;

    public List<SectionNode> Children => _children;

    public bool HasChildren => _children.Count > 0;

    /// <summary>
    /// 26 units per level: depth 2 is indented by 52.
    /// </summary>
    public double IndentWidth => _depth * 26;

    /// <summary>Inverse of <see cref="IsExpanded" />.</summary>
    public bool IsCollapsed => !IsExpanded;

    /// <summary>
    ///     True when every category beneath this node is reachable; false when none is; <c>null</c> when partial, which is what
    ///     gives a parent section its indeterminate check box.
    /// </summary>
    public bool? CheckState
    {
        get => _checkState;
        // Setting the value raises nothing. Call RaiseCheckState once a batch of updates is done.
        internal set => _checkState = value;
    }

    internal void RaiseCheckState() => OnPropertyChanged(nameof(CheckState));

    [RelayCommand]
    private void Toggle() => _owner.ToggleSection(this);

    /// <summary>Opens or folds the node.</summary>
    [RelayCommand]
    private void ToggleExpand() => _owner.ToggleExpand(this);
}
