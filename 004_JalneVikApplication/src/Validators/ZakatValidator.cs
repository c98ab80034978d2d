using FluentValidation;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Validators;

/// <summary>
/// ZakatRate is a percentage from 0 to 100, so 2.5 means 2.5%, not 0.025.
/// </summary>
public record ZakatCalculation(decimal TotalWealth, decimal NisabAmount, decimal ZakatRate, string BaseCurrency, int Year);

/// <summary>
/// Every rule runs, so one calculation can report several errors at once.
/// </summary>
public class ZakatValidator : AbstractValidator<ZakatCalculation>
{
    private readonly IStringLocalizer _localizer;

    public ZakatValidator(IStringLocalizer localizer)
    {
        _localizer = localizer;

        // Rule: Total wealth can't be negative
        RuleFor(x => x.TotalWealth).GreaterThanOrEqualTo(0).WithMessage(localizer.Get(Resources.Zakat_TotalWealth_Negative));

        // Rule: Nisab base must be valid
        RuleFor(x => x.NisabAmount).GreaterThan(0).WithMessage(localizer.Get(Resources.Zakat_Nisab_Invalid));

        // Rule: Zakat Percentage can't exceed 100%
        RuleFor(x => x.ZakatRate).InclusiveBetween(0, 100).WithMessage(localizer.Get(Resources.Zakat_Rate_Invalid));

        // Rule: Currency must be specified
        RuleFor(x => x.BaseCurrency).NotEmpty().WithMessage(localizer.Get(Resources.Zakat_Currency_Invalid));

        // Rule: Year must be realistic (1300 to 2100)
        RuleFor(x => x.Year).InclusiveBetween(1300, 2100).WithMessage(localizer.Get(Resources.Zakat_Year_Invalid));
    }

    /// <summary>
    /// Returns the localized currency-not-set message text, not a currency code.
    /// </summary>
    public virtual string CurrentCurrency => _localizer.Get(Resources.Zakat_Error_Currency_NotSet);
}
