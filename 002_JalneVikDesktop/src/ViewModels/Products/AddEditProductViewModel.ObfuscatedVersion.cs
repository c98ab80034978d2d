/*
 * Helpers for the product editor: a property-change handler that makes the save command re-check
 * whether it can run, a check that a size appears in every group held in lhj, and a formatter that
 * builds subtitle text from an optional amount.
 */
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.DTOs.Invoice;
using JalneVik.Application.Interfaces;
using FluentValidation;
using JalneVik.Application.Validation;
using JalneVik.Desktop.Abstractions;
using JalneVik.Desktop.Services.Notifications;
using JalneVik.Desktop.Services.Printing;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Services.Navigation;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.Services.Dialogs;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class AddEditProductViewModel : ViewModelBase
{
    private void OnVariants_CollectionChanged(object? s, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Makes bound controls query the save command's can-execute state again.
        SaveCommand.NotifyCanExecuteChanged();
    }

    private bool ValidateSizes(ProductSize s)
    {
        // Returns true when lhj is empty; with two groups where one lacks s.Id, it returns false.
        var groupsInProduct = lhj.All(g => g.Sizes.Any(x => x.Id == s.Id));
        return groupsInProduct;
    }

    private static string FillSubtitleOr(decimal? amountOpt, ref string format)
    {
        // A null amount returns an empty string, and format is never used.
        if (amountOpt is null) return string.Empty;
        // Invariant grouping with no decimals, so 1234567m becomes "1,234,567", which is inserted
        // at format's {0}.
        return string.Format(format, amountOpt.Value.ToString("N0", System.Globalization.CultureInfo.InvariantCulture));
    }
}
