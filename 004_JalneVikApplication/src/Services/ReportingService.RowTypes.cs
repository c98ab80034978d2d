/*
 * Declares private record types nested in ReportingService, which hold rows of profit and product
 * data.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    private sealed partial record InvoiceTotalsRow;

    private sealed record DailyProfitRow(DateTime Date, decimal Profit);

    private sealed record UserProfitEffectRow(DateTime Date, string UserId, decimal Amount, decimal ProfitEffect);

    /// <summary>
    /// CategoryId and BrandId are nullable, so a row can have no category or brand id.
    /// </summary>
    private sealed record ProductInfoRow(string Name, int? CategoryId, string CategoryName, int? BrandId, string BaseUnitName);
}
