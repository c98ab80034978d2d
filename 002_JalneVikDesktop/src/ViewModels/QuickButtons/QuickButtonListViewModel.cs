/*
 * Manages the quick buttons shown on the sale screen: it lists them in display order, deletes them
 * and moves them up or down. A bulk mode lists products page by page, with ticks, so several can
 * be added as buttons at once, and lists categories that can be added as category buttons. Turning
 * IsBulkMode on loads the categories and the first product page. Editing the search text while in
 * bulk mode starts the product paging over. Each add or delete writes through IQuickButtonService
 * and then reloads Buttons. A product or category counts as already having a button when its id
 * matches one in Buttons.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.QuickButtons;

/// <summary>
/// The quick buttons screen: the buttons in their order (moved up and down, removed), and a bulk
/// mode that lists products a page at a time to tick and add as buttons, and categories to add as
/// category buttons.
/// </summary>
public partial class QuickButtonListViewModel : ViewModelBase
{
    private const int PageSize = 25;

    private readonly IQuickButtonService _quickButtonService;
    private readonly IProductService _productService;
    private readonly ICategoryService _categoryService;
    /// <summary>
    /// Looked up as optional; when no dialog service is registered, DeleteAsync removes a button
    /// without asking.
    /// </summary>
    private readonly IDialogService? _dialogs;
    /// <summary>
    /// Pages of products read in the current bulk search; the next request asks for _listPage + 1.
    /// </summary>
    private int _listPage;

    public ObservableCollection<QuickButton> Buttons { get; } = new();
    public ObservableCollection<QuickButtonProductSelectionItem> Products { get; } = new();
    public ObservableCollection<QuickButtonCategorySelectionItem> Categories { get; } = new();

    [ObservableProperty] private bool _isBulkMode;
    [ObservableProperty] private string _bulkSearchText = string.Empty;
    [ObservableProperty] private int _selectedCount;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoadNextListPageCommand))]
    private bool _hasMoreListRows;

    /// <summary>The buttons are read in one go; there is no further page of them.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoadNextPageCommand))]
    private bool _hasMoreButtons;

    public QuickButtonListViewModel(IQuickButtonService quickButtonService, IProductService productService, ICategoryService categoryService, IServiceProvider services)
    {
        _quickButtonService = quickButtonService;
        _productService = productService;
        _categoryService = categoryService;
        // Loading starts without waiting, so Buttons can still be empty when the constructor
        // returns.
        _dialogs = services.GetService<IDialogService>();
        // The screen reads its buttons when it is opened.
        _ = LoadAsync();
    }

    /// <summary>
    /// Looks up a display text; when no localization service is available, or it returns null, the
    /// key itself is shown.
    /// </summary>
    private static string L(string key) =>
        App.Services?.GetService<ILocalizationService>()?.Get(key) ?? key;

    public async Task LoadAsync()
    {
        try
        {
            var buttons = await _quickButtonService.GetAllAsync();
            Buttons.Clear();
            // Buttons are shown sorted by DisplayOrder, the same order MoveAsync sends back
            // through ReorderAsync.
            foreach (var button in buttons.OrderBy(b => b.DisplayOrder)) Buttons.Add(button);
        }
        catch (Exception ex)
        {
            // On failure the error is logged and the collection is left as it was before.
            Log.Error(ex, "Reading the quick buttons failed");
        }
    }

    private bool CanLoadNextPage() => HasMoreButtons;

    [RelayCommand(CanExecute = nameof(CanLoadNextPage))]
    private Task LoadNextPageAsync() => LoadAsync();

    partial void OnIsBulkModeChanged(bool value)
    {
        // Only switching bulk mode on loads anything; switching it off leaves the product and
        // category lists as they are.
        if (value) _ = OpenBulkAsync();
    }

    partial void OnBulkSearchTextChanged(string value)
    {
        // Each change of the search text restarts the product list from its first page.
        if (IsBulkMode) _ = SearchProductsAsync();
    }

    [RelayCommand]
    private void ToggleBulkMode() => IsBulkMode = !IsBulkMode;

    private async Task OpenBulkAsync()
    {
        var categories = await _categoryService.GetPathListAsync();
        Categories.Clear();
        foreach (var category in categories)
            Categories.Add(new QuickButtonCategorySelectionItem(category, Buttons.Any(b => b.CategoryId == category.Id)));
        await SearchProductsAsync();
    }

    private async Task SearchProductsAsync()
    {
        _listPage = 0;
        Products.Clear();
        SelectedCount = 0;
        // Set to true so the first page can pass CanLoadNextListPage.
        HasMoreListRows = true;
        await LoadNextListPageAsync();
    }

    private bool CanLoadNextListPage() => HasMoreListRows;

    [RelayCommand(CanExecute = nameof(CanLoadNextListPage))]
    private async Task LoadNextListPageAsync()
    {
        // Cleared before the request, so the command cannot start a second load while this one
        // runs. It stays false if the request fails.
        HasMoreListRows = false;
        try
        {
            var page = await _productService.QueryProductsAsync(new ProductListQuery
            {
                Search = string.IsNullOrWhiteSpace(BulkSearchText) ? null : BulkSearchText.Trim(),
                Page = _listPage + 1,
                PageSize = PageSize
            });
            _listPage++;
            // Products that already have a button start ticked.
            foreach (var product in page.Items)
                Products.Add(new QuickButtonProductSelectionItem(product, Buttons.Any(b => b.ProductId == product.Id), OnProductSelectionChanged));
            // Another page exists only when this page was full and fewer rows are held than the
            // total. For example, with 60 matches and pages of 25, the flag is true after 25 and
            // 50 rows, and false after the third page returns 10 rows.
            HasMoreListRows = page.Items.Count == PageSize && Products.Count < page.TotalCount;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Reading the products for quick buttons failed");
        }
    }

    private void OnProductSelectionChanged(QuickButtonProductSelectionItem item, bool selected) =>
        SelectedCount = Products.Count(p => p.IsSelected && Buttons.All(b => b.ProductId != p.Id));

    /// <summary>Enter in the search box: the first product found is ticked.</summary>
    public Task SelectFirstSearchResultAsync()
    {
        var first = Products.FirstOrDefault(p => !p.IsSelected);
        if (first != null) first.IsSelected = true;
        return Task.CompletedTask;
    }

    /// <summary>Adds a button for each ticked product that has none yet.</summary>
    [RelayCommand]
    private async Task AddSelectedAsync()
    {
        // Products that already have a button are left out, so adding never creates a second
        // button for the same product.
        var buttons = Products
            .Where(p => p.IsSelected && Buttons.All(b => b.ProductId != p.Id))
            .Select(p => new QuickButton
            {
                Name = p.Name,
                Label = p.Name,
                ProductId = p.Id,
                RetailPrice = p.RetailPrice,
                WholesalePrice = p.Product.WholesalePrice ?? 0m
            })
            .ToList();
        // When nothing new is ticked there is no service call, and bulk mode stays on.
        if (buttons.Count == 0) return;
        await _quickButtonService.CreateManyAsync(buttons);
        // Leaving bulk mode here does not reload the product list, because OnIsBulkModeChanged
        // acts only on true.
        IsBulkMode = false;
        await LoadAsync();
    }

    [RelayCommand]
    private async Task AddCategoryButtonAsync(QuickButtonCategorySelectionItem? item)
    {
        if (item == null || item.AlreadyHasButton) return;
        // The category's name is passed as the button text; the third argument is null.
        await _quickButtonService.CreateCategoryButtonAsync(item.Id, item.Category.Name, null);
        IsBulkMode = false;
        await LoadAsync();
    }

    [RelayCommand]
    private async Task DeleteAsync(QuickButton? button)
    {
        if (button == null) return;
        if (_dialogs != null && !await _dialogs.ShowConfirmationAsync(L("Quick buttons"), string.Format(L("Delete \"{0}\"?"), button.Label)))
            return;
        await _quickButtonService.DeleteAsync(button.Id);
        await LoadAsync();
    }

    [RelayCommand]
    private Task MoveUpAsync(QuickButton? button) => MoveAsync(button, -1);

    [RelayCommand]
    private Task MoveDownAsync(QuickButton? button) => MoveAsync(button, 1);

    private async Task MoveAsync(QuickButton? button, int step)
    {
        if (button == null) return;
        var index = Buttons.IndexOf(button);
        var target = index + step;
        // Moves past either end, or a button not in the list, do nothing. For example, MoveUp on
        // the first button gives a target of -1 and returns.
        if (index < 0 || target < 0 || target >= Buttons.Count) return;
        Buttons.Move(index, target);
        // The list is reordered on screen first, and then the whole id sequence is sent, so the
        // service receives every button's new position.
        await _quickButtonService.ReorderAsync(Buttons.Select(b => b.Id).ToList());
    }
}
