/*
 * Defines an optional start/end date filter, with validators for it and for free-text search
 * strings. A missing date skips every check that involves it.
 */
using FluentValidation;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators;

public class DateRangeFilter
{
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}

public class DateRangeValidator : AbstractValidator<DateRangeFilter>
{
    public DateRangeValidator(IStringLocalizer localizer)
    {
        RuleFor(x => x.StartDate)
            .LessThanOrEqualTo(x => x.EndDate)
            .When(x => x.StartDate.HasValue && x.EndDate.HasValue)
            .WithMessage(localizer.Get("Validation_EndDateAfterStartDate"));

        // The limit is computed once at construction, so a singleton instance keeps one year past
        // that moment, not one year past each validation call.
        RuleFor(x => x.EndDate)
            .LessThanOrEqualTo(DateTime.Now.AddYears(1))
            .When(x => x.EndDate.HasValue)
            .WithMessage(localizer.Get("Validation_EndDateTooFar"));
    }
}

public class SearchFilterValidator : AbstractValidator<string>
{
    public SearchFilterValidator(IStringLocalizer localizer)
    {
        // Caps search text at 50 characters, so a 51-character string fails.
        RuleFor(x => x)
            .MaximumLength(50)
            .WithMessage(localizer.Get("Validation_SearchFilterTooLong"));
    }
}
