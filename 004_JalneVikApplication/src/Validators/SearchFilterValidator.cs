/*
 * Limits search text to 50 characters. A 51-character string fails, and a null string passes
 * because FluentValidation length rules skip null.
 */
using FluentValidation;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators
{
    public class SearchFilterValidator : AbstractValidator<string>
    {
        public SearchFilterValidator(IStringLocalizer localizer)
        {
            RuleFor(x => x)
                .MaximumLength(50).WithMessage(localizer.Get("Validator_Filter_SearchTextTooLong"));
        }
    }
}
