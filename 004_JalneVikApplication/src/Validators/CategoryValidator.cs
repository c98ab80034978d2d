/*
 * Rejects a category whose name is null, empty, whitespace or longer than 100 characters, using
 * localized messages read once at construction.
 */
using FluentValidation;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators;

public class CategoryValidator : AbstractValidator<Category>
{
    public CategoryValidator(IStringLocalizer localizer)
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage(localizer.Get("Validation_CategoryNameRequired"))
            .MaximumLength(100).WithMessage(localizer.Get("Validation_CategoryNameTooLong"));
    }
}
