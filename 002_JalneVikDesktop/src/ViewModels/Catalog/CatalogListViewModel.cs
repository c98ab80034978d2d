/*
 * Keeps a full in-memory list of catalog rows and projects it into the bound Items collection
 * through a disabled-only filter, a case-insensitive name search and a stack of user-chosen sorts.
 * Derived types load rows with SetAll. Each change to the search text, the filter flag or the sort
 * list reruns ApplyList, which rebuilds Items from All and refreshes the empty-state flags. The
 * first active sort is the primary order, and each later one only breaks ties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Desktop.Models;

namespace JalneVik.Desktop.ViewModels.Catalog;

public abstract partial class CatalogListViewModel<TRow> : ViewModelBase
    where TRow : class, ICatalogRow
{
    /// <summary>
    /// Resolves the localization service from the app's service provider; with no provider, no
    /// service or no translation, the key itself is used as the display text.
    /// </summary>
    private static string L(string key)
        => (App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService))
            as JalneVik.Desktop.Services.ILocalizationService)?.Get(key) ?? key;

    private List<TRow> _all = new();
    protected List<TRow> All { get => _all; private set => _all = value; }
    public ObservableCollection<TRow> Items { get; } = new();

    [ObservableProperty] private bool _hasItems;
    [ObservableProperty] private bool _hasNoResults;
    [ObservableProperty] private string _searchQuery = string.Empty;
    [ObservableProperty] private bool _showDisabledOnly;

    /// <summary>
    /// Only the disabled-only toggle is counted; search text and sorts are not.
    /// </summary>
    public int ActiveFilterCount => ShowDisabledOnly ? 1 : 0;

    public ObservableCollection<SortOption> AvailableSortOptions { get; } = new()
    {
        new SortOption { Key = SortOption.SortKeys.DateCreated, DisplayName = L("sort.dateCreated") },
        new SortOption { Key = SortOption.SortKeys.NameAlphabetical, DisplayName = L("sort.nameAlphabetical") }
    };

    [ObservableProperty] private ObservableCollection<ActiveSort> _activeSorts = new();

    protected void SetAll(IEnumerable<TRow> rows)
    {
        // ToList copies the rows into a new list, so later changes to the caller's collection do
        // not reach All.
        All = rows.ToList();
        ApplyList();
    }

    partial void OnSearchQueryChanged(string value) => ApplyList();

    partial void OnShowDisabledOnlyChanged(bool value)
    {
        OnPropertyChanged(nameof(ActiveFilterCount));
        ApplyList();
    }

    [RelayCommand]
    private void AddSort(SortOption option)
    {
        // Each sort key may appear at most once; adding a key that is already active is ignored,
        // so its position and direction stay as they were.
        if (ActiveSorts.Any(s => s.SortOption.Key == option.Key)) return;
        ActiveSorts.Add(new ActiveSort(option, SortDirection.Ascending));
        ApplyList();
    }

    [RelayCommand]
    private void RemoveSort(ActiveSort activeSort)
    {
        ActiveSorts.Remove(activeSort);
        ApplyList();
    }

    [RelayCommand]
    private void ToggleSort(ActiveSort activeSort)
    {
        // The direction is flipped on the existing entry, so the list has to be re-applied here to
        // show the new order.
        activeSort.ToggleDirection();
        ApplyList();
    }

    [RelayCommand]
    private void ClearFilters()
    {
        // The property setters rebuild the list through their change handlers when the value
        // changes, so this can run ApplyList up to three times; the last call covers the cleared
        // sorts.
        SearchQuery = string.Empty;
        ShowDisabledOnly = false;
        ActiveSorts.Clear();
        ApplyList();
    }

    protected void ApplyList()
    {
        // Filtering runs before sorting, and the search term is trimmed, so "  red " matches "Dark
        // Red".
        IEnumerable<TRow> q = All;
        if (ShowDisabledOnly)
        {
            q = q.Where(e => !e.IsActive);
        }

        if (!string.IsNullOrWhiteSpace(SearchQuery))
        {
            var term = SearchQuery.Trim();
            q = q.Where(e => e.Name.Contains(term, StringComparison.OrdinalIgnoreCase));
        }

        // ordered stays null until the first sort, so the first entry uses OrderBy and later ones
        // ThenBy; e.g. with sorts [Name ascending, DateCreated descending], rows with equal names
        // fall back to newest first.
        IOrderedEnumerable<TRow>? ordered = null;
        foreach (var sortEntry in ActiveSorts)
        {
            var desc = sortEntry.Direction == SortDirection.Descending;
            if (sortEntry.SortOption.Key == SortOption.SortKeys.DateCreated)
            {
                // Ids are given in the order the rows were created, so ascending is oldest first.
                ordered = ordered == null
                    ? (desc ? q.OrderByDescending(e => e.Id) : q.OrderBy(e => e.Id))
                    : (desc ? ordered.ThenByDescending(e => e.Id) : ordered.ThenBy(e => e.Id));
            }
            else
            {
                ordered = ordered == null
                    ? (desc ? q.OrderByDescending(e => e.Name, LocaleAwareComparer.CurrentCulture) : q.OrderBy(e => e.Name, LocaleAwareComparer.CurrentCulture))
                    : (desc ? ordered.ThenByDescending(e => e.Name, LocaleAwareComparer.CurrentCulture) : ordered.ThenBy(e => e.Name, LocaleAwareComparer.CurrentCulture));
            }
        }

        // With no active sorts the filtered rows keep the order of All.
        var filtered = (ordered ?? q).ToList();

        Items.Clear();
        foreach (var r in filtered) Items.Add(r);
        // HasItems looks at the unfiltered list, while HasNoResults is true only when rows exist
        // but the filters hide them all, so an empty catalog and an empty search can be told
        // apart.
        HasItems = All.Count > 0;
        HasNoResults = All.Count > 0 && filtered.Count == 0;
    }
}
