/*
 * Checks that a category's name is present and at most 100 characters long, with each message
 * fetched from the localizer when the validator is built.
 */
using FluentValidation;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators
{
    public class CategoryValidator : AbstractValidator<Category>
    {
        public CategoryValidator(IStringLocalizer localizer)
        {
            RuleFor(c => c.Name)
                .NotEmpty().WithMessage(localizer.Get("Validator_Category_NameRequired"))
                .MaximumLength(100).WithMessage(localizer.Get("Validator_Category_NameTooLong"));
        }
    }
}
