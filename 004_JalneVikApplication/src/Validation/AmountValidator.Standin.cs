/*
 * Stand-in for Validation/AmountValidator.cs, which words its message through hidden strings and
 * stays out of the build. The rule is kept as written there (the amount and the limit rounded to
 * cents; equal passes); the refusal is worded with the debt service's own key for an amount over
 * the balance ("debt.exceedsBalance", the limit as 0.00), as DebtService.PayOutCreditAsync words it.
 */
using JalneVik.Application.Services;
using JalneVik.Core.Interfaces;

namespace Validation;

internal static class AmountValidator
{
    public static void EnsureNotExceeds(decimal amount, decimal limit, IStringLocalizer localizer)
    {
        if (decimal.Round(amount, 2) > decimal.Round(limit, 2))
            throw new BusinessRuleException(string.Format(localizer.Get("debt.exceedsBalance"), limit.ToString("0.00")));
    }
}
