/*
 * Loads all categories from the category service and keeps only those not flagged deleted in
 * _categoryList, dropping the rest.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel
{
    private async Task LoadCategoriesAsync()
        {
            var allCategories = await _categoryService.GetAllAsync();
            _categoryList = allCategories.Where(category => !category.IsDeleted)
                .ToList();
    }
}
