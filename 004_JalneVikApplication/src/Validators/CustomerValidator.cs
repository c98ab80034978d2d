/*
 * Validates customers whose fields are all optional: the name has only a length cap, phone and
 * email formats are checked only when filled in, and debt must be non-negative only while Id is 0.
 */
using FluentValidation;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators;

public class CustomerValidator : AbstractValidator<Customer>
{
    public CustomerValidator(IStringLocalizer localizer)
    {
        RuleFor(x => x.Name)
            .MaximumLength(100).WithMessage(localizer.Get("Validation_CustomerNameTooLong"));

        // Allows an optional leading plus, then 7 to 20 digits, spaces, hyphens or parentheses, so
        // "+12 345-6789" passes and "12-34" fails as too short.
        RuleFor(x => x.Phone)
            .Matches(@"^[+]?[\d\s\-()]{7,20}$")
            .When(x => !string.IsNullOrWhiteSpace(x.Phone))
            .WithMessage(localizer.Get("Validation_CustomerPhoneInvalid"));

        RuleFor(x => x.Email)
            .EmailAddress()
            .When(x => !string.IsNullOrEmpty(x.Email))
            .WithMessage(localizer.Get("Validation_CustomerEmailInvalid"));

        RuleFor(x => x.TotalDebt)
            .GreaterThanOrEqualTo(0)
            .When(x => x.Id == 0)
            .WithMessage(localizer.Get("Validation_CustomerOpeningDebtNonNegative"));
    }
}
