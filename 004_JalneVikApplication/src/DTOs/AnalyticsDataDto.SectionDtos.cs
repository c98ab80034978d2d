/*
 * Plain data containers for one analytics result, with no logic of their own. AnalyticsDataDto
 * holds scalar totals and counts, lists and dictionaries of the smaller row types declared below,
 * and one nested ComparisonStatsDto. Every list, dictionary and nested object starts as an empty
 * instance. Every string property starts as an empty string or a fixed default, so a freshly built
 * result can be read or bound without null checks.
 */
using System;
using System.Collections.Generic;

namespace JalneVik.Application.DTOs;

public class AnalyticsDataDto
{
    public decimal TotalSales { get; set; }
    public decimal TotalProfit { get; set; }
    public int TransactionCount { get; set; }
    public decimal AvgInvoice { get; set; }
    public decimal NetProfit { get; set; }
    /// <summary>
    /// Typed double, like the percentage fields, while the money totals around it use decimal.
    /// </summary>
    public double StockTurnoverRate { get; set; }
    public int ChurnedCustomerCount { get; set; }
    public int OutOfStockCount { get; set; }
    public int LowStockCount { get; set; }
    public int HealthyStockCount { get; set; }
    public double LoyaltyRetentionPct { get; set; }
    public decimal TotalAdditionalExpenses { get; set; }

    public List<SalesTrendPointDto> SalesTrend { get; set; } = new();
    public List<PaymentMethodDto> PaymentMethods { get; set; } = new();
    public List<AbcProductDto> AbcProducts { get; set; } = new();
    public List<CategorySalesDto> CategoryPerformance { get; set; } = new();
    public List<CashierPerformanceDto> CashierPerformance { get; set; } = new();
    public List<CustomerLoyaltyDto> TopCustomers { get; set; } = new();
    public List<SupplierAnalyticsDto> SupplierAnalytics { get; set; } = new();
    public List<PricePointDto> PriceHistory { get; set; } = new();
    /// <summary>
    /// The string keys are free text with no enum behind them, so readers must match the exact
    /// labels the producer wrote.
    /// </summary>
    public Dictionary<string, int> CustomerClassificationCounts { get; set; } = new();
    public Dictionary<string, decimal> CategoryDistribution { get; set; } = new();
    public Dictionary<string, decimal> PriceTypeDistribution { get; set; } = new();
    public List<DeadProductDto> DeadStock { get; set; } = new();
    public List<PeakHourDto> PeakHours { get; set; } = new();

    /// <summary>
    /// Created eagerly, so when no previous-period figures are filled in, Comparison is a
    /// zero-filled object rather than null.
    /// </summary>
    public ComparisonStatsDto Comparison { get; set; } = new();
    public List<SupplierPerformanceDto> SupplierPerformance { get; set; } = new();
}

public class SalesTrendPointDto
{
    public DateTime Date { get; set; }
    public decimal Sales { get; set; }
    public decimal Profit { get; set; }
    public decimal Returns { get; set; }
    public int InvoicesCount { get; set; }
    public decimal AdditionalExpenses { get; set; }
}

public class PaymentMethodDto
{
    public string Method { get; set; } = "";
    public decimal Amount { get; set; }
    public double Percentage { get; set; }
}

public class AbcProductDto
{
    public string Name { get; set; } = "";
    public string Category { get; set; } = "";
    /// <summary>
    /// Defaults to "A" rather than empty, so a row whose class is never assigned reads as class A.
    /// </summary>
    public string Class { get; set; } = "A"; // A, B, C
    public decimal ProfitContribution { get; set; }
}

public class CategorySalesDto
{
    public string Name { get; set; } = "";
    /// <summary>
    /// Nullable, so a category row can exist without an id.
    /// </summary>
    public int? CategoryId { get; set; }
    public decimal TotalRevenue { get; set; }
    public decimal TotalQuantity { get; set; }
    public decimal TotalProfit { get; set; }
}

public class CashierPerformanceDto
{
    public string Name { get; set; } = "";
    public int TotalSales { get; set; }
    public decimal TotalRevenue { get; set; }
    public int TotalReturns { get; set; }
    public decimal ReturnAmount { get; set; }
}

public class CustomerLoyaltyDto
{
    public string Name { get; set; } = "";
    public int Visits { get; set; }
    public decimal TotalSpent { get; set; }
    public decimal TotalProfit { get; set; }
    public int LoyaltyPoints { get; set; }
    /// <summary>
    /// Defaults to "Stable", so a customer whose classification is never assigned reads as that
    /// label.
    /// </summary>
    public string Classification { get; set; } = "Stable";
}

public class SupplierAnalyticsDto
{
    public string Name { get; set; } = "";
    public decimal TotalDebt { get; set; }
    public decimal TotalPurchases { get; set; }
    public decimal PaidAmount { get; set; }
    public int OrderCount { get; set; }

    // Delivery Reliability Tracking
    public int ReceivedOrderCount { get; set; }
    /// <summary>
    /// A whole-number percent, unlike the double DeliveryReliabilityPct in SupplierPerformanceDto,
    /// so the two reliability figures differ in precision.
    /// </summary>
    public int DeliveryRatePercent { get; set; }
}

public class PricePointDto
{
    public DateTime Date { get; set; }
    public decimal BuyPrice { get; set; }
    public decimal SellPrice { get; set; }
}

public class DeadProductDto
{
    public string Name { get; set; } = "";
    public int DaysSinceLastSale { get; set; }
    public decimal StockValue { get; set; }
}

public class PeakHourDto
{
    /// <summary>
    /// A plain int with no range check here; any value the producer sets is kept.
    /// </summary>
    public int Hour { get; set; }
    public decimal TotalSales { get; set; }
    public decimal CashSales { get; set; }
    public decimal DebtSales { get; set; }
    public decimal ReturnSales { get; set; }
}

public class ComparisonStatsDto
{
    public decimal PreviousPeriodSales { get; set; }
    /// <summary>
    /// Growth percentages are double while the previous-period amounts beside them are decimal.
    /// </summary>
    public double SalesGrowthPct { get; set; }
    public decimal PreviousPeriodProfit { get; set; }
    public double ProfitGrowthPct { get; set; }
}

public class SupplierPerformanceDto
{
    public string Name { get; set; } = "";
    public double AvgLeadTimeDays { get; set; }
    public double DeliveryReliabilityPct { get; set; }
}
