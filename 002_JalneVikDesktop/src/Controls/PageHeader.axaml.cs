/*
 * Shows a page header whose actions sit beside the title, or move to a second row spanning both
 * columns when the title would get too little room. Size changes of the control itself only toggle
 * a Stacked style class at a fixed width. Size changes of the inner grid or the action presenter,
 * and changes to Title or FontSize, all run UpdateCompactMode, which measures the widest title
 * word and repositions the actions.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Material.Icons;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.Controls;

public partial class PageHeader : UserControl
{
    /// <summary>
    /// The Stacked class is added when the whole control is narrower than this width; it is
    /// separate from the measured stacking in UpdateCompactMode.
    /// </summary>
    private const double StackBreakpoint = 1500;
    /// <summary>
    /// The least room kept for the title before the actions are stacked, even when its longest word
    /// is shorter.
    /// </summary>
    internal const double MinTitleWidth = 200;

    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<PageHeader, string?>(nameof(Title));

    public string? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public static readonly StyledProperty<string?> SubtitleProperty =
        AvaloniaProperty.Register<PageHeader, string?>(nameof(Subtitle));

    public string? Subtitle
    {
        get => GetValue(SubtitleProperty);
        set => SetValue(SubtitleProperty, value);
    }

    public static readonly StyledProperty<MaterialIconKind> IconProperty =
        AvaloniaProperty.Register<PageHeader, MaterialIconKind>(nameof(Icon));

    public MaterialIconKind Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public static readonly StyledProperty<object?> ActionsProperty =
        AvaloniaProperty.Register<PageHeader, object?>(nameof(Actions));

    public object? Actions
    {
        get => GetValue(ActionsProperty);
        set => SetValue(ActionsProperty, value);
    }

    public PageHeader()
    {
        InitializeComponent();
        SizeChanged += OnOwnSizeChanged;

        if (this.FindControl<Grid>("HeaderGrid") is {} headerGrid)
        {
            headerGrid.SizeChanged += OnHeaderGridSizeChanged;
        }

        if (this.FindControl<ContentPresenter>("ActionsPresenter") is {} actionsPresenter)
        {
            actionsPresenter.SizeChanged += OnActionsPresenterSizeChanged;
        }

        PropertyChanged += OnPropertyChanged;
    }

    private void UpdateCompactMode()
    {
        // Exits until the grid has a positive laid-out width, and also when any named part cannot
        // be found.
        if (this.FindControl<Grid>("HeaderGrid") is not {Bounds.Width: > 0} headerGrid)
            return;
        if (this.FindControl<ContentPresenter>("ActionsPresenter") is not {} actionsPresenter)
            return;
        if (this.FindControl<TextBlock>("TitleBlock") is not {} titleBlock)
            return;

        // Empty actions count as zero width, which also rules out stacking below.
        var actionsWidth = actionsPresenter.Content is null ? 0.0 : actionsPresenter.DesiredSize.Width;
        var headerGridspace = headerGrid.Children
            .OfType<Control>()
            .FirstOrDefault(x => x != actionsPresenter) as Grid;
        // When the first child grid other than the actions has two or more columns, the width of
        // its column 0 is taken away from the room the title can use.
        var headerGridSpacing = (headerGridspace?.ColumnDefinitions.Count > 1)
            ? headerGridspace.ColumnDefinitions[0].ActualWidth
            : 0.0;

        var typeface = new Typeface(titleBlock.FontFamily, titleBlock.FontStyle, titleBlock.FontWeight, titleBlock.FontStretch);
        // Measures each space-separated word of Title with the title block's font; a null or blank
        // title gives 0.
        var longestWord = (Title ?? string.Empty)
            .Split(' ', System.StringSplitOptions.RemoveEmptyEntries)
            .Select(word => new FormattedText(word, System.Globalization.CultureInfo.CurrentUICulture, titleBlock.FlowDirection, typeface, titleBlock.FontSize, null).Width)
            .DefaultIfEmpty(0)
            .Max();

        var availableTitleWidth = headerGrid.Bounds.Width - headerGridSpacing - actionsWidth;
        // Example: a grid of 900 with 48 spacing and 700 of actions leaves 152, which is below
        // max(longest word 120 + 1, 200) = 200, so the actions stack; with 500 of actions, 352 is
        // enough.
        var shouldStackActions = actionsWidth > 0 && availableTitleWidth < Math.Max(longestWord + 1, MinTitleWidth);

        // If the actions are already in the target row, the layout is left as it is.
        if (Grid.GetRow(actionsPresenter) == (shouldStackActions ? 1 : 0))
            return;

        // Stacked actions take row 1 across both columns, aligned right, with row spacing between
        // the rows.
        Grid.SetRow(actionsPresenter, shouldStackActions ? 1 : 0);
        Grid.SetColumn(actionsPresenter, shouldStackActions ? 0 : 1);
        Grid.SetColumnSpan(actionsPresenter, shouldStackActions ? 2 : 1);
        actionsPresenter.HorizontalAlignment = shouldStackActions ? HorizontalAlignment.Right : HorizontalAlignment.Stretch;
        headerGrid.RowSpacing = shouldStackActions ? SpacingTokens.Base : 0;
    }

    private void OnOwnSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        Classes.Set("Stacked", e.NewSize.Width < StackBreakpoint);
    }

    private void OnHeaderGridSizeChanged(object? sender, SizeChangedEventArgs e) => UpdateCompactMode();
    private void OnActionsPresenterSizeChanged(object? sender, SizeChangedEventArgs e) => UpdateCompactMode();

    private void OnPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Either change alters the measured word widths.
        if (e.Property == TitleProperty || e.Property == TemplatedControl.FontSizeProperty)
        {
            UpdateCompactMode();
        }
    }
}
