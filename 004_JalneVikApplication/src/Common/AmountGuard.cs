/*
 * Rejects an amount above a limit by throwing a localized business-rule error.
 */
#nullable disable
using System;
using JalneVik.Application.Services;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Common;

internal static class AmountGuard
{
    public static void EnsureNotExceeding(decimal amount, decimal limit, IStringLocalizer localizer)
    {
        // Both round to two places first, so 10.004 against 10.00 passes.
        if (Math.Round(amount, 2) > Math.Round(limit, 2))
        {
            throw new BusinessRuleException(string.Format(localizer.Get(oa.ud.bJ()), amount.ToString(oa.ud.bj()), limit.ToString(oa.ud.bj())));
        }
    }
}
