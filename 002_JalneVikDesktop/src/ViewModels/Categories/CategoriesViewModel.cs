using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Categories;

/// <summary>
/// The categories screen: the category tree as paths, a form to add a category (under another
/// one or at the top) or rename and move one, and for clothing shops the size groups a category
/// offers its variants.
/// </summary>
public partial class CategoriesViewModel : ViewModelBase
{
    private readonly ICategoryService _categoryService;
    private readonly IClothingCatalogService? _clothing;
    private readonly IDialogService? _dialogs;
    private Category? _editing;

    public ObservableCollection<Category> Categories { get; } = new();
    public ObservableCollection<Category> ParentOptions { get; } = new();
    public ObservableCollection<SizeGroupChoice> SizeGroups { get; } = new();

    [ObservableProperty] private bool _isFormOpen;
    [ObservableProperty] private string _formName = string.Empty;
    [ObservableProperty] private Category? _selectedParent;

    public bool UsesVariants => BusinessFeatures.Instance.UsesVariants;

    public CategoriesViewModel(ICategoryService categoryService, IServiceProvider services)
    {
        _categoryService = categoryService;
        _clothing = services.GetService<IClothingCatalogService>();
        _dialogs = services.GetService<IDialogService>();
        // The screen reads its rows when it is opened.
        _ = LoadAsync();
    }

    private static string L(string key) =>
        App.Services?.GetService<ILocalizationService>()?.Get(key) ?? key;

    public async Task LoadAsync()
    {
        try
        {
            var categories = await _categoryService.GetPathListAsync();
            Categories.Clear();
            foreach (var category in categories) Categories.Add(category);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Reading the categories failed");
        }
    }

    [RelayCommand]
    private Task AddAsync() => OpenFormAsync(null);

    [RelayCommand]
    private Task EditAsync(Category? category) => category == null ? Task.CompletedTask : OpenFormAsync(category);

    /// <summary>Moves the category in the form back to the top level.</summary>
    [RelayCommand]
    private void ClearParent() => SelectedParent = null;

    private async Task OpenFormAsync(Category? category)
    {
        _editing = category;
        FormName = category?.Name ?? string.Empty;
        // A category cannot be moved under itself or under one of its own subcategories.
        ParentOptions.Clear();
        foreach (var option in Categories.Where(c => category == null || (c.Id != category.Id && !c.PathDisplay.StartsWith(category.PathDisplay + " / ", StringComparison.Ordinal))))
            ParentOptions.Add(option);
        SelectedParent = category?.ParentCategoryId is { } parentId ? ParentOptions.FirstOrDefault(c => c.Id == parentId) : null;

        SizeGroups.Clear();
        if (UsesVariants && _clothing != null)
        {
            var chosen = category == null ? new List<int>() : await _clothing.GetCategorySizeGroupIdsAsync(category.Id);
            foreach (var group in await _clothing.GetSizeGroupsAsync())
                SizeGroups.Add(new SizeGroupChoice(group.Id, group.Name) { IsSelected = chosen.Contains(group.Id) });
        }
        IsFormOpen = true;
    }

    [RelayCommand]
    private void CloseForm()
    {
        IsFormOpen = false;
        _editing = null;
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        try
        {
            Category saved;
            if (_editing == null)
            {
                saved = await _categoryService.CreateAsync(new Category { Name = FormName.Trim(), ParentCategoryId = SelectedParent?.Id });
            }
            else
            {
                // A copy goes to the service, so a refused save leaves the listed category as stored.
                saved = await _categoryService.UpdateAsync(new Category { Id = _editing.Id, Name = FormName.Trim(), ParentCategoryId = SelectedParent?.Id, ImagePath = _editing.ImagePath }) ?? _editing;
            }
            if (UsesVariants && _clothing != null)
                await _clothing.SetCategorySizeGroupsAsync(saved.Id, SizeGroups.Where(g => g.IsSelected).Select(g => g.Id));
            CloseForm();
            LastError = null;
            await LoadAsync();
        }
        catch (Exception ex)
        {
            // The form stays open with what was entered, and the refusal is shown.
            _dialogs?.ShowToast(L("Categories"), ex.Message, NotificationType.Warning);
            Log.Warning(ex, "Saving the category failed");
            LastError = ex.Message;
        }
    }

    /// <summary>The reason the last save or delete was refused.</summary>
    [ObservableProperty] private string? _lastError;

    [RelayCommand]
    private async Task DeleteAsync(Category? category)
    {
        if (category == null) return;
        if (_dialogs != null && !await _dialogs.ShowConfirmationAsync(L("Categories"), string.Format(L("Delete \"{0}\"?"), category.Name)))
            return;
        try
        {
            await _categoryService.DeleteAsync(category.Id);
            LastError = null;
            await LoadAsync();
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(L("Categories"), ex.Message, NotificationType.Warning);
            LastError = ex.Message;
        }
    }
}
