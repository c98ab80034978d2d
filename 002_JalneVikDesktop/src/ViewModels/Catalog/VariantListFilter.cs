/*
 * Holds the size and color filters for the catalog variant list and reports every change through
 * the callback passed to the constructor, so the owner can requery. LoadAsync fetches colors once
 * and rebuilds the color choices on the UI dispatcher, keeping the current pick where it still
 * exists. SetCategoryAsync replaces the size filters with one filter per size group of the chosen
 * category, and a version counter discards stale results. SelectedSizeIds and SelectedColorId
 * expose the current choices.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using Serilog;
using JalneVik.Desktop.Services;
using System.Collections.ObjectModel;
using Avalonia.Media;
using Avalonia.Threading;

namespace JalneVik.Desktop.ViewModels.Catalog;

public partial class VariantListFilter : ObservableObject
{
    /// <summary>
    /// Resolved from the app container when the object is built and may be null, so each loader
    /// checks it before calling.
    /// </summary>
    private readonly IClothingCatalogService? _catalogService = App.Services?.GetService(typeof(IClothingCatalogService)) as IClothingCatalogService;
    private readonly Action            _changed;
    /// <summary>
    /// Raised on each SetCategoryAsync call so that only the most recent call may apply its
    /// results.
    /// </summary>
    private          int          _loadVersion;
    private List<ProductColor>    _allColors = new();

    private readonly ObservableCollection<VariantSizeFilter>  _sizeFilters = new();
    private readonly ObservableCollection<VariantColorOption> _colors      = new();

    /// <summary>다국어 문자열을 조회합니다 (정적 컨텍스트용).</summary>
    private static string Loc(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    public VariantListFilter(Action changed) => _changed = changed;

    public bool IsClothing => BusinessFeatures.Instance.UsesVariants;
    public ObservableCollection<VariantSizeFilter>  SizeFilters => _sizeFilters;
    public ObservableCollection<VariantColorOption> Colors     => _colors;

    /// <summary>사용자가 변경한 색상·치수 필터 수.</summary>
    public int ActiveCount =>
        _sizeFilters.Count(f => f.IsActive) + (SelectedColor is { IsAll: false } ? 1 : 0);

    /// <summary>선택된 분류에 치수 필터가 있는지 여부.</summary>
    [ObservableProperty]
    private bool _hasSizeFilters;

    [ObservableProperty]
    private VariantColorOption? _selectedColor;

    /// <summary>치수 선택 다이얼로그 표시 상태.</summary>
    [ObservableProperty]
    private bool _isSizesDialogOpen;

    public int SizeActiveCount => _sizeFilters.Count(f => f.IsActive);

    [RelayCommand]
    private void OpenSizesDialog() => IsSizesDialogOpen = true;

    [RelayCommand]
    private void ResetSizes()
    {
        // Options[0] is the select-all entry that SetCategoryAsync adds first for each group.
        foreach (var f in _sizeFilters)
            f.Selected = f.Options[0];
    }

    // 변경 알림만 수행합니다.
    private void NotifySizeChanged()
    {
        OnPropertyChanged(nameof(SizeActiveCount));
        OnPropertyChanged(nameof(ActiveCount));
        // Lets the owner requery after any change to sizes or color.
        _changed();
    }

    public async Task LoadAsync()
    {
        // Without variants or a catalog service, no colors load and Colors stays empty.
        if (!IsClothing || _catalogService is null) return;
        try
        {
            _allColors = await _catalogService.GetColorsAsync(true);
            Dispatcher.UIThread.Post(RefreshColors);
        }
        catch (Exception ex) { Log.Error(ex, Loc("Filter_LoadColorsFail")); }
    }

    private void PopulateColors()
    {
        // Only a real color is remembered; the All entry is always rebuilt at index 0.
        int? previous = SelectedColor is { IsAll: false } ? SelectedColor.Id : null;

        _colors.Clear();
        _colors.Add(new VariantColorOption(0, Loc("Catalog_All"), null, true));
        foreach (var c in _allColors.Where(c => c.IsActive))
            _colors.Add(new VariantColorOption(c.Id, c.Name, new SolidColorBrush(JalneVik.Desktop.Extensions.ColorExtensions.ToAvaloniaColor(c.HexValue)), false));

        // If the remembered color is gone or inactive (for example, id 7 deactivated), the
        // selection falls back to All.
        SelectedColor = _colors.FirstOrDefault(c => previous.HasValue && c.Id == previous.Value) ?? _colors[0];
    }

    /// <summary>분류의 품목군에 속한 치수만 필터 목록에 표시합니다.</summary>
    public async Task SetCategoryAsync(int? categoryId)
    {
        var version = ++_loadVersion;

        var groups = new List<SizeGroup>();
        if (IsClothing && _catalogService is not null)
        {
            // On failure, groups stays empty, so the size filters below are cleared.
            try { groups = await _catalogService.GetSizeGroupsForCategoryAsync(categoryId); }
            catch (Exception ex) { Log.Error(ex, Loc("Filter_LoadSizeFail")); }
        }
        // If call A (version 1) is overtaken by call B (version 2), A sees 1 != 2 and returns
        // without touching the filters.
        if (version != _loadVersion) return;

        await Dispatcher.UIThread.InvokeAsync(() =>
        {
            _sizeFilters.Clear();
            // 색상 선택은 항상 유지합니다. (분류 전환 시 색상을 초기화하지 않습니다)
            HasSizeFilters = categoryId.HasValue && groups.Count > 0;

            if (categoryId.HasValue)
            {
                foreach (var group in groups)
                {
                    var options = new List<VariantSizeOption>
                    {
                        new(0, string.Format(Loc("Catalog_SelectAll_Format"), group.Name), true)
                    };
                    // Inactive sizes are left out, so a filter can hold only its select-all entry.
                    options.AddRange(group.Sizes.Where(s => s.IsActive).Select(s => new VariantSizeOption(s.Id, s.Name)));
                    _sizeFilters.Add(new VariantSizeFilter(group.Name, options, NotifySizeChanged));
                }
            }

            // Runs even when no filters were added, so counts refresh and the owner requeries.
            NotifySizeChanged();
        });
    }

    /// <summary>
    /// Gives one id per active size filter, with no duplicates removed.
    /// </summary>
    public List<int> SelectedSizeIds =>
        _sizeFilters.Where(f => f.IsActive).Select(f => f.Selected.Id).ToList();

    /// <summary>
    /// Null means no color restriction (All is selected).
    /// </summary>
    public int? SelectedColorId => SelectedColor is { IsAll: false } ? SelectedColor.Id : null;

    public void Reset()
    {
        foreach (var f in _sizeFilters)
            f.Selected = f.Options[0];
        // Colors may not be loaded yet, so index 0 is only used when present.
        if (_colors.Count > 0)
            SelectedColor = _colors[0];
    }

    /// <summary>
    /// Setting the color, including through Reset or PopulateColors, updates ActiveCount and
    /// notifies the owner.
    /// </summary>
    partial void OnSelectedColorChanged(VariantColorOption? value) => NotifySizeChanged();

    private void RefreshColors()
    {
        PopulateColors();
        _changed();
    }
}
