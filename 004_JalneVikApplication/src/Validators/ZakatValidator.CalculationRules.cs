/*
 * Defines a zakat calculation input record and a FluentValidation validator that checks its fields
 * against fixed ranges, each rule reporting a localized message.
 */
using FluentValidation;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators;

public record ZakatCalculation(
    decimal TotalWealth,
    decimal NisabAmount,
    decimal ZakatRate,
    string BaseCurrency,
    int Year
);

public class ZakatValidator : AbstractValidator<ZakatCalculation>
{
    private readonly IStringLocalizer _localizer;

    /// <summary>
    /// Fetched from the localizer on each read rather than stored.
    /// </summary>
    public virtual string CurrentCurrency => _localizer.Get("ZakatValidator_Legacy_033");

    public ZakatValidator(IStringLocalizer localizer)
    {
        _localizer = localizer;
        // Message strings are resolved once here, when the validator is built, not at validation
        // time.
        RuleFor(x => x.TotalWealth).GreaterThanOrEqualTo(0).WithMessage(localizer.Get("Validator_Zakat_TotalWealthNegative"));
        RuleFor(x => x.NisabAmount).GreaterThan(0).WithMessage(localizer.Get("Validator_Zakat_NisabAmountZeroOrNegative"));
        // Both bounds are inclusive: 0 and 100 pass, 100.01 fails.
        RuleFor(x => x.ZakatRate).InclusiveBetween(0, 100).WithMessage(localizer.Get("Validator_Zakat_ZakatRateInvalid"));
        RuleFor(x => x.BaseCurrency).NotEmpty().WithMessage(localizer.Get("Validator_Zakat_BaseCurrencyRequired"));
        // Years 1300 and 2100 both pass; 1299 fails.
        RuleFor(x => x.Year).InclusiveBetween(1300, 2100).WithMessage(localizer.Get("Validator_Zakat_YearInvalid"));
    }
}
