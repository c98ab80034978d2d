/*
 * Builds the reporting figures for a sales and inventory system: dashboard totals, sales lists and
 * trends, hourly and weekday activity, payment mixes, customer loyalty, unsold stock, supplier
 * figures and a period comparison. A separate routine also wipes every table's data from either a
 * PostgreSQL or a SQLite store. Each call gets its own database context from the injected factory
 * and disposes it before returning, so calls share no state beyond the factory and the localizer.
 * Most methods first narrow rows by date at the database, often stretching the end date to its
 * last tick. They then aggregate in memory, and several fill 24 hourly slots from grouped sales,
 * returns and expenses.
 */
using JalneVik.Core.Interfaces;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services
{
    public partial class ReportingService : IReportingService
    {
        /// <summary>
        /// Used only to supply fallback text for rows whose customer or unit is missing.
        /// </summary>
        private readonly IStringLocalizer _localizer;
        /// <summary>
        /// Every method creates a fresh context from this factory and disposes it at the end of the
        /// call, so no single context is used by two calls at once.
        /// </summary>
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;

        /// <summary>
        /// Stores both dependencies as given; nothing is validated here.
        /// </summary>
        public ReportingService(IDbContextFactory<JalneVikDbContext> contextFactory, IStringLocalizer localizer)
        {
            _localizer = localizer;
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Runs a chain of awaited queries one after another on a single context, because one
        /// DbContext cannot run operations in parallel. Totals are summed at the database. Profit,
        /// payment splits and hourly figures come from invoice lists loaded with their items and
        /// processed in memory.
        /// </summary>
        public async Task<DashboardDto> GetDashboardStatsAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // The local calendar midnight is expressed in UTC, and it is the lower bound of every
            // "today" window below. Each window has only a lower bound.
            var today = DateTime.Today.ToUniversalTime();
            var monthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).ToUniversalTime();
            // The week starts seven days before today's midnight, so it spans the seven previous
            // days plus today. Calling ToUniversalTime on a value that is already UTC leaves it
            // unchanged.
            var weekStart = today.AddDays(-7).ToUniversalTime();
            var yearStart = new DateTime(DateTime.Today.Year, 1, 1).ToUniversalTime();
            
            // The sum is cast to a nullable decimal, so an empty match yields null, which the ??
            // operator turns into 0.
            var totalSalesToday = await context.Invoices.AsNoTracking()
                .Where(i => i.Date >= today && !i.IsDeleted)
                .SumAsync(i => (decimal?)i.Total) ?? 0m;

            var totalSalesMonth = await context.Invoices.AsNoTracking()
                .Where(i => i.Date >= monthStart && !i.IsDeleted)
                .SumAsync(i => (decimal?)i.Total) ?? 0m;

            var totalSalesWeek = await context.Invoices.AsNoTracking()
                .Where(i => i.Date >= weekStart && !i.IsDeleted)
                .SumAsync(i => (decimal?)i.Total) ?? 0m;

            var totalSalesYear = await context.Invoices.AsNoTracking()
                .Where(i => i.Date >= yearStart && !i.IsDeleted)
                .SumAsync(i => (decimal?)i.Total) ?? 0m;

            // A null stock quantity counts as 0, so a product with no stock value and a minimum
            // level of 5 is counted as low. Services are excluded because they hold no stock.
            var lowStockCount = await context.Products.AsNoTracking()
                .CountAsync(p => p.StockQuantity.GetValueOrDefault() <= p.MinStockLevel && p.IsService == false);

            var productCount = await context.Products.AsNoTracking()
                .CountAsync(p => p.IsService == false);

            var customerCount = await context.Customers.AsNoTracking().CountAsync();

            var cashBalance = await context.CashDrawerTransactions.AsNoTracking()
                .Where(t => t.Date >= today)
                .SumAsync(t => (decimal?)t.Amount) ?? 0m;

            // Takes the ten invoices with the latest Date, newest first, with their items
            // included.
            var recentInvoices = await context.Invoices.AsNoTracking()
                .Include(i => i.Items)
                .OrderByDescending(i => i.Date)
                .Take(10)
                .ToListAsync();

            // The four invoice lists cover the same windows as the sums above. They are loaded
            // with items because profit needs each item's cost, and that is computed in memory.
            var invoicesToday = await context.Invoices.AsNoTracking()
                .Include(i => i.Items)
                .Where(i => i.Date >= today && !i.IsDeleted)
                .ToListAsync();
            
            var invoicesMonth = await context.Invoices.AsNoTracking()
                .Include(i => i.Items)
                .Where(i => i.Date >= monthStart && !i.IsDeleted)
                .ToListAsync();

            var invoicesWeek = await context.Invoices.AsNoTracking()
                .Include(i => i.Items)
                .Where(i => i.Date >= weekStart && !i.IsDeleted)
                .ToListAsync();

            var invoicesYear = await context.Invoices.AsNoTracking()
                .Include(i => i.Items)
                .Where(i => i.Date >= yearStart && !i.IsDeleted)
                .ToListAsync();

            // Cash sales count only invoices that are Paid, and card sales count card invoices of
            // any status. Deferred sales add the full Total of unpaid or partly paid invoices, not
            // the amount still open.
            var cashSalesToday = invoicesToday.Where(i => i.PaymentType == PaymentType.Cash && i.Status == InvoiceStatus.Paid).Sum(i => i.Total);
            var cardSalesToday = invoicesToday.Where(i => i.PaymentType == PaymentType.Card).Sum(i => i.Total);
            var deferredSalesToday = invoicesToday.Where(i => i.Status == InvoiceStatus.Unpaid || i.Status == InvoiceStatus.Partial).Sum(i => i.Total);

            // Invoices that are not returned always count. A returned invoice counts only while
            // its RemainingAmount is positive and differs from its Total. With a Total of 100, a
            // RemainingAmount of 40 is kept, while 0 or 100 is dropped. Profit per invoice is
            // Total minus the sum of cost times quantity. For example, 100 minus 2 × 30 gives 40.
            var totalProfitToday = invoicesToday
                .Where(i => !i.IsReturned || (i.RemainingAmount != i.Total && i.RemainingAmount > 0))
                .Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity));

            var totalProfitWeek = invoicesWeek
                .Where(i => !i.IsReturned || (i.RemainingAmount != i.Total && i.RemainingAmount > 0))
                .Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity));

            var totalProfitMonth = invoicesMonth
                .Where(i => !i.IsReturned || (i.RemainingAmount != i.Total && i.RemainingAmount > 0))
                .Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity));

            var totalProfitYear = invoicesYear
                .Where(i => !i.IsReturned || (i.RemainingAmount != i.Total && i.RemainingAmount > 0))
                .Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity));

            // Receives exactly 24 entries, one per local hour, including hours with no activity.
            var salesByHourToday = new List<HourlySalesDto>();
            
            // 1. Sales
            var salesTodayByHour = invoicesToday
                .GroupBy(x => x.Date.ToLocalTime().Hour)
                .Select(g => new { Hour = g.Key, Amount = g.Sum(x => x.Total) })
                .ToList();

            // 2. Expenses
            var expensesTodayByHour = await context.CashDrawerTransactions.AsNoTracking()
                .Where(t => t.Date >= today && t.Type == TransactionType.Expense)
                .Select(t => new { Hour = t.Date.ToLocalTime().Hour, Amount = t.Amount })
                .ToListAsync();
            var expensesGroupedToday = expensesTodayByHour.GroupBy(x => x.Hour)
                .Select(g => new { Hour = g.Key, Amount = g.Sum(x => Math.Abs(x.Amount)) })
                .ToList();

            // Hours missing from both groupings get zeros. For example, hour 14 with 500 in sales
            // and 120 in expenses gives Sales 500 and Net 380.
            for (int h = 0; h < 24; h++)
            {
                var sales = salesTodayByHour.FirstOrDefault(x => x.Hour == h)?.Amount ?? 0;
                var expenses = expensesGroupedToday.FirstOrDefault(x => x.Hour == h)?.Amount ?? 0;
                salesByHourToday.Add(new HourlySalesDto { Hour = h, Sales = sales, Net = sales - expenses });
            }

            // Holds only hours of the past week that had sales or returns, so it can have fewer
            // than 24 entries.
            var peakHoursWeek = new List<PeakHourDto>();
            
            // 1. Sales
            var salesWeekByHour = invoicesWeek
                .GroupBy(i => i.Date.ToLocalTime().Hour)
                .Select(g => new { Hour = g.Key, Sales = g.Sum(i => i.Total), Profit = g.Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity)) })
                .ToList();

            // 2. Returns
            var returnsRawWeek = await context.InvoiceReturns.AsNoTracking()
                .Where(r => r.ReturnDate >= weekStart)
                .Select(r => new { Hour = r.ReturnDate.ToLocalTime().Hour, Amount = r.Amount })
                .ToListAsync();

            var returnsWeekByHour = returnsRawWeek.GroupBy(r => r.Hour)
                .Select(g => new { Hour = g.Key, Returns = g.Sum(r => r.Amount) })
                .ToList();

            // A slot is added when the hour has a sales group or positive returns. TotalRevenue is
            // sales minus returns, so 800 in sales and 50 in returns gives 750. Expenses play no
            // part in this weekly list.
            for (int h = 0; h < 24; h++)
            {
                var salesData = salesWeekByHour.FirstOrDefault(x => x.Hour == h);
                var returns = returnsWeekByHour.FirstOrDefault(x => x.Hour == h)?.Returns ?? 0;
                
                if (salesData != null || returns > 0)
                {
                    peakHoursWeek.Add(new PeakHourDto { 
                        Hour = h, 
                        TransactionCount = salesData?.Sales ?? 0, 
                        TotalRevenue = (salesData?.Sales ?? 0) - returns,
                        TotalProfit = (salesData?.Profit ?? 0)
                    });
                }
            }

            // CashBalance is the sum of CurrentBalance over drawers whose status is Open. When no
            // drawer is open, the null sum becomes 0.
            return new DashboardDto
            {
                TotalSalesToday = totalSalesToday,
                TotalSalesWeek = totalSalesWeek,
                TotalSalesMonth = totalSalesMonth,
                TotalSalesYear = totalSalesYear,
                TotalProfitToday = totalProfitToday,
                TotalProfitWeek = totalProfitWeek,
                TotalProfitMonth = totalProfitMonth,
                TotalProfitYear = totalProfitYear,
                LowStockCount = lowStockCount,
                ProductCount = productCount,
                CustomerCount = customerCount,
                CashBalance = await context.CashDrawers.AsNoTracking()
                    .Where(d => d.Status == DrawerStatus.Open)
                    .SumAsync(d => (decimal?)d.CurrentBalance) ?? 0m,
                CashSalesToday = cashSalesToday,
                CardSalesToday = cardSalesToday,
                DeferredSalesToday = deferredSalesToday,
                RecentInvoices = recentInvoices,
                SalesByHourToday = salesByHourToday,
                PeakHoursWeek = peakHoursWeek
            };
        }

        /// <summary>
        /// Returns one row per invoice in the day range, newest first. With includeDeleted false
        /// the rows are only non-deleted invoices, and with true they are only soft-deleted ones.
        /// </summary>
        public async Task<List<SalesReportDto>> GetSalesByDateRangeAsync(DateTime start, DateTime end, bool includeDeleted = false)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // The end is stretched to the last tick of its day. An end at 15:30 becomes
            // 23:59:59.9999999 on that same day, so the whole end day is included. The start is
            // cut back to midnight.
            var endDate = end.Date.AddDays(1).AddTicks(-1);
            var startDate = start.Date;

            var query = context.Invoices.AsNoTracking()
                .Include(i => i.Customer)
                .Where(i => i.Date >= startDate && i.Date <= endDate)
                .OrderByDescending(i => i.Date);
            
            // The filter is added after OrderByDescending, and the composed query still returns
            // rows in that order.
            var filteredQuery = includeDeleted ? query.Where(i => i.IsDeleted) : query.Where(i => !i.IsDeleted);

            return await filteredQuery
                .Select(i => new SalesReportDto
                {
                    InvoiceId = i.Id,
                    InvoiceNumber = i.InvoiceNumber,
                    Date = i.Date,
                    CustomerName = i.Customer != null ? i.Customer.Name : _localizer.Get("SalesReportDto_Legacy_017"),
                    TotalAmount = i.Total,
                    PaymentType = i.PaymentType,
                    Status = i.Status,
                    IsDeleted = i.IsDeleted,
                    DeletedAt = i.DeletedAt,
                    DeletedReason = i.DeletedReason
                })
                .ToListAsync();
        }

        /// <summary>
        /// Collects several dashboards' worth of analytics over the day range. The pieces are
        /// unsold stock, hourly sales, returns and expenses, a one-day summary anchored on the end
        /// date, and supplier debt.
        /// </summary>
        public async Task<AnalyticsDataDto> GetAnalyticsDataAsync(DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            
            var endDate = end.Date.AddDays(1).AddTicks(-1);
            var startDate = start.Date;

            // Dead Products Calculation
            const int DEAD_PRODUCT_DAYS = 90;
            // The cutoff is local midnight 90 days ago, in UTC. Products created after it are
            // never treated as dead.
            var deadDate = DateTime.Today.AddDays(-DEAD_PRODUCT_DAYS).ToUniversalTime();
            // The distinct ids of products sold on non-deleted invoices between the cutoff and now
            // are pulled into memory. The next query turns them into an IN list.
            var soldProductIds = await context.InvoiceItems
                .AsNoTracking()
                .Where(ii => ii.Invoice != null && ii.Invoice.Date >= deadDate && !ii.Invoice.IsDeleted && ii.Invoice.Date <= DateTime.UtcNow)
                .Select(ii => ii.ProductId)
                .Distinct()
                .ToListAsync();
            
            // A product is dead when it is not a service, has stock above 0 (a null stock fails
            // this test), existed before the cutoff and has no sale since. StockValue is stock
            // times purchase price, so 12 units at 5 give 60. DaysSinceLastSale is always the
            // fixed 90.
            var deadProducts = await context.Products.AsNoTracking()
                .Where(p => 
                    p.IsService == false && 
                    p.StockQuantity > 0 && 
                    p.CreatedAt <= deadDate && 
                    !soldProductIds.Contains(p.Id))
                .Select(p => new DeadProductDto
                {
                    Name = p.Name,
                    DaysSinceLastSale = DEAD_PRODUCT_DAYS, // Approximation
                    StockValue = ((decimal?)p.StockQuantity ?? 0m) * p.PurchasePrice
                })
                .ToListAsync();

            // SalesByHour for Peak Hours
            var salesByHourRaw = await context.Invoices.AsNoTracking()
                .Where(i => i.Date >= startDate && i.Date <= endDate && !i.IsDeleted)
                .Select(i => new { Hour = i.Date.ToLocalTime().Hour, Total = i.Total, Profit = i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity) })
                .ToListAsync();

            var salesByHour = salesByHourRaw.GroupBy(x => x.Hour)
                .Select(g => new { Hour = g.Key, Amount = g.Sum(x => x.Total), Profit = g.Sum(x => x.Profit) })
                .ToList();

            var returnsByHourRaw = await context.InvoiceReturns.AsNoTracking()
                .Where(r => r.ReturnDate >= startDate && r.ReturnDate <= endDate)
                .Select(r => new { Hour = r.ReturnDate.ToLocalTime().Hour, Amount = r.Amount })
                .ToListAsync();
            var returnsByHour = returnsByHourRaw.GroupBy(x => x.Hour)
                .Select(g => new { Hour = g.Key, Amount = g.Sum(x => x.Amount) })
                .ToList();

            var expensesByHourRaw = await context.CashDrawerTransactions.AsNoTracking()
                .Where(t => t.Date >= startDate && t.Date <= endDate && t.Type == TransactionType.Expense)
                .Select(t => new { Hour = t.Date.ToLocalTime().Hour, Amount = t.Amount })
                .ToListAsync();
            var expensesByHour = expensesByHourRaw.GroupBy(x => x.Hour)
                .Select(g => new { Hour = g.Key, Amount = g.Sum(x => Math.Abs(x.Amount)) })
                .ToList();

            // An hour enters the list only if its sales, expenses or returns are above 0. Hours
            // with nothing are omitted.
            var peakHours = new List<PeakHourDto>();
            for (int h = 0; h < 24; h++)
            {
                var sales = salesByHour.FirstOrDefault(x => x.Hour == h)?.Amount ?? 0;
                // The same hour group is looked up twice, once for the amount and once for the
                // profit.
                var profit = salesByHour.FirstOrDefault(x => x.Hour == h)?.Profit ?? 0;
                var returns = returnsByHour.FirstOrDefault(x => x.Hour == h)?.Amount ?? 0;
                var expenses = expensesByHour.FirstOrDefault(x => x.Hour == h)?.Amount ?? 0;
                
                if (sales > 0 || expenses > 0 || returns > 0)
                {
                    peakHours.Add(new PeakHourDto { 
                        Hour = h, 
                        TransactionCount = sales, 
                        TotalRevenue = sales - returns,
                        TotalProfit = profit,
                        ExpenseAmount = expenses
                    });
                }
            }

            // OrderByDescending keeps the original order among ties, so the earliest hour wins an
            // equal profit. When the list is empty, both lookups yield null and the fields below
            // fall back to hour 0 and value 0.
            var mostProfitHour = peakHours.OrderByDescending(x => x.TotalProfit).FirstOrDefault();
            var mostExpenseHour = peakHours.OrderByDescending(x => x.ExpenseAmount).FirstOrDefault();

            // Today's Summary (Relative to end date)
            var todayStart = end.Date;
            var todayEnd = todayStart.AddDays(1).AddTicks(-1);

            // All Suppliers Financial List
            var suppliersFinancialList = await context.Suppliers.AsNoTracking()
                .Select(s => new SupplierFinancialDto
                {
                    Name = s.Name,
                    Debt = s.Debt,
                    OrderCount = context.PurchaseOrders.Count(po => po.SupplierId == s.Id)
                })
                .OrderByDescending(s => s.Debt)
                .ToListAsync();

            // The awaited queries inside this initializer run one at a time in the order written,
            // all on the same context.
            var data = new AnalyticsDataDto
            {
                TotalCustomers = await context.Customers.AsNoTracking().CountAsync(),
                TotalInventoryValue = (decimal?)(await context.Products.AsNoTracking().Where(p => p.IsService == false).SumAsync(p => (decimal?)p.StockQuantity.GetValueOrDefault() * p.PurchasePrice)) ?? 0m,
                
                TodaySales = await context.Invoices.AsNoTracking()
                    .Where(i => i.Date >= todayStart && i.Date <= todayEnd && !i.IsReturned)
                    .SumAsync(i => (decimal?)i.Total) ?? 0m,

                TodayReturns = await context.InvoiceReturns.AsNoTracking()
                    .Where(r => r.ReturnDate >= todayStart && r.ReturnDate <= todayEnd)
                    .SumAsync(r => (decimal?)r.Amount) ?? 0m,

                TodayExpenses = await context.CashDrawerTransactions.AsNoTracking()
                    .Where(c => c.Date >= todayStart && c.Date <= todayEnd && c.Type == TransactionType.Expense)
                    .SumAsync(c => (decimal?)Math.Abs(c.Amount)) ?? 0m,

                TodayNet = 0, // Will calculate below
                
                MostProfitHour = mostProfitHour?.Hour ?? 0,
                MostProfitValue = mostProfitHour?.TotalProfit ?? 0,
                MostExpenseHour = mostExpenseHour?.Hour ?? 0,
                MostExpenseValue = mostExpenseHour?.ExpenseAmount ?? 0,

                TopSuppliers = suppliersFinancialList.Take(3).ToList(),
                AllSuppliers = suppliersFinancialList,

                DeadProducts = deadProducts
            };

            // This is set after the initializer because it reads three properties of the finished
            // object. For example, 1000 in sales, 100 in returns and 250 in expenses give 650.
            data.TodayNet = data.TodaySales - data.TodayReturns - data.TodayExpenses;

            return data;
        }

        /// <summary>
        /// Lists every sale line of one product in the day range, oldest first, with the price used
        /// and its unit.
        /// </summary>
        public async Task<List<PricePointDto>> GetProductPriceHistoryAsync(int productId, int? unitId, DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var endDate = end.Date.AddDays(1).AddTicks(-1);
            var startDate = start.Date;

            // Lines whose invoice is missing, deleted or outside the range are dropped before any
            // unit filter.
            var query = context.InvoiceItems.AsNoTracking()
                .Where(ii => ii.ProductId == productId)
                .Where(ii => ii.Invoice != null && !ii.Invoice.IsDeleted && ii.Invoice.Date != null && ii.Invoice.Date >= startDate && ii.Invoice.Date <= endDate);

            // Without a unit id, lines in all units are mixed together. Each row then carries its
            // UnitName and ConversionFactor.
            if (unitId.HasValue)
            {
                query = query.Where(ii => ii.ProductUnitId == (int?)unitId.Value);
            }

            // A line with no unit gets a localized name and a conversion factor of 1. A missing
            // invoice number becomes an empty string, and a missing customer gets a localized
            // name.
            var results = await query
                .OrderBy(ii => ii.Invoice!.Date)
                .Select(ii => new PricePointDto
                {
                    Date = ii.Invoice!.Date,
                    Price = ii.UnitPrice,
                    Type = ii.PriceType,
                    UnitName = ii.ProductUnit != null ? ii.ProductUnit.UnitName : _localizer.Get("Reporting_Legacy_003"),
                    ConversionFactor = ii.ProductUnit != null ? ii.ProductUnit.ConversionFactor : 1,
                    InvoiceNumber = ii.Invoice!.InvoiceNumber ?? "",
                    CustomerName = ii.Invoice!.Customer != null ? ii.Invoice.Customer.Name! : _localizer.Get("Reporting_Legacy_004")
                })
                .ToListAsync();

            return results;
        }

        /// <summary>
        /// Produces the same daily series as the sales trend, restricted to one customer's
        /// invoices.
        /// </summary>
        public async Task<List<SalesTrendPointDto>> GetCustomerBehaviorAsync(int customerId, DateTime start, DateTime end)
        {
            return await GetSalesTrendAsync(start, end, customerId);
        }

        /// <summary>
        /// Returns one point per day that has non-deleted invoices, summing their totals and
        /// ordered by date. Days with no invoices produce no point.
        /// </summary>
        public async Task<List<SalesTrendPointDto>> GetSalesTrendAsync(DateTime start, DateTime end, int? customerId = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            // The start is converted with its time of day kept, while the end is first stretched
            // to its last tick and then converted.
            var startUtc = start.ToUniversalTime();
            var endUtc = end.Date.AddDays(1).AddTicks(-1).ToUniversalTime();

            var query = context.Invoices.AsNoTracking()
                .Where(i => i.Date >= startUtc && i.Date <= endUtc && !i.IsDeleted);

            if (customerId.HasValue)
                query = query.Where(i => i.CustomerId == customerId.Value);

            // Grouping uses the date part of the stored Date with no local conversion.
            var result = await query
                .GroupBy(i => i.Date.Date)
                .Select(g => new SalesTrendPointDto
                {
                    Date = g.Key,
                    TotalSales = g.Sum(i => i.Total)
                })
                .OrderBy(x => x.Date)
                .ToListAsync();

            return result;
        }

        /// <summary>
        /// Runs as an async iterator that yields a progress message before or after each step. The
        /// work advances only as the caller enumerates, so stopping early leaves later steps
        /// undone, including re-enabling constraints. The PostgreSQL branch runs only when both
        /// connection checks succeed, and every other case takes the SQLite branch.
        /// </summary>
        public async IAsyncEnumerable<string> DeleteDatabaseAsync()
        {
            // The && short-circuits, so the database check runs only when the server check has
            // succeeded.
            bool isConnected = await NetworkHelper.IsServerConnectedAsync() && await JalneVikDbContext.IsConnectedAsync();
            if (isConnected)
            {
                yield return "...";
                await using var context = await _contextFactory.CreateDbContextAsync();
                
                // Get table names for logging
                var tableCount = 0;
                var tables = new List<string>();
                
                // The connection is opened here by hand. EF Core leaves a connection it did not
                // open itself open between commands, so the session setting, the TRUNCATE and the
                // reset all run in one session.
                await using var connection = context.Database.GetDbConnection();
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    await connection.OpenAsync();
                }
                
                using (var command = connection.CreateCommand())
                {
                    // Only tables in the public schema are listed, and they are listed by name.
                    command.CommandText = "SELECT table_name FROM information_schema.tables WHERE table_schema = 'public' ORDER BY table_name";
                    using var reader = await command.ExecuteReaderAsync();
                    while (await reader.ReadAsync())
                    {
                        tables.Add(reader.GetString(0));
                        tableCount++;
                    }
                }
                
                yield return $"Found {tableCount} tables in PostgreSQL database";
                
                // Disable foreign key constraints temporarily
                yield return "Disabling foreign key constraints...";
                // Setting session_replication_role to replica stops triggers for this session,
                // including those that enforce foreign keys in PostgreSQL.
                await context.Database.ExecuteSqlRawAsync("SET session_replication_role = 'replica'");
                
                // Truncate ALL tables dynamically - much faster and cleaner than individual deletes
                yield return "Clearing all data from database...";
                
                // Build dynamic TRUNCATE statement for all tables
                var tablesToTruncate = string.Join(", ", tables.Where(t => !t.Equals("__EFMigrationsHistory", StringComparison.OrdinalIgnoreCase)).Select(t => $"\"{t.Replace("\"", "\"\"")}\""));
                yield return $"Found {tableCount} tables in PostgreSQL database";
                // The string is empty when the history table was the only table, and in that case
                // no TRUNCATE is sent.
                if (!string.IsNullOrEmpty(tablesToTruncate))
                {
                    yield return $"Clearing {tableCount - 1} tables...";
                    // RESTART IDENTITY resets the sequences owned by the columns, and CASCADE also
                    // truncates tables that reference the listed ones.
                    await context.Database.ExecuteSqlRawAsync($"TRUNCATE TABLE {tablesToTruncate} RESTART IDENTITY CASCADE");
                }
                
                // Re-enable foreign key constraints
                yield return "Re-enabling foreign key constraints...";
                // Puts the session back to normal trigger and foreign-key behavior.
                await context.Database.ExecuteSqlRawAsync("SET session_replication_role = 'origin'");
                
                yield return "Database operations completed successfully!";
            }
            else
            {
                // SQLite version
                yield return "...";
                await using var context = await _contextFactory.CreateDbContextAsync();

                // Get table names for logging
                var tableCount = 0;
                var tables = new List<string>();
                
                await using var connection = context.Database.GetDbConnection();
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    await connection.OpenAsync();
                }
                
                using (var command = connection.CreateCommand())
                {
                    // Tables whose names start with sqlite_ are SQLite's own internal tables and
                    // are skipped.
                    command.CommandText = "SELECT name FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite_%' ORDER BY name";
                    using var reader = await command.ExecuteReaderAsync();
                    while (await reader.ReadAsync())
                    {
                        tables.Add(reader.GetString(0));
                        tableCount++;
                    }
                }
                
                yield return $"Found {tableCount} tables in SQLite database";
                
                // Disable foreign key constraints temporarily for SQLite
                yield return "Disabling foreign key constraints...";
                // Turns off foreign key enforcement on this connection, so rows can be deleted in
                // any table order.
                await context.Database.ExecuteSqlRawAsync("PRAGMA foreign_keys = OFF");
                
                // Delete ALL data from EVERY table using SQL - more reliable than Remove()
                yield return "Clearing all data from database...";
                

                // SQLite doesn't support TRUNCATE, so we use DELETE
                // Build table list excluding __EFMigrationsHistory
                var tablesToClear = tables
                    .Where(t => !t.Equals("__EFMigrationsHistory", StringComparison.OrdinalIgnoreCase))
                    .ToList();
                
                if (tablesToClear.Count > 0)
                {
                    var totalTables = tablesToClear.Count;
                    var clearedTables = 0;
                    
                    // Each table is deleted in its own try block, so one failing table does not
                    // stop the rest. The loop counts only the successes.
                    foreach (var tableName in tablesToClear)
                    {
                        // The message is built inside try/catch and yielded afterwards, because C#
                        // does not allow yield return inside a try block that has a catch clause.
                        string message;
                        try
                        {
                            await context.Database.ExecuteSqlRawAsync($"DELETE FROM \"{tableName.Replace("\"", "\"\"")}\"");
                            clearedTables++;
                            message = $"Cleared table: {tableName} ({clearedTables}/{totalTables})";
                        }
                        catch (Exception ex)
                        {
                            message = $"Warning: Could not clear table {tableName}: {ex.Message}";
                        }
                        yield return message;
                    }
                    
                    // For example, with 10 tables and one failure this reports 9 out of 10.
                    yield return $"Successfully cleared {clearedTables} out of {totalTables} tables";
                }
                
                // Re-enable foreign key constraints
                yield return "Re-enabling foreign key constraints...";
                await context.Database.ExecuteSqlRawAsync("PRAGMA foreign_keys = ON");
                
                yield return "Database operations completed successfully!";
            }
            
        }
        
        /// <summary>
        /// Loads one invoice's lines with their product and its category. These are tracked
        /// entities from a context that is disposed on return.
        /// </summary>
        public async Task<List<InvoiceItem>> GetInvoiceItemsAsync(int invoiceId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.InvoiceItems
                .Include(ii => ii.Product)
                .ThenInclude(p => p.Category)
                .Where(ii => ii.InvoiceId == invoiceId)
                .ToListAsync();
        }

        /// <summary>
        /// Ranks customers by how much they spent on invoices that are neither deleted nor
        /// returned, keeping the top topN. Everything is computed in one query with correlated
        /// subqueries per customer.
        /// </summary>
        public async Task<List<CustomerLoyaltyDto>> GetCustomerLoyaltyAsync(int topN = 50)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // The six-month window is measured from the current UTC time, not from midnight.
            var sixMonthsAgo = DateTime.UtcNow.AddMonths(-6);

            // RecentInvoice is non-null only when the customer has a qualifying invoice in the
            // last six months. Customers with no qualifying invoice are filtered out before
            // sorting and taking topN.
            var customers = await context.Customers
                .AsNoTracking()
                .Select(c => new
                {
                    c.Id,
                    c.Name,
                    c.Phone,   // ✅ optional
                    c.Email,   // ✅ optional
                    c.Type,
                    RecentInvoice = context.Invoices
                        .Where(i => i.CustomerId == c.Id && !i.IsDeleted && !i.IsReturned)
                        .Where(i => i.Date >= sixMonthsAgo)
                        .Select(i => (DateTime?)i.Date)
                        .OrderByDescending(d => d)
                        .FirstOrDefault(),
                    LastInvoice = context.Invoices
                        .Where(i => i.CustomerId == c.Id && !i.IsDeleted && !i.IsReturned)
                        .OrderByDescending(i => i.Date)
                        .FirstOrDefault(),

                    InvoiceCount = context.Invoices
                        .Count(i => i.CustomerId == c.Id && !i.IsDeleted && !i.IsReturned),

                    TotalSpent = context.Invoices
                        .Where(i => i.CustomerId == c.Id && !i.IsDeleted && !i.IsReturned)
                        .Sum(i => (decimal?)i.Total) ?? 0m
                })
                .Where(c => c.InvoiceCount > 0)
                .OrderByDescending(c => c.TotalSpent)
                .Take(topN)
                .ToListAsync();

            // The average never divides by zero, because rows with InvoiceCount 0 were removed in
            // the query. For example, 900 over 3 invoices gives 300. A customer is flagged as top
            // only if of Regular type and bought within six months.
            return customers.Select(c => new CustomerLoyaltyDto
            {
                CustomerId = c.Id,
                CustomerName = c.Name!,
                Phone = c.Phone,   
                Email = c.Email,   
                InvoiceCount = c.InvoiceCount,
                TotalSpent = c.TotalSpent,
                AverageInvoiceValue = c.TotalSpent / c.InvoiceCount,
                IsTopCustomer = c.Type == CustomerType.Regular && c.RecentInvoice != null
            }).ToList();
        }

        /// <summary>
        /// Follows the same dead-stock rule as the analytics report, but with a caller-chosen
        /// number of days. DaysSinceLastSale is set to that number for every row.
        /// </summary>
        public async Task<List<DeadProductDto>> GetDeadProductsAsync(int days = 90)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // The cutoff is the current UTC time minus days, keeping the time of day. For example,
            // 30 gives exactly 30 × 24 hours back.
            var cutoffDate = DateTime.UtcNow.AddDays(-days);

            // Only non-deleted invoices dated at or after the cutoff count as sales, with no upper
            // date bound.
            var soldProductIds = await context.InvoiceItems
                .Where(ii => ii.Invoice != null && ii.Invoice.Date >= cutoffDate && !ii.Invoice.IsDeleted)
                .Select(ii => ii.ProductId)
                .Distinct()
                .ToListAsync();

            // The nullable comparison with 0 excludes products whose stock is null, and StockValue
            // treats a null stock as 0.
            var deadProducts = await context.Products
                .Where(p => 
                    p.IsService == false && 
                    (p.StockQuantity > 0) &&
                    p.CreatedAt <= cutoffDate &&
                    !soldProductIds.Contains(p.Id))
                .Select(p => new DeadProductDto
                {
                    Name = p.Name,
                    DaysSinceLastSale = days, 
                    StockValue = p.StockQuantity.GetValueOrDefault() * p.PurchasePrice
                })
                .ToListAsync();

            return deadProducts;
        }

        public async Task<(List<PeakHourDto> ByHour, List<PeakDayDto> ByDay)> GetPeakHoursAsync(DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var endDate = end.Date.AddDays(1).AddTicks(-1);
            var startDate = start.Date;

            // Sales and returns are still grouped in memory due to Items relationship, but filtered at DB level
            var invoices = await context.Invoices.AsNoTracking()
                .Include(i => i.Items)
                .Where(i => i.Date >= startDate && i.Date <= endDate && !i.IsDeleted)
                .ToListAsync();
            
            var returns = await context.InvoiceReturns.AsNoTracking()
                .Where(r => r.ReturnDate >= startDate && r.ReturnDate <= endDate)
                .ToListAsync();

            // Profit per hour is the summed invoice total minus each invoice's item cost times
            // quantity, computed in memory from the loaded items.
            var salesByHour = invoices
                .GroupBy(i => i.Date.ToLocalTime().Hour)
                .Select(g => new { Hour = g.Key, Sales = g.Sum(i => i.Total), Profit = g.Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity)) })
                .ToList();
            
            var returnsByHour = returns
                .GroupBy(r => r.ReturnDate.ToLocalTime().Hour)
                .Select(g => new { Hour = g.Key, Returns = g.Sum(r => r.Amount) })
                .ToList();

            // Expense rows are loaded first and then grouped by local hour in memory. Math.Abs
            // makes each one count as a positive amount.
            var expensesByHour = (await context.CashDrawerTransactions.AsNoTracking()
                .Where(t => t.Date >= startDate && t.Date <= endDate && t.Type == TransactionType.Expense)
                .Select(t => new { Hour = t.Date.ToLocalTime().Hour, Amount = t.Amount })
                .ToListAsync())
                .GroupBy(t => t.Hour)
                .Select(g => new { Hour = g.Key, Amount = g.Sum(t => Math.Abs(t.Amount)) })
                .ToList();

            var peakHours = new List<PeakHourDto>();
            // A slot is added when the hour has a sales group, positive returns or positive
            // expenses. TotalRevenue subtracts returns, so 600 in sales and 100 in returns give
            // 500.
            for (int h = 0; h < 24; h++)
            {
                var salesData = salesByHour.FirstOrDefault(x => x.Hour == h);
                var returnsAmount = returnsByHour.FirstOrDefault(x => x.Hour == h)?.Returns ?? 0;
                var expensesAmount = expensesByHour.FirstOrDefault(x => x.Hour == h)?.Amount ?? 0;

                if (salesData != null || returnsAmount > 0 || expensesAmount > 0)
                {
                    peakHours.Add(new PeakHourDto 
                    { 
                        Hour = h, 
                        TransactionCount = salesData?.Sales ?? 0, // Storing Sales in TransactionCount temporarily or just summing
                        TotalRevenue = (salesData?.Sales ?? 0) - returnsAmount,
                        TotalProfit = (salesData?.Profit ?? 0), 
                        ExpenseAmount = expensesAmount
                    });
                }
            }

            // Weekdays come from the local time of each invoice and rank by summed invoice totals,
            // highest first. Returns are not subtracted, and a weekday with no invoices is absent.
            var peakDays = invoices
                .GroupBy(i => i.Date.ToLocalTime().DayOfWeek)
                .Select(g => new PeakDayDto { DayOfWeek = g.Key, TransactionCount = g.Sum(i => i.Total) })
                .OrderByDescending(d => d.TransactionCount)
                .ToList();

            return (peakHours, peakDays);
        }

     

      

        /// <summary>
        /// Splits non-deleted invoices in the day range by payment type, largest total first.
        /// </summary>
        public async Task<List<PaymentTypeBreakdownDto>> GetPaymentTypeBreakdownAsync(DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var endDate = end.Date.AddDays(1).AddTicks(-1);
            var startDate = start.Date;

            var invoices = await context.Invoices
                .Include(i => i.Items)
                .AsNoTracking()
                .Where(i => i.Date >= startDate && i.Date <= endDate && !i.IsDeleted)
                .ToListAsync();

            // A group exists only when it has at least one invoice, so Average is never taken over
            // an empty set. For example, totals of 100 and 300 give Count 2, TotalAmount 400 and
            // AverageAmount 200.
            var breakdown = invoices
                .GroupBy(i => i.PaymentType)
                .Select(g => new PaymentTypeBreakdownDto
                {
                    PaymentType = g.Key,
                    Count = g.Count(),
                    TotalAmount = g.Sum(i => i.Total),
                    AverageAmount = g.Average(i => i.Total),
                    TotalProfit = g.Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity))
                })
                .OrderByDescending(x => x.TotalAmount)
                .ToList();

            return breakdown;
        }




        /// <summary>
        /// Loads a year of non-deleted invoices with items once, then slices them in memory into
        /// the windows below. Each revenue figure has a profit counterpart computed as total minus
        /// item cost.
        /// </summary>
        public async Task<ComparativeReportDto> GetComparisonReportAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // All four bounds derive from local midnight in UTC. They are rolling offsets, so
            // lastMonth is one month before today, not the start of the previous calendar month.
            var today = DateTime.Today.ToUniversalTime();
            var yesterday = today.AddDays(-1);
            var lastMonth = today.AddMonths(-1);
            var lastYear = today.AddYears(-1);

            var invoices = await context.Invoices
                .Include(i => i.Items)
                .AsNoTracking()
                .Where(i => i.Date >= lastYear && !i.IsDeleted)
                .ToListAsync();

            // This window has no upper bound.
            var todayRevenue = invoices
                .Where(i => i.Date >= today)
                .Sum(i => i.Total);

            var todayProfit = invoices
                .Where(i => i.Date >= today)
                .Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity));

            // Covers the whole previous day: from yesterday's midnight up to, but not including,
            // today's midnight.
            var yesterdayRevenue = invoices
                .Where(i => i.Date >= yesterday && i.Date < today)
                .Sum(i => i.Total);

            var yesterdayProfit = invoices
                .Where(i => i.Date >= yesterday && i.Date < today)
                .Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity));

            // This window runs from the same day last month up to today's midnight and includes
            // yesterday. With today on the 15th, it starts on the 15th of the previous month.
            var lastMonthRevenue = invoices
                .Where(i => i.Date >= lastMonth && i.Date < today)
                .Sum(i => i.Total);

            var lastMonthProfit = invoices
                .Where(i => i.Date >= lastMonth && i.Date < today)
                .Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity));

            // This covers every loaded invoice except those from today, since the load used the
            // same lower bound.
            var lastYearRevenue = invoices
                .Where(i => i.Date >= lastYear && i.Date < today)
                .Sum(i => i.Total);

            var lastYearProfit = invoices
                .Where(i => i.Date >= lastYear && i.Date < today)
                .Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity));



            return new ComparativeReportDto
            {
                Today = todayRevenue,
                Yesterday = yesterdayRevenue,
                LastMonth = lastMonthRevenue,
                LastYear = lastYearRevenue,
                TodayProfit = todayProfit,
                YesterdayProfit = yesterdayProfit,
                LastMonthProfit = lastMonthProfit,
                LastYearProfit = lastYearProfit,
            };
        }

        /// <summary>
        /// Summarizes suppliers that have non-deleted purchase orders created in the day range.
        /// Suppliers with no such order are left out of every figure.
        /// </summary>
        public async Task<SupplierPerformanceDto> GetSupplierPerformanceAsync(DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var endDate = end.Date.AddDays(1).AddTicks(-1);
            var startDate = start.Date;

            // Each supplier's matching orders are projected as a nested list in the same query.
            // The Any filter then drops suppliers whose list is empty.
            var suppliers = await context.Suppliers
                .AsNoTracking()
                .Select(s => new
                {
                    s.Id,
                    s.Name,
                    s.Debt,
                    Orders = context.PurchaseOrders
                        .Where(po => po.SupplierId == s.Id && !po.IsDeleted && po.CreatedAt != null && po.CreatedAt >= startDate && po.CreatedAt <= endDate)
                        .Select(po => new
                        {
                            po.Total,
                            po.PaidAmount,
                            po.Status,
                            po.CreatedAt,
                            po.ReceivedDate
                        })
                        .ToList()
                })
                .Where(s => s.Orders.Any())
                .ToListAsync();

            // TotalSuppliers and TotalDebt cover only suppliers with orders in range. The delivery
            // rate is received orders over all orders, times 100. In TopSuppliers it is rounded,
            // so 3 of 4 gives 75 and 2 of 3 gives 67. FastestSuppliers casts instead, so 2 of 3
            // gives 66, and it lists only suppliers with at least one received date, highest rate
            // first.
            var result = new SupplierPerformanceDto
            {
                TotalSuppliers = suppliers.Count,
                TotalDebt = suppliers.Sum(s => s.Debt),
                TotalPurchases = suppliers.Sum(s => s.Orders.Sum(o => o.Total)),
                TopSuppliers = suppliers.Select(s => new SupplierAnalyticsDto
                {
                    Name = s.Name,
                    TotalDebt = s.Debt,
                    TotalPurchases = s.Orders.Sum(o => o.Total),
                    PaidAmount = s.Orders.Sum(o => o.PaidAmount),
                    OrderCount = s.Orders.Count,
                    ReceivedOrderCount = s.Orders.Count(o => o.Status == PurchaseOrderStatus.Received),
                    DeliveryRatePercent = s.Orders.Any() ? (int)Math.Round(s.Orders.Count(o => o.Status == PurchaseOrderStatus.Received) / (double)s.Orders.Count * 100) : 0
                })
                .OrderByDescending(s => s.TotalPurchases)
                .Take(5)
                .ToList(),

                FastestSuppliers = suppliers
                    .Where(s => s.Orders.Any(o => o.ReceivedDate != null))
                    .Select(s => new SupplierAnalyticsDto
                    {
                        Name = s.Name,
                        DeliveryRatePercent = s.Orders.Any() ? (int)(s.Orders.Count(o => o.Status == PurchaseOrderStatus.Received) / (double)s.Orders.Count * 100) : 0
                    })
                    .OrderByDescending(s => s.DeliveryRatePercent)
                    .Take(5)
                    .ToList()
            };

            return result;
        }
    }
}
