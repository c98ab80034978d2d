/*
 * Builds three read-only sales reports from the database over an inclusive date range: a dashboard
 * summary, a per-invoice trend for one customer, and a detailed analytics breakdown by customer,
 * product and return. Each method opens its own short-lived context from _contextFactory and
 * disposes it on return, so the methods share no state and can be called in any order. Revenue is
 * sales minus returns in the same range, and profit is revenue minus item cost, priced as unit
 * cost times quantity.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    /// <summary>
    /// Both bounds are inclusive, so an invoice dated exactly at end is counted; if Date carries a
    /// time of day, an end at midnight leaves out later entries that day.
    /// </summary>
    public async Task<DashboardDto> GetDashboardDataAsync(DateTime start, DateTime end)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var invoices = await context.Invoices.Where(i => i.Date >= start && i.Date <= end).ToListAsync();
        var returns = await context.InvoiceReturns.Where(r => r.Date >= start && r.Date <= end).ToListAsync();
        
        decimal totalSales = invoices.Sum(i => i.Total);
        decimal totalSalesReturns = returns.Sum(r => r.Total);
        decimal totalPurchases = 0;
        decimal estimatedCost = invoices.SelectMany(i => i.Items).Sum(ii => ii.CostPrice * ii.Quantity);
        
        decimal revenue = totalSales - totalSalesReturns;
        decimal netProfit = revenue - estimatedCost;
        // Margin is a percentage of net revenue, e.g. revenue 1000 and profit 250 give 25; when
        // returns equal or exceed sales, revenue is not positive and 0 is reported instead of
        // dividing by zero.
        decimal profitMargin = revenue > 0 ? (netProfit / revenue) * 100 : 0;

        var cashTransactions = await context.CashDrawerTransactions.Where(t => t.Date >= start && t.Date <= end).ToListAsync();
        // This is the net of every transaction's Amount in the range, so signed amounts offset
        // each other.
        decimal cashBalanceChanged = cashTransactions.Sum(t => t.Amount);

        // Products with zero stock are left out, so this counts products running low but not yet
        // out; a product exactly at its threshold is counted.
        var lowStockProductsCount = await context.Products.CountAsync(p => p.StockQuantity <= p.LowStockThreshold && p.StockQuantity > 0);

        // Grouping, summing and ranking run in the database, and only the five product ids with
        // the largest sold quantity come back.
        var topProductsData = await context.InvoiceItems
            .Where(ii => ii.Invoice.Date >= start && ii.Invoice.Date <= end)
            .GroupBy(ii => ii.ProductId)
            .Select(g => new { ProductId = g.Key, Qty = g.Sum(x => x.Quantity) })
            .OrderByDescending(x => x.Qty)
            .Take(5)
            .ToListAsync();

        var topProducts = new List<TopSellingProductDto>();
        foreach(var p in topProductsData)
        {
            // Each id is looked up one at a time, keeping the quantity order; an id with no
            // product row is skipped, so the list can hold fewer than five entries.
            var prod = await context.Products.FindAsync(p.ProductId);
            if (prod != null)
            {
                topProducts.Add(new TopSellingProductDto { ProductName = prod.Name, QuantitySold = p.Qty, Revenue = 0 });
            }
        }

        return new DashboardDto
        {
            TotalSales = revenue,
            TotalPurchases = totalPurchases,
            TotalProfit = netProfit,
            ProfitMargin = profitMargin,
            CashBalanceChanged = cashBalanceChanged,
            InvoicesCount = invoices.Count,
            LowStockProductsCount = lowStockProductsCount,
            TopSellingProducts = topProducts
        };
    }

    /// <summary>
    /// Yields one point per invoice rather than per day, which is why InvoicesCount is fixed at 1;
    /// callers wanting daily totals must group the points themselves.
    /// </summary>
    public async Task<List<SalesTrendPointDto>> GetSalesTrendAsync(int customerId, DateTime start, DateTime end)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var query = context.Invoices.AsNoTracking()
            .Where(i => i.CustomerId == customerId && i.Date >= start && i.Date <= end);
            
        return await query
            .OrderBy(i => i.Date)
            .Select(i => new SalesTrendPointDto 
            {
                Date = i.Date,
                Sales = i.Total,
                Profit = i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity),
                InvoicesCount = 1
            })
            .ToListAsync();
    }

    public async Task<AnalyticsDataDto> GetAnalyticsDataAsync(DateTime start, DateTime end)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        // Customer and Product are loaded up front because segment names and the cost fallback
        // read them after the query has run.
        var invoices = await context.Invoices.AsNoTracking()
            .Include(i => i.Customer)
            .Include(i => i.Items).ThenInclude(ii => ii.Product)
            .Where(i => i.Date >= start && i.Date <= end)
            .ToListAsync();

        var returns = await context.InvoiceReturns.AsNoTracking()
            .Include(r => r.Items)
            .Where(r => r.Date >= start && r.Date <= end)
            .ToListAsync();

        decimal totalRevenue = invoices.Sum(i => i.Total) - returns.Sum(r => r.Total);
        
        // Aggregate total cost from invoice items or fallback to product data if CostPrice is 0
        decimal totalCost = 0;
        foreach (var inv in invoices)
        {
            foreach (var item in inv.Items)
            {
                // E.g. an item with CostPrice 0, product PurchasePrice 12 and quantity 3 adds 36
                // to totalCost.
                decimal cost = item.CostPrice;
                if (cost == 0 && (item.Product != null && item.Product.PurchasePrice > 0))
                    cost = item.Product.PurchasePrice;
                totalCost += cost * (decimal)item.Quantity;
            }
        }

        decimal totalProfit = totalRevenue - totalCost;
        int totalInvoices = invoices.Count;

        // Invoices without a customer fall into one group and are named "Cash Customer" when
        // Customer is null; segment profit uses invoice totals without subtracting returns.
        var customerSegments = invoices
            .GroupBy(i => i.CustomerId)
            .Select(g => new CustomerAnalyticsDto
            {
                CustomerId = g.Key,
                CustomerName = g.First().Customer?.Name ?? "Cash Customer",
                TotalInvoices = g.Count(),
                TotalSales = g.Sum(i => i.Total),
                AverageInvoiceValue = g.Average(i => i.Total),
                Profit = g.Sum(i => i.Total) - g.Sum(i => i.Items.Sum(ii => (ii.CostPrice > 0 ? ii.CostPrice : (ii.Product?.PurchasePrice ?? 0)) * (decimal)ii.Quantity))
            })
            .OrderByDescending(c => c.TotalSales)
            .ToList();

        // The name comes from the first line item of each product group, i.e. the name stored on
        // the item.
        var productReports = invoices
            .SelectMany(i => i.Items)
            .GroupBy(ii => ii.ProductId)
            .Select(g => new ProductReportDto
            {
                ProductId = g.Key,
                ProductName = g.First().ProductName,
                QuantitySold = g.Sum(ii => (decimal)ii.Quantity),
                Revenue = g.Sum(ii => ii.Total),
                Cost = g.Sum(ii => (ii.CostPrice > 0 ? ii.CostPrice : (ii.Product?.PurchasePrice ?? 0)) * (decimal)ii.Quantity),
                Profit = g.Sum(ii => ii.Total) - g.Sum(ii => (ii.CostPrice > 0 ? ii.CostPrice : (ii.Product?.PurchasePrice ?? 0)) * (decimal)ii.Quantity)
            })
            .OrderByDescending(p => p.Revenue)
            .ToList();

        // Reorders the reports already built, so ranking uses the same cost fallback as
        // productReports.
        var topProductsByProfit = productReports
            .OrderByDescending(p => p.Profit)
            .Take(10)
            .ToList();

        // Profit here is the negated margin on returned items: a returned total of 50 at cost 30
        // gives -20.
        var returnTracking = returns
            .SelectMany(r => r.Items)
            .GroupBy(ri => ri.ProductId)
            .Select(g => new ProductReportDto
            {
                ProductId = g.Key,
                ProductName = g.First().ProductName,
                ReturnedQuantity = g.Sum(ri => (decimal)ri.Quantity),
                Revenue = 0, // Returns don't add revenue
                Cost = g.Sum(ri => (ri.CostPrice > 0 ? ri.CostPrice : (ri.Product?.PurchasePrice ?? 0)) * (decimal)ri.Quantity),
                Profit = -(g.Sum(ri => ri.Total) - g.Sum(ri => (ri.CostPrice > 0 ? ri.CostPrice : (ri.Product?.PurchasePrice ?? 0)) * (decimal)ri.Quantity))
            })
            .OrderByDescending(p => p.ReturnedQuantity)
            .ToList();

        return new AnalyticsDataDto
        {
            TotalRevenue = totalRevenue,
            TotalCost = totalCost,
            TotalProfit = totalProfit,
            TotalInvoices = totalInvoices,
            AverageInvoiceValue = totalInvoices > 0 ? totalRevenue / totalInvoices : 0,
            CustomerSegments = customerSegments,
            AllProductReports = productReports,
            TopProductsByProfit = topProductsByProfit,
            ReturnTracking = returnTracking
        };
    }
}
