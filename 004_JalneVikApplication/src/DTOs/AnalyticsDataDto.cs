/*
 * Carries one analytics report as plain data, with AnalyticsDataDto as the root and the smaller
 * row types declared after it filling its lists. No type here computes anything: whatever builds
 * the report sets every value, including the averages, rates and classes. Every list and
 * dictionary property starts as an empty instance, so a consumer can enumerate them even when the
 * producer adds nothing. Money is held as decimal while ratios and percentages are double, so
 * combining the two in C# needs an explicit conversion.
 */
using System;
using System.Collections.Generic;

namespace JalneVik.Application.DTOs
{
    /// <summary>
    /// Root of the report, combining headline totals, stock counts and the per-category,
    /// per-cashier, per-customer and per-supplier breakdowns.
    /// </summary>
    public class AnalyticsDataDto
    {
        // Core Metrics (عالمية)
        public decimal TotalSales { get; set; }
        public decimal TotalProfit { get; set; }
        public int TransactionCount { get; set; }
        /// <summary>
        /// Stored as set, not derived here from TotalSales and TransactionCount, so the producer
        /// must keep the three in step.
        /// </summary>
        public decimal AvgInvoice { get; set; }

        // Additional Metrics
        public decimal NetProfit { get; set; }
        /// <summary>
        /// A double ratio, unlike the decimal money fields around it.
        /// </summary>
        public double StockTurnoverRate { get; set; }
        public int ChurnedCustomerCount { get; set; }
        public List<PeakHourDto> PeakHours { get; set; } = new();
        /// <summary>
        /// Declared nullable but initialised to an empty object, so a consumer may find either null
        /// or a comparison of zeros.
        /// </summary>
        public ComparisonStatsDto? Comparison { get; set; } = new();
        public List<SupplierPerformanceDto> SupplierPerformance { get; set; } = new();

        // New Stock & CLTV Analytics
        public int OutOfStockCount { get; set; }
        /// <summary>
        /// The three stock counts are independent integers; nothing here makes them add up to a
        /// product total.
        /// </summary>
        public int LowStockCount { get; set; }
        public int HealthyStockCount { get; set; }
        public double LoyaltyRetentionPct { get; set; }
        public decimal TotalAdditionalExpenses { get; set; }

        // Charts
        public List<SalesTrendPointDto> SalesTrend { get; set; } = new();
        public List<PaymentMethodDto> PaymentMethods { get; set; } = new();

        // Inventory
        public List<AbcProductDto> AbcProducts { get; set; } = new();

        // Categories
        public List<CategorySalesDto> CategoryPerformance { get; set; } = new();

        // Cashers
        public List<CashierPerformanceDto> CashierPerformance { get; set; } = new();

        // Customers
        public List<CustomerLoyaltyDto> TopCustomers { get; set; } = new();

        // Suppliers
        public List<SupplierAnalyticsDto> SupplierAnalytics { get; set; } = new();
        public List<PricePointDto> PriceHistory { get; set; } = new();
        /// <summary>
        /// Keys are plain strings; Dictionary.Add throws on a duplicate key, while the indexer
        /// overwrites the existing entry.
        /// </summary>
        public Dictionary<string, int> CustomerClassificationCounts { get; set; } = new();
        public Dictionary<string, decimal> CategoryDistribution { get; set; } = new();
        public Dictionary<string, decimal> PriceTypeDistribution { get; set; } = new();
        public List<DeadProductDto> DeadStock { get; set; } = new();
    }

    /// <summary>
    /// A single point in the SalesTrend series, keyed by its Date.
    /// </summary>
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
        public decimal ProfitContribution { get; set; }
        /// <summary>
        /// A product whose class is never assigned reads as "C", the lowest class.
        /// </summary>
        public string Class { get; set; } = "C"; // A, B, C
    }

    public class CategorySalesDto
    {
        public int? CategoryId { get; set; }
        public string Name { get; set; } = "";
        public decimal TotalRevenue { get; set; }
        public decimal TotalQuantity { get; set; }
        public decimal TotalProfit { get; set; }
    }

    public class CashierPerformanceDto
    {
        public string Name { get; set; } = "";
        /// <summary>
        /// Shares its name with the decimal money total on AnalyticsDataDto, but here it is an
        /// integer.
        /// </summary>
        public int TotalSales { get; set; } // Invoice Count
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
        /// A customer left unclassified reads as "New".
        /// </summary>
        public string Classification { get; set; } = "New";
    }

    public class SupplierAnalyticsDto
    {
        public string Name { get; set; } = "";
        public decimal TotalDebt { get; set; }
        public decimal TotalPurchases { get; set; } // Purchase Orders Value
        public decimal PaidAmount { get; set; } // Payment Vouchers
        public int OrderCount { get; set; }
        public int ReceivedOrderCount { get; set; }
        /// <summary>
        /// A whole-number percentage kept beside OrderCount and ReceivedOrderCount rather than
        /// computed from them here.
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
        /// An integer hour bucket; no range is enforced on it here.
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
        /// Growth is a double percentage stored next to the previous-period amount it is measured
        /// against.
        /// </summary>
        public double SalesGrowthPct { get; set; }
        public decimal PreviousPeriodProfit { get; set; }
        public double ProfitGrowthPct { get; set; }
    }

    public class SupplierPerformanceDto
    {
        public string Name { get; set; } = "";
        /// <summary>
        /// Lead time is a double in days, so it can hold fractional days.
        /// </summary>
        public double AvgLeadTimeDays { get; set; }
        public double DeliveryReliabilityPct { get; set; }
    }
}
