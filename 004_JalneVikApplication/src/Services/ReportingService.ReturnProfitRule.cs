/*
 * Reads both credit profit settings in one read-only query and passes their stored values to
 * ReturnProfit.MarginRuleFrom, which builds the rule's optional date.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Helpers;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services
{
    public partial class ReportingService : IReportingService
    {
        private async Task<DateTime?> LoadCreditProfitRuleAsync(JalneVikDbContext db)
        {
            var rpKeys = new[] { ReturnProfit.Keys.MerchantReturnCreditMaxAmount, ReturnProfit.Keys.SupplierReturnProfitReferenceAmount };
            // ToDictionaryAsync throws if two rows share a key, so each setting key must be stored
            // at most once.
            var rp = await db.Settings.AsNoTracking()
                .Where(s => rpKeys.Contains(s.Key))
                .ToDictionaryAsync(s => s.Key, s => s.Value);
            // A setting with no row is passed as the default of its value type.
            return ReturnProfit.MarginRuleFrom(
                rp.GetValueOrDefault(ReturnProfit.Keys.MerchantReturnCreditMaxAmount),
                rp.GetValueOrDefault(ReturnProfit.Keys.SupplierReturnProfitReferenceAmount));
        }
    }
}
