using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Desktop.Services;
using JalneVik.Infrastructure.Services;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel
{
    private async Task LoadCategoriesAsync()
        {
            var allCategories = await categoryService.GetAllAsync();
            // Only active categories are offered. Errors from the category service reach the
            // caller.
            Categories = allCategories.Where(category => category.IsActive)
                .ToList();
    }
}
