/*
 * Works out a charge's amount from its type's mode and tells how that amount moves profit.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Helpers
{
    public static class ChargeCalculator
    {
        public static decimal Amount(ChargeType type, decimal baseValue, decimal askedAmount, bool roundWhole)
        {
            // Percentage takes a share of baseValue, so 10% of 245 gives 24.5; any mode other than
            // Fixed or Percentage uses askedAmount.
            var raw = type.Mode switch
            {
                Core.Entities.ChargeAmountMode.Fixed => type.Value,
                Core.Entities.ChargeAmountMode.Percentage => baseValue * type.Value / 100m,
                _ => askedAmount
            };
            raw = Math.Max(0, raw);
            // Midpoints round away from zero, so 24.5 becomes 25 when roundWhole is set.
            return roundWhole ? Math.Round(raw, 0, MidpointRounding.AwayFromZero) : Math.Round(raw, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Reduces negates the amount, and any other effect yields zero.
        /// </summary>
        public static decimal ProfitEffect(ChargeType type, decimal amount) => type.ProfitEffect switch
        {
            Core.Entities.ChargeProfitEffect.Adds => amount,
            Core.Entities.ChargeProfitEffect.Reduces => -amount,
            _ => 0m
        };
    }
}
