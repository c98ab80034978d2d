/*
 * Nests four sealed positional records in ReportingService, visible only within this partial
 * class, each comparing by value across all its fields.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    private sealed record CustomerAccount(int Id, PaymentType PaymentType, decimal Total, decimal Profit, decimal Owed);

    private sealed record DailyProfit(DateTime Date, decimal Profit);

    private sealed record ReportRow(DateTime Date, string UserId, decimal Amount, decimal ProfitEffect);

    /// <summary>
    /// CategoryId and BrandId may be null, while CategoryName and BaseUnitName are non-nullable
    /// strings.
    /// </summary>
    private sealed record ProductInfo(string Name, int? CategoryId, string CategoryName, int? BrandId, string BaseUnitName);
}
