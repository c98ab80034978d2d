/*
 * Defines the row view models for categories and subcategories, and the Categories catalog page,
 * which gives the shared managed-catalog base category-specific search rating and filtering. After
 * a new entry is saved, if its first duplicate match names a parent category, the page reopens
 * that parent's add-subcategory form so another subcategory can be entered straight away.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using JalneVik.Desktop.Infrastructure;
using JalneVik.Desktop.Dialogs;
using JalneVik.Desktop.ViewModels.Catalog;
using JalneVik.Desktop.ViewModels.Validators;
using Application.Catalog.Categories;
using Application.Catalog.Products;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

public partial class SubCategoryRowViewModel : CatalogRowViewModel
{
    [ObservableProperty] private string name = string.Empty;
}

public partial class CategoryRowViewModel : CatalogRowViewModel
{
    public bool IsParentMarker { get; init; }
    [ObservableProperty] private string name = string.Empty;
    /// <summary>
    /// A null list is treated as having no subcategories, so the filter below never matches on it.
    /// </summary>
    public List<SubCategoryDto>? SubCategories { get; set; }
}

public partial class CategoriesViewModel : ManagedCatalogViewModel<CategoryRowViewModel>
{
    public CategoriesViewModel(
        CatalogSearchService search,
        CatalogResultViewService resultView,
        IErrorService errors)
        : base(
            search,
            resultView,
            errors,
            pageTitle: "Categories",
            subtitle: "Manage product categories and subcategories.",
            basicRating: r => r is CategoryRating and (CategoryRating.Exact or CategoryRating.StartsWith or CategoryRating.Contains or CategoryRating.SubCatExact or CategoryRating.SubCatStartsWith or CategoryRating.SubCatContains),
            rateFunc: (item, sort) => CategoryRating.Rate(item, sort),
            matchesFilter: (item, key) => item.SubCategories?.Any(s => s.Name?.Contains(key, StringComparison.OrdinalIgnoreCase) == true) == true)
    {
        AfterSave = async () =>
        {
            // A non-null EditingId means an existing item was saved, and the follow-up only
            // applies to newly added entries.
            if (EditingId != null) return;
            var draft = DuplicateMatches.FirstOrDefault();
            // Continues only when there is a first duplicate match and it carries a ParentId.
            if (draft is not { ParentId: not null }) return;
            var parentRow = Items.FirstOrDefault(i => i.Id == draft.ParentId);
            // The parent must be among the currently loaded Items, or nothing is reopened.
            if (parentRow == null) return;
            // The parent is expanded and its children are loaded before the add form is opened and
            // cleared, so the new subcategory form appears under a populated parent.
            parentRow.IsExpanded = true;
            parentRow.EnsureChildrenLoaded();
            parentRow.IsAddingSubCategory = true;
            parentRow.ClearAddDialog();
            EditingId = null;
            await Task.CompletedTask;
        };
    }
}
