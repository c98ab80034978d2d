using System.Collections.Generic;
using System.Linq;

using Avalonia.Media;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Catalog;
using Keys = JalneVik.Core.L;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

/// <summary>A colour swatch on the order-status page's palette. The hex string is the only thing
/// persisted; the brush is derived from it here so the swatch and the saved value can never drift.</summary>
public sealed record StatusColorOption(string Hex)
{
    /// <summary>
    /// A new brush on every read, so it always matches Hex.
    /// </summary>
    public IBrush Brush => new SolidColorBrush(Color.Parse(Hex));
}

/// <summary>
/// A row of the order-status page. Like <see cref="TicketTypeRowViewModel"/> it follows the
/// "if it is not new, it was created elsewhere" convention: an existing row is edited in place and
/// its id carried back on save, a new row has no id and the core creates one.
/// </summary>
public partial class OrderStatusRowViewModel : ObservableObject, ICatalogRow
{
    private int _id;
    private readonly int _sortOrder;

    /// <summary>
    /// Also raises CanDeductStock, so the checkbox's enabled state follows the closed flag.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanDeductStock))]
    private bool _isClosed;

    [ObservableProperty]
    private bool _deductsStock;

    [ObservableProperty]
    private string _name = string.Empty;

    /// <summary>
    /// Also raises ColorBrush, since the swatch is computed from this hex.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ColorBrush))]
    private string _color = StatusColor.Default;

    [ObservableProperty]
    private bool _isActive = true;

    /// <summary>
    /// With no source the row stays blank: Id 0 (so IsNew), default colour, active, not closed.
    /// </summary>
    public OrderStatusRowViewModel(ServiceOrderStatus? source = null)
    {
        if (source is null) return;

        Id = source.Id;
        // Fields are set directly rather than through the properties, so building a row raises no
        // change notifications and OnIsClosedChanged never runs; a stored closed status that
        // deducts stock loads exactly as stored.
        _sortOrder = source.SortOrder;
        _name = source.Name;
        _color = source.Color;
        _isClosed = source.IsClosed;
        _deductsStock = source.DeductsStock;
        _isActive = source.IsActive;
    }

    /// <summary>Zero while the row is still a blank one the user is typing into; the database id once
    /// <see cref="ManagedCatalogViewModel{TRow}.SaveOneAsync"/> reloads the grid.</summary>
    public int Id { get => _id; set => _id = value; }

    /// <summary>Its position in the list — the row's own order key, and the thing "move" trades.</summary>
    public int SortOrder => _sortOrder;

    /// <summary>Whether this row was not created yet — true only for a blank one the user is typing into.</summary>
    public bool IsNew => Id == 0;

    /// <summary>"Deducts stock" is greyed for a closing status: an order that already closed must never
    /// deduct parts.</summary>
    public bool CanDeductStock => !IsClosed;

    /// <summary>The cell's colour swatch. Falls back to grey rather than throwing on a hex a since
    /// removed swatch left behind, so one bad colour never blanks the whole grid.</summary>
    public IBrush ColorBrush
    {
        get
        {
            // Color.Parse throws on malformed hex; the catch turns that into grey.
            try { return new SolidColorBrush(Avalonia.Media.Color.Parse(Color)); }
            catch { return Brushes.Gray; }
        }
    }

    /// <summary>
    /// Only the name is trimmed; colour and flags go out as they are, and Id 0 marks a new status.
    /// </summary>
    public ServiceOrderStatus ToEntity() => new()
    {
        Id = Id,
        SortOrder = SortOrder,
        Name = (Name ?? string.Empty).Trim(),
        Color = Color,
        IsClosed = IsClosed,
        DeductsStock = DeductsStock,
        IsActive = IsActive,
    };

    /// <summary>A closing status deducts no stock — finishing an order must never hit inventory twice.</summary>
    partial void OnIsClosedChanged(bool value)
    {
        // Only the clearing is forced; reopening a status leaves DeductsStock false until the user
        // ticks it again.
        if (value) DeductsStock = false;
    }

    /// <summary>
    /// Colour selection is a popup of ready-made swatches, not a free-text hex box; the chosen
    /// <see cref="StatusColorOption"/> sets the row's hex colour.
    /// </summary>
    [RelayCommand]
    private void PickColor(StatusColorOption? color) => Color = color!.Hex;
}

/// <summary>
/// The managed view's view-model, for the order-status page: one grid of rows. "Move up"/"move down"
/// trades a row's position with its neighbour.
/// </summary>
public partial class OrderStatusesViewModel : ManagedCatalogViewModel<OrderStatusRowViewModel>
{
    /// <summary>
    /// The palette the status page picks a row's colour from.
    /// Fixed swatches; every value here parses cleanly into an Avalonia brush.
    /// </summary>
    private readonly IReadOnlyList<StatusColorOption> _palette = new[]
    {
        "#3B82F6", "#22C55E", "#EF4444", "#F59E0B", "#6B7280",
        "#8B5CF6", "#0D9488", "#EC4899", "#14B8A6", "#111827",
    }.Select(hex => new StatusColorOption(hex)).ToList();

    public IReadOnlyList<StatusColorOption> Palette => _palette;
    /// <summary>"Service order statuses" — the bootstrap key the managed view's title resolves through.</summary>
    protected override string TitleKey => Keys.Admin.OrderStatuses;

    /// <summary>"Add status".</summary>
    protected override string AddKey => Keys.Admin.AddOrderStatus;

    /// <summary>"Edit order statuses".</summary>
    protected override string EditKey => Keys.Admin.EditOrderStatuses;

    /// <summary>Loads the statuses as rows.</summary>
    protected override async Task<IEnumerable<OrderStatusRowViewModel>> FetchAsync()
        => (await Service.GetOrderStatusesAsync(true)).Select(r => new OrderStatusRowViewModel(r)).ToList();

    /// <summary>A blank row for the user to type into.</summary>
    protected override OrderStatusRowViewModel NewRow() => new();

    /// <summary>A fresh view-model off the row's entity, whatever its id.</summary>
    protected override OrderStatusRowViewModel CopyOf(OrderStatusRowViewModel row) => new(row.ToEntity());

    /// <summary>The row's own id.</summary>
    protected override int IdOf(OrderStatusRowViewModel row) => row.Id;

    /// <summary>Persists one status; a new row goes out with <c>Id == 0</c>.</summary>
    protected override Task SaveAsync(OrderStatusRowViewModel row) => Service.SaveOrderStatusAsync(row.ToEntity());

    /// <summary>Deletes one status by its id.</summary>
    protected override Task<CatalogDeleteResult> DeleteAsync(OrderStatusRowViewModel row) => Service.DeleteOrderStatusAsync(row.Id);

    /// <summary>
    /// Moves one row up/down by exchanging its <see cref="ServiceOrderStatus.SortOrder"/> with its
    /// neighbour's, persisted as two ordinary upserts. Reloads the list afterwards so the grid
    /// reflects the new order.
    /// </summary>
    [RelayCommand]
    private Task MoveUpAsync(OrderStatusRowViewModel row) => MoveAsync(row, -1);

    /// <summary>Moves one row down. See <see cref="MoveUpAsync"/>.</summary>
    [RelayCommand]
    private Task MoveDownAsync(OrderStatusRowViewModel row) => MoveAsync(row, +1);

    /// <summary>
    /// A delta of -1 moves the row up, +1 moves it down.
    /// </summary>
    private async Task MoveAsync(OrderStatusRowViewModel row, int delta)
    {
        // Without a service or the right to manage, no swap is attempted at all.
        if (Service is null || !CanManageNow()) return;

        // The position comes from All, not from SortOrder, so gaps in the stored order don't
        // matter: rows with 10 and 30 simply trade those values.
        var index = All.IndexOf(row);
        var target = index + delta;
        // Moving the first row up, the last row down, or a row not in All (index -1) does nothing.
        if (index < 0 || target < 0 || target >= All.Count) return;

        // These are fresh entities, and the row view-models themselves are never altered, so the
        // grid keeps showing the old order until the reload.
        var moved = All[index].ToEntity();
        var other = All[target].ToEntity();
        (moved.SortOrder, other.SortOrder) = (other.SortOrder, moved.SortOrder);

        var onlyMovedSaved = false;
        try
        {
            await Service.SaveOrderStatusAsync(moved);
            onlyMovedSaved = true;
            await Service.SaveOrderStatusAsync(other);
            onlyMovedSaved = false;
            // Reloading rebuilds every row with its swapped SortOrder value.
            await LoadAsync();
        }
        catch (Exception ex)
        {
            // Failures end as a toast rather than an exception, since this runs from a command.
            Toast(ErrorMessages.Translate(ex), NotificationType.Error);
            if (onlyMovedSaved)
            {
                // Put the moved row back at its old position so no two statuses share one order.
                try
                {
                    await Service.SaveOrderStatusAsync(row.ToEntity());
                    await LoadAsync();
                }
                catch
                {
                    // The first error has already been shown.
                }
            }
        }
    }
}
