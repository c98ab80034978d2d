/*
 * Backs the floor and table editor. It loads floors through the floor service into
 * FloorItemViewModel wrappers, copies the selected floor's tables into Tables, and tracks which
 * floor and which table are selected. Each create, rename, delete, reorder and range-add command
 * calls the service and then rebuilds everything through LoadAsync, passing the floor id to keep
 * so the selection survives the rebuild. The map extent comes from the viewport and the table
 * positions, and the edit callout is repositioned whenever the extent, the selection, or the
 * selected table's X or Y changes. IsDraggingTable, the guide values and SaveMovedTableAsync are
 * public, and SaveMovedTableAsync persists a finished drag.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using L = JalneVik.Core.L;

namespace JalneVik.Desktop.ViewModels.Tables;

/// <summary>
/// Floors tab view-model — the floor list, table CRUD, and the interactive drag-to-place editor.
/// </summary>
public partial class TablesViewModel : ViewModelBase
{
    /// <summary>
    /// Tile size in map units, shared by the callout placement, the map extent and the
    /// MaxTileX/MaxTileY limits.
    /// </summary>
    public const double TileWidth = 96;
    public const double TileHeight = 76;
    /// <summary>
    /// Padding kept past the right and bottom edge of the farthest tile when sizing the map.
    /// </summary>
    private const double TileMargin = 8;

    /// <summary>
    /// Both services are resolved once when the view model is constructed and may be null, so each
    /// command and loader checks them before use.
    /// </summary>
    private readonly IFloorService _floorService = App.Services?.GetService(typeof(IFloorService)) as IFloorService;
    private readonly IDialogService _dialogService = App.Services?.GetService(typeof(IDialogService)) as IDialogService;

    /// <summary>
    /// Lokalizuje text z bieżącego zasobu językowego.
    /// </summary>
    internal static string A(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    /// <summary>Each visit makes a new view model, so entering the screen reads the floors afresh.</summary>
    public TablesViewModel() => _ = LoadAsync();

    // ------------------------------------------------------------ collections
    public ObservableCollection<FloorItemViewModel> Floors { get; } = new();
    public ObservableCollection<TableItemViewModel> Tables { get; } = new();

    // --------------------------------------------------------------- state
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSelectedFloor),
         nameof(CanMoveFloorEarlier), nameof(CanMoveFloorLater), nameof(FloorSummary))]
    private FloorItemViewModel _selectedFloor;

    /// <summary>
    /// Changing the selected table also flips callout visibility; OnSelectedTableChanged moves the
    /// callout subscription to the new table.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSelectedTable), nameof(IsCalloutVisible))]
    private TableItemViewModel _selectedTable;

    [ObservableProperty] private bool _hasFloors;
    [ObservableProperty] private bool _hasTables;
    [ObservableProperty] private bool _isRangePanelOpen;
    [ObservableProperty] private string _rangeFromText = string.Empty;
    [ObservableProperty] private string _rangeToText = string.Empty;
    [ObservableProperty] private string _tableNameText = string.Empty;
    [ObservableProperty] private double _mapWidth = 400;
    [ObservableProperty] private double _mapHeight = 300;
    [ObservableProperty] private double _calloutX;
    [ObservableProperty] private double _calloutY;

    /// <summary>
    /// While this is true the callout is hidden, even though a table stays selected.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsCalloutVisible))]
    private bool _isDraggingTable;

    /// <summary>
    /// NaN means no guide, so HasGuideX and HasGuideY only need an IsNaN test.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasGuideX))]
    private double _guideX = double.NaN;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasGuideY))]
    private double _guideY = double.NaN;

    public bool HasSelectedFloor => SelectedFloor != null;
    public bool HasSelectedTable => SelectedTable != null;

    /// <summary>
    /// These are recomputed only when SelectedFloor changes; after a reorder, LoadAsync reselects a
    /// new wrapper instance, which raises them again.
    /// </summary>
    public bool CanMoveFloorEarlier => SelectedFloor != null && Floors.IndexOf(SelectedFloor) > 0;
    public bool CanMoveFloorLater => SelectedFloor != null && Floors.IndexOf(SelectedFloor) < Floors.Count - 1;

    /// <summary>
    /// Podsumowanie odczytu dla bieżącego zaznaczenia.
    /// </summary>
    public string FloorSummary
    {
        get
        {
            // Counts the mirrored Tables collection, which SelectFloor fills from the selected
            // floor.
            if (SelectedFloor != null) return string.Format(A(L.Tables.LabelsTableCountFmt), Tables.Count);
            return string.Empty;
        }
    }

    /// <summary>
    /// Loads every floor and its tables, then selects the requested floor (or the first one).
    /// </summary>
    public async Task LoadAsync(int? keepFloorId = null)
    {
        // Without a floor service the lists simply stay empty.
        if (_floorService == null) return;

        try
        {
            var floors = await _floorService.GetAllAsync();

            // Every wrapper is rebuilt, so old FloorItemViewModel and table instances are dropped
            // and SelectedFloor always becomes a new object.
            Floors.Clear();
            foreach (var floor in floors)
                Floors.Add(new FloorItemViewModel(floor));
            HasFloors = Floors.Count > 0;

            // If keepFloorId is null or no longer exists (for example after a delete), the first
            // floor is chosen. With no floors, SelectFloor(null) empties Tables.
            var keep = Floors.FirstOrDefault(f => f.Id == keepFloorId) ?? Floors.FirstOrDefault();
            SelectFloor(keep);
        }
        catch (Exception ex)
        {
            // Load failures are only logged; the user sees no toast.
            Log.Error(ex, Strings.Log.TablesLoadFailed);
        }
    }

    // -------------------------------------------------------------- commands
    [RelayCommand]
    private void SelectFloor(FloorItemViewModel floor)
    {
        // Keeps the per-item highlight in step with SelectedFloor.
        foreach (var f in Floors)
            f.IsSelected = f == floor;

        SelectedFloor = floor;
        // Clearing the table unhooks the old table's PropertyChanged handler and drops the callout
        // before Tables is replaced.
        SelectedTable = null;
        IsRangePanelOpen = false;

        // Tables holds the same TableItemViewModel instances as floor.Tables, so position edits on
        // one are visible through the other.
        Tables.Clear();
        if (floor != null)
            foreach (var table in floor.Tables)
                Tables.Add(table);

        HasTables = Tables.Count > 0;
        RecalculateMapSize();
        // The SelectedFloor setter only notifies when the instance changes, so this explicit raise
        // keeps the table count current in every case.
        OnPropertyChanged(nameof(FloorSummary));
    }

    [RelayCommand]
    private void SelectTable(TableItemViewModel table)
    {
        foreach (var t in Tables)
            t.IsSelected = t == table;

        SelectedTable = table;
        TableNameText = table?.Name ?? string.Empty;
    }

    /// <summary>Whether the vertical alignment guide is shown; GuideX is NaN when hidden.</summary>
    public bool HasGuideX => !double.IsNaN(GuideX);
    /// <summary>Whether the horizontal alignment guide is shown; GuideY is NaN when hidden.</summary>
    public bool HasGuideY => !double.IsNaN(GuideY);

    /// <summary>Clears the drag-alignment guides (drag ended or no alignment candidate).</summary>
    public void ClearGuides()
    {
        GuideX = double.NaN;
        GuideY = double.NaN;
    }

    /// <summary>The inline edit callout shows only while a table is selected and not being dragged.</summary>
    public bool IsCalloutVisible => SelectedTable != null && !IsDraggingTable;

    /// <summary>
    /// Only the currently selected table is listened to, so moving any other tile never repositions
    /// the callout.
    /// </summary>
    partial void OnSelectedTableChanged(TableItemViewModel oldValue, TableItemViewModel newValue)
    {
        if (oldValue != null)
            oldValue.PropertyChanged -= OnSelectedTablePropertyChanged;
        if (newValue != null)
            newValue.PropertyChanged += OnSelectedTablePropertyChanged;
        PositionCallout();
    }

    private void OnSelectedTablePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        string name = e.PropertyName;
        if (name == nameof(TableItemViewModel.X) || name == nameof(TableItemViewModel.Y))
            PositionCallout();
    }

    /// <summary>
    /// Repositions the callout below (or above) the selected table.
    /// </summary>
    private void PositionCallout()
    {
        var sel = SelectedTable;
        if (sel == null) return;

        const double maxCalloutWidth = 248;
        const double calloutHeight = 54;
        const double edgeMargin = 4;
        const double tableGap = 6;

        // Centres the callout under the tile and clamps it to the map. Example: X=100 gives
        // 100+48-124=24; on a 400-wide map the range is 4..148, so CalloutX=24. Math.Max stops the
        // upper bound from falling below 4 on narrow maps.
        double cx = (sel.X + TileWidth / 2) - maxCalloutWidth / 2;
        CalloutX = Math.Clamp(cx, edgeMargin, Math.Max(edgeMargin, MapWidth - maxCalloutWidth - edgeMargin));

        // Example: Y=200 on a 300-high map gives cy=282, and 282+54=336 overflows. The callout
        // flips above the tile to max(4, 200-54-6) = 140.
        double cy = sel.Y + TileHeight + tableGap;
        CalloutY = cy + calloutHeight > MapHeight
            ? Math.Max(edgeMargin, sel.Y - calloutHeight - tableGap)
            : cy;
    }

    /// <summary>
    /// Recalculates the editor's scrollable extent from the floor viewport and every table position.
    /// </summary>
    public void RecalculateMapSize()
    {
        // The extent never drops below 400x300, even for a tiny viewport.
        double width = Math.Max(ViewportWidth, 400);
        double height = Math.Max(ViewportHeight, 300);

        // Grows the extent to reach the farthest tile plus margin. Example: a tile at X=500 makes
        // the width 500+96+8 = 604.
        foreach (var t in Tables)
        {
            width = Math.Max(width, t.X + TileWidth + TileMargin);
            height = Math.Max(height, t.Y + TileHeight + TileMargin);
        }

        MapWidth = width;
        MapHeight = height;
        PositionCallout();
    }

    /// <summary>Updates the editor viewport and recalculates the map extent.</summary>
    public void SetViewport(double width, double height)
    {
        // The viewport is stored first because RecalculateMapSize reads it.
        ViewportWidth = width;
        ViewportHeight = height;
        RecalculateMapSize();

        // Po raz pierwszy pokazaną podłogę zapisujemy z faktycznym rozmiarem platna zamiast zakładać domyślne 400x300.
        if (SelectedFloor != null && !SelectedFloor.MapWidth.HasValue && width > 300 && height > 200)
            _ = SaveMapSizeAsync();
    }

    /// <summary>
    /// Saves the floor's current map extent so the layout keeps its size next time it is opened.
    /// </summary>
    private async Task SaveMapSizeAsync()
    {
        // The floor is captured before the await so the result is written to the floor whose size
        // was sent.
        var floor = SelectedFloor;
        if (_floorService == null || floor == null) return;

        try
        {
            await _floorService.SaveMapSizeAsync(floor.Id, MapWidth, MapHeight);
            // The wrapper records the size only after a successful save. Until then MapWidth has
            // no value, so SetViewport keeps trying.
            floor.MapWidth = MapWidth;
            floor.MapHeight = MapHeight;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, Strings.Log.TablesSaveMapFailed);
        }
    }

    public double ViewportWidth { get; private set; }
    public double ViewportHeight { get; private set; }

    /// <summary>
    /// Largest tile position that still fits inside the map extent.
    /// </summary>
    public double MaxTileX => Math.Max(0, MapWidth - TileWidth - TileMargin);
    /// <summary>
    /// Example: a 300-high map gives 300-76-8 = 216. The value is clamped at 0 when the map is
    /// smaller than one tile.
    /// </summary>
    public double MaxTileY => Math.Max(0, MapHeight - TileHeight - TileMargin);

    [RelayCommand]
    private async Task AddFloorAsync()
    {
        if (_floorService == null || _dialogService == null) return;

        // An empty or cancelled input returns before any service call.
        string name = await _dialogService.ShowInputAsync(A(L.Tables.DialogAddFloorTitle),
                                                          A(L.Tables.DialogFloorNamePrompt));
        if (string.IsNullOrWhiteSpace(name)) return;

        try
        {
            // The reload uses the saved floor's returned Id, so the new floor ends up selected.
            var floor = await _floorService.SaveFloorAsync(new Floor { Name = name });
            await LoadAsync(floor.Id);
        }
        catch (Exception ex) { _dialogService.ShowToast(A(L.Ui.ModalInfoTitle), ex.Message, NotificationType.Error); }
    }

    [RelayCommand]
    private async Task RenameFloorAsync()
    {
        if (_floorService == null || _dialogService == null || SelectedFloor == null) return;

        string name = await _dialogService.ShowInputAsync(A(L.Tables.DialogRenameFloorTitle),
                                                          A(L.Tables.DialogFloorNamePrompt),
                                                          SelectedFloor.Name);
        // An unchanged name (compared after trimming) skips the save and the reload.
        if (string.IsNullOrWhiteSpace(name) || name.Trim() == SelectedFloor.Name) return;

        try
        {
            await _floorService.SaveFloorAsync(new Floor { Id = SelectedFloor.Id, Name = name });
            await LoadAsync(SelectedFloor.Id);
        }
        catch (Exception ex) { _dialogService.ShowToast(A(L.Ui.ModalInfoTitle), ex.Message, NotificationType.Error); }
    }

    [RelayCommand]
    private async Task DeleteFloorAsync()
    {
        if (_floorService == null || _dialogService == null || SelectedFloor == null) return;

        // The message shows the floor name and the number of tables currently listed for it.
        bool confirmed = await _dialogService.ShowConfirmationAsync(
            A(L.Tables.DialogDeleteFloorTitle),
            string.Format(A(L.Tables.DialogDeleteFloorMessageFmt), SelectedFloor.Name, Tables.Count));
        if (!confirmed) return;

        try
        {
            await _floorService.DeleteFloorAsync(SelectedFloor.Id);
            // Passing no id makes LoadAsync fall back to the first remaining floor.
            await LoadAsync();
        }
        catch (Exception ex) { _dialogService.ShowToast(A(L.Ui.ModalInfoTitle), ex.Message, NotificationType.Error); }
    }

    [RelayCommand] private Task MoveFloorEarlierAsync() => MoveFloorAsync(-1);
    [RelayCommand] private Task MoveFloorLaterAsync() => MoveFloorAsync(+1);

    /// <summary>
    /// Swaps the selected floor with its neighbour (display order, earlier/later).
    /// </summary>
    private async Task MoveFloorAsync(int direction)
    {
        if (_floorService == null || SelectedFloor == null) return;

        try
        {
            // The bounds check repeats the CanMoveFloorEarlier/Later rule, so a stale command call
            // is ignored.
            int index = Floors.IndexOf(SelectedFloor);
            int target = index + direction;
            if (target < 0 || target >= Floors.Count) return;

            // The whole display order is sent with the two ids swapped. Example: ids [5,2,9] with
            // 2 moved earlier become [2,5,9].
            var order = Floors.Select(f => f.Id).ToList();
            (order[index], order[target]) = (order[target], order[index]);

            await _floorService.ReorderFloorsAsync(order);
            await LoadAsync(SelectedFloor.Id);
        }
        catch (Exception ex) { _dialogService?.ShowToast(A(L.Ui.ModalInfoTitle), ex.Message, NotificationType.Error); }
    }

    [RelayCommand]
    private void OpenRangePanel()
    {
        if (SelectedFloor == null) return;

        // Suggests one past the highest numeric table name across all floors. Names "3", "7" and
        // "Bar" parse as 3, 7 and 0, so the suggestion is 8. With no tables it is 1.
        int next = Floors.SelectMany(f => f.Tables)
                         .Select(t => int.TryParse(t.Name, out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
        RangeFromText = next.ToString(System.Globalization.CultureInfo.InvariantCulture);
        RangeToText = string.Empty;
        IsRangePanelOpen = true;
    }

    [RelayCommand] private void CloseRangePanel() => IsRangePanelOpen = false;

    [RelayCommand]
    private async Task AddRangeAsync()
    {
        if (_floorService == null || SelectedFloor == null) return;

        // NumberStyles.None rejects signs, thousands separators and decimals, so "-3" or "1,000"
        // fail. The range must also start at 1 or more and end no lower than its start.
        if (!int.TryParse(RangeFromText?.Trim(), System.Globalization.NumberStyles.None,
                          System.Globalization.CultureInfo.InvariantCulture, out int start) || start < 1 ||
            !int.TryParse(RangeToText?.Trim(), System.Globalization.NumberStyles.None,
                          System.Globalization.CultureInfo.InvariantCulture, out int end) || end < start)
        {
            _dialogService?.ShowToast(A(L.Ui.ModalInfoTitle), A(L.Tables.ErrorRange), NotificationType.Warning);
            return;
        }

        try
        {
            int floorId = SelectedFloor.Id;
            var added = await _floorService.AddTablesAsync(floorId, start, end);
            IsRangePanelOpen = false;
            await LoadAsync(floorId);

            // Numbers the service did not return count as conflicts. Example: range 1..10 with 7
            // added gives 3. If nothing was added the toast is a warning.
            int conflicts = (end - start + 1) - added.Count;
            _dialogService?.ShowToast(A(L.Ui.ModalInfoTitle),
                conflicts > 0 ? string.Format(A(L.Tables.RangeAddedPartialFmt), added.Count, conflicts)
                              : string.Format(A(L.Tables.RangeAddedFmt), added.Count),
                added.Count > 0 ? NotificationType.Success : NotificationType.Warning);
        }
        catch (Exception ex) { _dialogService?.ShowToast(A(L.Ui.ModalInfoTitle), ex.Message, NotificationType.Error); }
    }

    [RelayCommand]
    private async Task AddTableAsync()
    {
        if (_floorService == null || _dialogService == null || SelectedFloor == null) return;

        string name = await _dialogService.ShowInputAsync(A(L.Tables.DialogAddTableTitle),
                                                          A(L.Tables.DialogTableNamePrompt));
        if (string.IsNullOrWhiteSpace(name)) return;

        try
        {
            int floorId = SelectedFloor.Id;
            await _floorService.SaveTableAsync(new DiningTable { FloorId = floorId, Name = name });
            await LoadAsync(floorId);
        }
        catch (Exception ex) { _dialogService.ShowToast(A(L.Ui.ModalInfoTitle), ex.Message, NotificationType.Error); }
    }

    [RelayCommand]
    private async Task RenameTableAsync()
    {
        if (_floorService == null || SelectedFloor == null || SelectedTable == null) return;

        // The name comes from the callout's text box and is trimmed before it is checked and
        // saved.
        string name = (TableNameText ?? string.Empty).Trim();
        if (name.Length == 0)
        {
            _dialogService?.ShowToast(A(L.Ui.ModalInfoTitle), A(L.Tables.ErrorTableNameEmpty), NotificationType.Warning);
            return;
        }
        // Saving an unchanged name is skipped, which avoids a reload that would drop the
        // selection.
        if (name == SelectedTable.Name) return;

        try
        {
            int floorId = SelectedFloor.Id;
            await _floorService.SaveTableAsync(new DiningTable { Id = SelectedTable.Id, FloorId = floorId, Name = name });
            await LoadAsync(floorId);
        }
        catch (Exception ex) { _dialogService?.ShowToast(A(L.Ui.ModalInfoTitle), ex.Message, NotificationType.Error); }
    }

    [RelayCommand]
    private async Task DeleteTableAsync()
    {
        if (_floorService == null || _dialogService == null || SelectedFloor == null || SelectedTable == null) return;

        bool confirmed = await _dialogService.ShowConfirmationAsync(A(L.Tables.DialogDeleteTableTitle),
            string.Format(A(L.Tables.DialogDeleteTableMessageFmt), SelectedTable.Name));
        if (!confirmed) return;

        try
        {
            int floorId = SelectedFloor.Id;
            await _floorService.DeleteTableAsync(SelectedTable.Id);
            await LoadAsync(floorId);
        }
        catch (Exception ex) { _dialogService.ShowToast(A(L.Ui.ModalInfoTitle), ex.Message, NotificationType.Error); }
    }

    /// <summary>
    /// Persists a finished drag of one table.
    /// </summary>
    public async Task SaveMovedTableAsync(TableItemViewModel table)
    {
        // The extent is recomputed first, even without a service, so the map grows to fit the
        // dropped tile. SaveMapSizeAsync below then stores the enlarged size.
        RecalculateMapSize();

        if (_floorService == null) return;

        try
        {
            // Only the moved table is sent, and its position comes from ToEntity. The map size is
            // saved only if the layout save succeeds.
            await _floorService.SaveLayoutAsync(new[] { table.ToEntity() });
            await SaveMapSizeAsync();
        }
        catch (Exception ex) { _dialogService?.ShowToast(A(L.Ui.ModalInfoTitle), ex.Message, NotificationType.Error); }
    }
}
