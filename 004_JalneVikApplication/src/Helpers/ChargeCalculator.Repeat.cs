/*
 * Turns a charge type into a concrete amount, then into a signed profit change; callers pass
 * Amount's result to ProfitEffect.
 */
using System;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Helpers
{
    /// <summary>
    /// Computes a charge's own amount and its effect on a sale's profit.
    /// </summary>
    public static class ChargeCalculator
    {
        public static decimal Amount(ChargeType type, decimal baseValue, decimal askedAmount, bool roundWhole)
        {
            // Percentage takes that share of baseValue: 200 at 15 gives 30; modes other than Fixed
            // use askedAmount.
            var raw = type.Mode switch
            {
                ChargeAmountMode.Fixed => type.Value,
                ChargeAmountMode.Percentage => baseValue * type.Value / 100m,
                _ => askedAmount,
            };

            raw = Math.Max(0m, raw);
            // Negatives clamp to zero first; whole rounding turns 2.5 into 3, otherwise two
            // decimals, midpoints away from zero.
            return roundWhole
                ? Math.Round(raw, 0, MidpointRounding.AwayFromZero)
                : Math.Round(raw, 2, MidpointRounding.AwayFromZero);
        }

        public static decimal ProfitEffect(ChargeType type, decimal amount)
            => type.ProfitEffect switch
            {
                ChargeProfitEffect.Add => amount,
                ChargeProfitEffect.Subtract => -amount,
                _ => 0m,
            };
    }
}
