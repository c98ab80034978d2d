/*
 * Defines the order-status row, with a hex colour, a closed flag and a stock-deduction flag, and
 * the Order Statuses page built on the shared managed-catalog base. The page offers a fixed colour
 * palette that rows pick from, registers a name validator once for the type, and lets editable
 * rows move up or down one position while the results are shown as a list.
 */
using Avalonia.Media;
using JalneVik.Desktop.Infrastructure;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using JalneVik.Desktop.Dialogs;
using JalneVik.Desktop.ViewModels.Catalog;
using JalneVik.Desktop.ViewModels.Validators;
using Application.Catalog.Customers;
using Application.Catalog.OrderStatuses;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

public partial class OrderStatusRowViewModel : CatalogRowViewModel
{
    [ObservableProperty] private string name = string.Empty;
    [ObservableProperty] private bool isActive = true;
    /// <summary>
    /// Changing Color also raises a change for ColorBrush, so the swatch redraws.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ColorBrush))]
    private string color = "#2E95C1";
    /// <summary>
    /// Changing IsClosed also raises a change for CanDeductStock, so the dependent control
    /// refreshes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanDeductStock))]
    private bool isClosed;
    [ObservableProperty] private bool deductsStock;

    /// <summary>
    /// A row whose Id is still Guid.Empty has not been saved yet.
    /// </summary>
    public bool IsNew => Id == Guid.Empty;

    /// <summary>
    /// Text that does not parse as a colour gives a transparent brush instead of failing.
    /// </summary>
    public IBrush ColorBrush => Avalonia.Media.Color.TryParse(Color, out var parsed)
        ? new SolidColorBrush(parsed)
        : Brushes.Transparent;

    public bool CanDeductStock => IsClosed;

    /// <summary>
    /// Only unsaved rows copy IsClosed into DeductsStock; saved rows keep their stored stock
    /// setting when the closed flag is toggled.
    /// </summary>
    partial void OnIsClosedChanged(bool value)
    {
        if (IsNew) DeductsStock = value;
    }

    /// <summary>
    /// Setting Color from a palette option also updates ColorBrush through the notification on the
    /// colour field.
    /// </summary>
    [RelayCommand]
    private void PickColor(StatusColorOption opt) => Color = opt.Hex;
}

/// <summary>
/// Pairs a stored hex value with a brush made from that same value for display.
/// </summary>
public record StatusColorOption(string Hex, IBrush Brush);

public partial class OrderStatusesViewModel : ManagedCatalogViewModel<OrderStatusRowViewModel>
{
    /// <summary>
    /// The static constructor registers the OrderStatusFormValidator factory for the Name selector
    /// once for the type, before any instance is created.
    /// </summary>
    static OrderStatusesViewModel()
    {
        Validators.RegisterSpecific(form => form.Name, r => new OrderStatusFormValidator(r));
    }

    public OrderStatusesViewModel(
        CatalogSearchService search,
        CatalogResultViewService resultView,
        IErrorService errors)
        : base(
            search,
            resultView,
            errors,
            pageTitle: "Order Statuses",
            subtitle: "Manage order statuses, closure state, and stock behaviour.",
            basicRating: CrudStackRating.Basic,
            rateFunc: CrudStackRating.Rate,
            matchesFilter: CrudStackRating.MatchesFilter)
    {
    }

    /// <summary>
    /// Eight options, each brush parsed from its own hex string, so the swatch and the value saved
    /// on a row always match.
    /// </summary>
    public IReadOnlyList<StatusColorOption> Palette { get; } =
    [
        new("#DC3545", Brush.Parse("#DC3545")),
        new("#18694D", Brush.Parse("#18694D")),
        new("#2E95C1", Brush.Parse("#2E95C1")),
        new("#F59E0B", Brush.Parse("#F59E0B")),
        new("#7D3CFF", Brush.Parse("#7D3CFF")),
        new("#FF8A00", Brush.Parse("#FF8A00")),
        new("#14B8A6", Brush.Parse("#14B8A6")),
        new("#64748B", Brush.Parse("#64748B")),
    ];

    /// <summary>
    /// Moving needs an editable row, the result view in the List state, and an index above 0; an
    /// item at index 3 is passed to UpdateRowAsync with target 2.
    /// </summary>
    [RelayCommand]
    private async Task MoveUpAsync(OrderStatusRowViewModel item)
    {
        if (!item.CanEdit) return;
        if (ResultView.CurrentState != CatalogResultState.List) return;

        var idx = Items.IndexOf(item);
        if (idx <= 0) return;

        await UpdateRowAsync(item, idx - 1);
    }

    /// <summary>
    /// An index of -1 (not in Items) or the last index is rejected; with 5 items, index 4 cannot
    /// move down, and index 2 gets target 3.
    /// </summary>
    [RelayCommand]
    private async Task MoveDownAsync(OrderStatusRowViewModel item)
    {
        if (!item.CanEdit) return;
        if (ResultView.CurrentState != CatalogResultState.List) return;

        var idx = Items.IndexOf(item);
        if (idx < 0 || idx >= Items.Count - 1) return;

        await UpdateRowAsync(item, idx + 1);
    }
}
