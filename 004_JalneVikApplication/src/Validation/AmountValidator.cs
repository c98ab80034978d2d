/*
 * Rounds the amount and the limit to cents and throws a business-rule exception with a localized
 * message when the amount is greater.
 */
using JalneVik.Application.Services;
using JalneVik.Core.Interfaces;

namespace Validation;

internal static class AmountValidator
{
    public static void EnsureNotExceeds(decimal amount, decimal limit, IStringLocalizer localizer)
    {
        // Equal after rounding passes, so 10.004 against a 10.00 limit is accepted, while 10.006
        // rounds to 10.01 and throws.
        if (decimal.Round(amount, 2) > decimal.Round(limit, 2))
        {
            // The message shows the unrounded amount and limit.
            throw new BusinessRuleException(string.Format(localizer.Get(Localization.Messages.bj()), amount.ToString(Localization.Messages.bK()), limit.ToString(Localization.Messages.bK())));
        }
    }
}
