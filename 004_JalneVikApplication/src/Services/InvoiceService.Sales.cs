/*
 * Records and reverses point-of-sale invoices and keeps stock, the cash drawer and customer debt
 * in step with them. A sale goes through CreateInvoiceInternalAsync in one database transaction.
 * It fixes each line's cost price, books the money as either customer debt or a drawer
 * transaction, lowers stock through UpdateStockInternalAsync, saves, and then links the drawer
 * entry to the new invoice id. Voiding and soft-deleting run the same steps backwards: stock goes
 * back (weighed bulk into opened sacks), and the drawer is paid out or the customer's debt is
 * lowered. The other methods read invoices, number them, and store or remove suspended sales,
 * writing an audit entry after each change is saved.
 */
using Microsoft.EntityFrameworkCore;
 
using JalneVik.Core.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    /// <summary>
    /// Source of error messages and of the reason and audit texts stored with records, looked up by
    /// key.
    /// </summary>
    private readonly IStringLocalizer _localizer;
    /// <summary>
    /// Each public method opens and disposes its own context. The two internal methods take the
    /// caller's context instead, so stock updates and the invoice insert share one transaction.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly ISettingsService _settingsService;
    private readonly IAuditService _auditService;
    private readonly IAuthService _authService;
    /// <summary>
    /// Used only to find the invoice user's current drawer session when a paid sale is recorded.
    /// </summary>
    private readonly ICashDrawerService _cashDrawerService;

    /// <summary>
    /// Only stores the dependencies; nothing is loaded or checked here.
    /// </summary>
    public InvoiceService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        ISettingsService settingsService,
        IAuditService auditService,
        IAuthService authService,
        ICashDrawerService cashDrawerService,
        IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _settingsService = settingsService;
        _auditService = auditService;
        _authService = authService;
        _cashDrawerService = cashDrawerService;
    }

    /// <summary>
    /// Refuses an invoice without a positive cashier id before touching the database.
    /// ProcessInvoiceAsync fills that id from the signed-in user instead.
    /// </summary>
    public async Task<Invoice> CreateInvoiceAsync(Invoice invoice)
    {
        if (invoice.UserId <= 0)
        {
            throw new UnauthorizedAccessException(_localizer.Get("Invoice_Legacy_190")); // SECURITY: Cashier identity missing! Legacy call?
        }

        await using var context = await _contextFactory.CreateDbContextAsync();
        return await CreateInvoiceInternalAsync(context, invoice);
    }

    /// <summary>
    /// The step order matters. Cost prices must be fixed before the lines are saved. Stock is
    /// lowered before the invoice row is added. The invoice must be saved once to get its Id before
    /// the drawer entry can point to it. Everything up to CommitAsync is undone by the rollback in
    /// the catch block.
    /// </summary>
    private async Task<Invoice> CreateInvoiceInternalAsync(JalneVikDbContext context, Invoice invoice)
    {
        using var transaction = await context.Database.BeginTransactionAsync();
        // Tells the catch block whether the sale is already permanent, because the audit call
        // after the commit can still throw.
        var committed = false;
        try
        {
            // 0. Prevent EF Core from re-inserting existing entities (Customer/User)
            // The UI might pass a tracked entity loaded from a different context
            invoice.Customer = null;
            // Only the foreign keys CustomerId and UserId remain, so adding the invoice does not
            // also insert or attach the customer and user objects the caller passed in.
            invoice.User = null;

            // Ensure CreatedAt is UTC
            invoice.CreatedAt = DateTime.UtcNow;
            // Date is stored in UTC; GetTodayInvoicesAsync and GenerateInvoiceNumberAsync select
            // "today" by the UTC date.
            invoice.Date = DateTime.UtcNow;

            // 1. Snapshot item cost prices
            foreach (var item in invoice.Items)
            {
                // Fetch product units to find the specific one
                var product = await context.Products
                    .Include(p => p.Units)
                    .FirstOrDefaultAsync(p => p.Id == item.ProductId);
                
                // A line whose product is not found keeps whatever CostPrice it arrived with, and
                // its NotesCost is not added.
                if (product != null)
                {
                    // Lines entered by hand (the OTHER_ITEM marker on the product or the line)
                    // cost nothing apart from their note cost.
                    if (product.BaseUnitName == "OTHER_ITEM" || item.BaseUnitName == "OTHER_ITEM")
                    {
                        item.CostPrice = 0;
                    }
                    else
                    {
                        // A line sold in an explicit unit uses that unit's own purchase price when
                        // it is positive. Otherwise the base price is scaled: a product at 2.00
                        // sold by a unit with factor 12 costs 24.00.
                        if (item.ProductUnitId.HasValue && item.ProductUnitId.Value > 0)
                        {
                            var specificUnit = product.Units.FirstOrDefault(u => u.Id == item.ProductUnitId.Value);
                            if (specificUnit != null && specificUnit.PurchasePrice > 0)
                            {
                                // Use the dedicated purchase price stored on the specific unit row
                                item.CostPrice = specificUnit.PurchasePrice;
                            }
                            else
                            {
                                // Fallback: product.PurchasePrice * ConversionFactor
                                item.CostPrice = product.PurchasePrice * item.ConversionFactor;
                            }
                        }
                        else
                        {
                            // Cost per displayed weight unit is the sack price times the grams in
                            // one unit, divided by the sack's grams. A sack costing 50 that weighs
                            // 25000 g, shown in kilograms, gives 50 × 1000 / 25000 = 2.00 per
                            // kilogram. A missing or non-positive sack weight counts as 1000 g.
                            if (item.UnitType == UnitType.Weight && product.IsBreakableBulk)
                            {
                                // A weight unit of loose weight costs its share of the sack (kilograms or grams as Weight_Unit_Display shows them).
                                item.CostPrice = product.PurchasePrice * Helpers.WeightUnit.Grams(1m, await Helpers.WeightUnit.IsKilogramsAsync(_settingsService))
                                    / (product.WeightInGrams is > 0 ? product.WeightInGrams.Value : 1000m);
                            }
                            // A variant line costs what its variant costs (its own purchase price, else the product's).
                            else if (item.ProductVariantId is > 0 && await context.ProductVariants.FindAsync(item.ProductVariantId.Value) is { } variant)
                            {
                                item.CostPrice = VariantPricing.Cost(product, variant);
                            }
                            else
                            {
                                // Plain lines cost the product's base purchase price times the
                                // line's conversion factor, which is 1 for a base-unit line.
                                item.CostPrice = product.PurchasePrice * item.ConversionFactor;
                            }
                        }
                    }
                    // An item note's cost (extra cheese) is part of what the line costs.
                    item.CostPrice += item.NotesCost;
                }
                
                // 2. Clear tracking of items references
                item.Product = null; 
                // The lines keep only their ids, so adding the invoice does not attach the product
                // and unit objects that came with them.
                item.ProductUnit = null;
            }

            // 3. Logic: Debt vs Cash Drawer
            if (invoice.PaymentType == PaymentType.Debt)
            {
                // An on-account sale counts as completed but unpaid; PaidAmount is not set here.
                invoice.IsPaid = false;
                invoice.Status = InvoiceStatus.Completed;
                // Update Customer's Total Debt
                if (invoice.CustomerId.HasValue)
                {
                    var customer = await context.Customers.FindAsync(invoice.CustomerId.Value);
                    if (customer != null)
                    {
                        // The customer's running debt grows by the full invoice total in the same
                        // transaction. The ledger is settled after the first save.
                        customer.TotalDebt += invoice.Total;
                        customer.UpdatedAt = DateTime.UtcNow;
                    }

                }
            }
            else
            {
                // Every other payment type is taken as fully paid at once.
                invoice.IsPaid = true;
                invoice.PaidAmount = invoice.Total;
                invoice.Status = InvoiceStatus.Completed;
                
                // Auto-Record Cash Drawer Transaction
                if (invoice.AffectsCashDrawer)
                {
                    // The session belongs to the invoice's user. If that user has no session, no
                    // drawer entry is made and the sale is still saved.
                    var session = await _cashDrawerService.GetCurrentSessionAsync(invoice.UserId);
                    if (session != null)
                    {
                        // InvoiceId is left empty because the invoice has no Id yet; it is filled
                        // in after the first save.
                        var cdt = new CashDrawerTransaction
                        {
                            CashDrawerSessionId = session.Id,
                            Amount = invoice.Total,
                            Type = CashDrawerTransactionType.Sale,
                            Reason = string.Format(_localizer.Get("Invoice_Legacy_191", "en"), invoice.InvoiceNumber), // Invoice #{InvoiceNumber}
                            Date = DateTime.UtcNow,
                            UserId = invoice.UserId.ToString(),
                            UserName = _authService.CurrentUser?.FullName ?? "System"
                        };
                        // Only added to the context here. It is written by the same
                        // SaveChangesAsync as the invoice.
                        context.CashDrawerTransactions.Add(cdt);
                    }
                }
            }

            // 4. Update Stock (Passing context to avoid deadlock)
            await UpdateStockInternalAsync(context, invoice.Items.ToList(), invoice.UserId);
            
            // 5. Save & Link
            context.Invoices.Add(invoice);
            // This first save inserts the invoice, its lines, the stock changes and the drawer
            // entry, and gives the invoice its Id.
            await context.SaveChangesAsync();
            // An on-account sale goes through the customer's ledger: free credit pays it.
            if (invoice.PaymentType == PaymentType.Debt && invoice.CustomerId.HasValue)
                await global::JalneVik.Infrastructure.Ledger.CustomerLedger.SettleAsync(context, invoice.CustomerId.Value);
            
            // Looks for the sale drawer entry still without an invoice in this fresh context,
            // which can only be the one added above, and points it at the new Id before the second
            // save.
            var cdtTracked = context.ChangeTracker.Entries<CashDrawerTransaction>()
                .FirstOrDefault(e => e.Entity.Type == CashDrawerTransactionType.Sale && !e.Entity.InvoiceId.HasValue);
            if (cdtTracked != null)
            {
                cdtTracked.Entity.InvoiceId = invoice.Id;
            }
            
            await context.SaveChangesAsync();

            // After this the sale is permanent. The flag stops the catch block from rolling back
            // or rethrowing.
            await transaction.CommitAsync();
            committed = true;

            // The audit keeps a JSON snapshot of the lines' names, quantities, prices and totals
            // plus the payment type.
            var itemsSnapshot = System.Text.Json.JsonSerializer.Serialize(new
            {
                Items = invoice.Items.Select(i => new { i.ProductName, i.Quantity, i.UnitPrice, i.Total }).ToList(),
                TotalAmount = invoice.Total,
                PaymentMethod = invoice.PaymentType.ToString()
            });

            await _auditService.LogAsync(
                AuditActionType.SaleCreated, 
                "Invoice", 
                invoice.Id.ToString(), 
                _localizer.Get("Invoice_Legacy_192", "en"), // Sale created
                newValues: itemsSnapshot
            );

            return invoice;
        }
        catch (Exception)
        {
            // Once committed, the sale stands and an audit failure is not reported.
            if (committed) return invoice;
            // Undoes every save made in the transaction, including the stock changes, and then
            // rethrows the original exception to the caller.
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Loads an untracked invoice with its lines, each line's product with units and barcodes, the
    /// customer and the user. Null when the id is unknown.
    /// </summary>
    public async Task<Invoice?> GetByIdAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var invoice = await context.Invoices
            .AsNoTracking()
            .Include(i => i.Items)
                .ThenInclude(it => it.Product)
                .ThenInclude(p => p.Units)
            .Include(i => i.Items)
                .ThenInclude(it => it.Product)
                .ThenInclude(p => p.Barcodes) // Include barcodes for ReturnsWindow search
            .Include(i => i.Customer)
            .Include(i => i.User)
            .FirstOrDefaultAsync(i => i.Id == id);

        if (invoice != null && invoice.Items != null)
        {
            // Ordering by a bool puts false first, so hand-entered OTHER_ITEM lines move to the
            // end. The other lines keep their relative order, because OrderBy is stable.
            invoice.Items = invoice.Items.OrderBy(item => item.BaseUnitName == "OTHER_ITEM").ToList();
        }
        return invoice;
    }

    /// <summary>
    /// Covers the current UTC day as [today, tomorrow). Only invoices with Completed status are
    /// returned, newest first.
    /// </summary>
    public async Task<List<Invoice>> GetTodayInvoicesAsync()
    {
        var today = DateTime.UtcNow.Date;
        await using var context = await _contextFactory.CreateDbContextAsync();
        var tomorrow = today.AddDays(1);
        var invoices = await context.Invoices
            .AsNoTracking()
            .Include(i => i.Items)
                .ThenInclude(it => it.Product)
                .ThenInclude(p => p.Units)
            .Include(i => i.Customer)
            .Where(i => i.Date >= today && i.Date < tomorrow && i.Status == InvoiceStatus.Completed)
            .OrderByDescending(i => i.Date)
            .ToListAsync();

        foreach (var i in invoices)
        {
            if (i.Items != null)
            {
                i.Items = i.Items.OrderBy(item => item.BaseUnitName == "OTHER_ITEM").ToList();
            }
        }
        return invoices;
    }

    /// <summary>
    /// Both ends of the range are inclusive and compared with the stored UTC Date. Unlike
    /// GetTodayInvoicesAsync, no Status condition is applied.
    /// </summary>
    public async Task<List<Invoice>> GetByDateRangeAsync(DateTime from, DateTime to)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var invoices = await context.Invoices
            .AsNoTracking()
            .Include(i => i.Items)
                .ThenInclude(it => it.Product)
                .ThenInclude(p => p.Units)
            .Include(i => i.Customer)
            .Where(i => i.Date >= from && i.Date <= to)
            .OrderByDescending(i => i.Date)
            .ToListAsync();
        
        foreach (var i in invoices)
        {
            if (i.Items != null)
            {
                i.Items = i.Items.OrderBy(item => item.BaseUnitName == "OTHER_ITEM").ToList();
            }
        }
        return invoices;
    }

    /// <summary>
    /// Produces "INV-", the UTC date as yyyyMMdd, and a sequence of at least three digits. With 7
    /// invoices already dated today the suffix is 008; a count above 998 gives four digits.
    /// </summary>
    public async Task<string> GenerateInvoiceNumberAsync()
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var today = DateTime.UtcNow.Date;
        var datePrefix = today.ToString("yyyyMMdd");
        
        // Count invoices for today to get the next sequence
        var count = await context.Invoices
            .CountAsync(i => i.Date >= today && i.Date < today.AddDays(1));
        
        return $"INV-{datePrefix}-{(count + 1):D3}";
    }

    /// <summary>
    /// The suspended sale is saved first. Its Data JSON is then read only to build the audit
    /// summary.
    /// </summary>
    public async Task<SuspendedInvoice> SuspendInvoiceAsync(SuspendedInvoice suspended)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        suspended.SuspendedAt = DateTime.UtcNow;
        context.SuspendedInvoices.Add(suspended);
        await context.SaveChangesAsync();

        // Log Invoice Suspended
        var customerName = "Guest"; 
        int itemsCount = 0;
        decimal total = 0;
        // Any parse or lookup error leaves the defaults ("Guest", 0 items, total 0, or a partly
        // summed total) and does not stop the audit entry.
        try 
        {
            var jsonOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var dataElement = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(suspended.Data, jsonOptions);
            
            // Try Customer
            if (dataElement.TryGetProperty("CustomerId", out var cidProp) && cidProp.ValueKind != System.Text.Json.JsonValueKind.Null && cidProp.TryGetInt32(out var cid)) {
                var customer = await context.Customers.FindAsync(cid);
                customerName = customer?.Name ?? $"ID:{cid}";
            }
            
            // Try Items
            if (dataElement.TryGetProperty("Items", out var itemsProp) && itemsProp.ValueKind == System.Text.Json.JsonValueKind.Array) {
                // The item count is the array length. The total adds each element's Total
                // property, and a non-numeric Total throws into the empty catch.
                itemsCount = itemsProp.GetArrayLength();
                foreach (var item in itemsProp.EnumerateArray()) {
                    if (item.TryGetProperty("Total", out var itemTotal)) {
                        total += itemTotal.GetDecimal();
                    }
                }
            }
        } catch { }

        var snapshot = System.Text.Json.JsonSerializer.Serialize(new { 
            Customer = customerName, 
            Items = itemsCount, 
            Total = total, 
            SuspendedAt = suspended.SuspendedAt,
            Notes = suspended.Notes
        });

        await _auditService.LogAsync(
            AuditActionType.Suspend, 
            "SuspendedInvoice", 
            suspended.Id.ToString(), 
            _localizer.Get("Invoice_Legacy_193", "en"), // Invoice suspended
            newValues: snapshot
        );

        return suspended;
    }

    /// <summary>
    /// Newest suspension first, with the suspending user loaded.
    /// </summary>
    public async Task<List<SuspendedInvoice>> GetSuspendedInvoicesAsync()
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        return await context.SuspendedInvoices
            .Include(s => s.User)
            .OrderByDescending(s => s.SuspendedAt)
            .ToListAsync();
    }

    public async Task<SuspendedInvoice?> GetSuspendedInvoiceByIdAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        return await context.SuspendedInvoices
            .Include(s => s.User)
            .FirstOrDefaultAsync(s => s.Id == id);
    }

    /// <summary>
    /// Returns false and logs nothing when the id is unknown. The customer name is read before the
    /// row is removed, and the audit entry is written after the delete is saved.
    /// </summary>
    public async Task<bool> DeleteSuspendedInvoiceAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var suspended = await context.SuspendedInvoices.FindAsync(id);
        if (suspended != null)
        {
            var summary = suspended.Notes ?? "";
            var customerName = "Guest";
            try 
            {
                var jsonOptions = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                var dataElement = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(suspended.Data, jsonOptions);
                if (dataElement.TryGetProperty("CustomerId", out var cidProp) && cidProp.ValueKind != System.Text.Json.JsonValueKind.Null && cidProp.TryGetInt32(out var cid)) {
                    var customer = await context.Customers.FindAsync(cid);
                    customerName = customer?.Name ?? $"ID:{cid}";
                }
            } catch { }

            context.SuspendedInvoices.Remove(suspended);
            await context.SaveChangesAsync();

            // The old values keep the raw Data JSON, so the deleted cart can still be read from
            // the audit log.
            var oldValues = System.Text.Json.JsonSerializer.Serialize(new { 
                Summary = summary, 
                SuspendedAt = suspended.SuspendedAt,
                Items = suspended.Data,
                Customer = customerName
            });

            await _auditService.LogAsync(
                AuditActionType.Delete, 
                "Invoice", 
                id.ToString(), 
                _localizer.Get("Invoice_Legacy_194", "en"), // Suspended sale deleted
                oldValues
            );
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs the stock update in its own context and saves it, outside any invoice transaction.
    /// </summary>
    public async Task UpdateStockAfterSaleAsync(List<InvoiceItem> items, int userId)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        await UpdateStockInternalAsync(context, items, userId);
    }

    /// <summary>
    /// Lowers stock for each line and adds a stock movement, then saves once at the end. Called
    /// from CreateInvoiceInternalAsync, it runs inside that method's open transaction.
    /// </summary>
    private async Task UpdateStockInternalAsync(JalneVikDbContext context, List<InvoiceItem> items, int userId)
    {
        foreach (var item in items)
        {
            var product = await context.Products
                .Include(p => p.Units) // Track units for multi-unit support
                .Include(p => p.OpenedItems) // Track tear-off items for auto-consumption
                .FirstOrDefaultAsync(p => p.Id == item.ProductId);

            // Lines whose product is not found are skipped without error.
            if (product != null)
            {
                // Skip manual "Other Items" from physical stock tracking
                if (product.BaseUnitName == "OTHER_ITEM" || item.BaseUnitName == "OTHER_ITEM")
                {
                    continue;
                }

                // A variant line leaves the variant's stock; the product keeps the sum of its variants.
                if (item.ProductVariantId is > 0 && await Validation.StockHelper.FindVariantAsync(context, product, item.ProductVariantId.Value) is { } variant)
                {
                    Validation.StockHelper.RecordStockMovement(context, product, variant, -item.Quantity, MovementType.Sale,
                        string.Format(_localizer.Get("Invoice_Legacy_195", "en"), item.Quantity, product.BaseUnitName), "POS-SALE", userId);
                    continue;
                }

                // The balance is taken before any change so that the movement records both sides.
                // quantityInBaseUnits is used only for the movement record.
                decimal oldBalance = product.Quantity;
                decimal quantityInBaseUnits = item.Quantity * item.ConversionFactor;

                // TEAR-OFF CONSUMPTION: If product is breakable bulk and sold by weight,
                // deduct from an open bag instead of master stock.
                if (product.IsBreakableBulk && item.UnitType == UnitType.Weight)
                {
                    // The weight sold in grams (1.5 shown in kilograms is 1500 g), the unit the bags hold.
                    decimal qtyToConsume = Helpers.WeightUnit.Grams(item.Quantity, await Helpers.WeightUnit.IsKilogramsAsync(_settingsService));

                    // Try to find and consume from an open, partial item
                    var openItems = product.OpenedItems.Where(o => o.RemainingWeight > 0).OrderBy(o => o.OpenedAt).ToList();
                    
                    // Selling 1500 g with open sacks of 400 g (older) and 2000 g empties the first
                    // one. The remaining 1100 g comes from the second, which is left with 900 g.
                    foreach (var openItem in openItems)
                    {
                        if (qtyToConsume <= 0) break;
                        
                        if (openItem.RemainingWeight >= qtyToConsume)
                        {
                            openItem.RemainingWeight -= qtyToConsume;
                            qtyToConsume = 0;
                        }
                        else
                        {
                            qtyToConsume -= openItem.RemainingWeight;
                            openItem.RemainingWeight = 0;
                        }
                    }

                    // If still need more weight, open a new bag
                    while (qtyToConsume > 0 && product.Quantity >= 1)
                    {
                        // Consume 1 master item, create a new open bag
                        product.Quantity -= 1;
                        
                        var newOpenedItem = new OpenedProductItem
                        {
                            ProductId = product.Id,
                            InitialWeight = product.WeightInGrams ?? 1000,
                            RemainingWeight = product.WeightInGrams ?? 1000,
                            OpenedAt = DateTime.UtcNow
                        };

                        // A new sack is added even when it is fully used up, so its InitialWeight
                        // still records what was opened.
                        if (newOpenedItem.RemainingWeight >= qtyToConsume)
                        {
                            newOpenedItem.RemainingWeight -= qtyToConsume;
                            qtyToConsume = 0;
                        }
                        else
                        {
                            qtyToConsume -= newOpenedItem.RemainingWeight;
                            newOpenedItem.RemainingWeight = 0;
                        }
                        
                        context.OpenedProductItems.Add(newOpenedItem);
                    }

                    // FALLBACK: If still insufficient weight and less than 1 master item is left, deduct a fraction of 1 master item
                    if (qtyToConsume > 0)
                    {
                        // Fractional deduction: (Consumed Grams / Total Bag Grams) * 1 Master
                        decimal gramsConsumed = qtyToConsume;
                        decimal bagSize = (product.WeightInGrams > 0 ? product.WeightInGrams.Value : 1000);
                        decimal fractionToDeduct = gramsConsumed / bagSize;
                        product.Quantity -= fractionToDeduct;
                    }
                }
                else
                {
                    // Standard sale deduction
                    decimal baseToSubtract = item.Quantity;
                    // Without a unit id the line's quantity is taken as already in base units.
                    if (item.ProductUnitId.HasValue && item.ProductUnitId.Value > 0)
                    {
                        // They sold 'X' of unit with Factor 'F'
                        // Deducts X * F from master
                        baseToSubtract = item.Quantity * item.ConversionFactor;
                    }
                    product.Quantity -= baseToSubtract;

                    // Refresh all units with the new derived base unit cache
                    if (product.Units != null)
                    {
                        foreach (var unit in product.Units)
                        {
                            // Each unit's cached stock is the base quantity divided by its factor;
                            // 60 base units with a factor of 12 show 5.
                            unit.InStock = product.Quantity / unit.ConversionFactor;
                        }
                    }
                }
                
                // For breakable bulk only the opened sacks may have changed, yet the product is
                // still marked as updated.
                product.UpdatedAt = DateTime.UtcNow;

                // Log Stock Movement
                var movement = new StockMovement
                {
                    ProductId = product.Id,
                    Type = MovementType.Sale,
                    Quantity = quantityInBaseUnits,
                    BalanceBefore = oldBalance,
                    BalanceAfter = product.Quantity,
                    Reason = string.Format(_localizer.Get("Invoice_Legacy_195", "en"), item.Quantity, string.IsNullOrEmpty(item.UnitName) || item.UnitName == "Piece" || item.UnitName == "الأساسية" ? (item.BaseUnitName ?? product.BaseUnitName) : item.UnitName), // {Quantity} {UnitName} Sale
                    Date = DateTime.UtcNow,
                    UserId = userId,
                    Reference = "POS-SALE"
                };
                // The movement is only added here; the single save after the loop writes it.
                context.StockMovements.Add(movement);
            }
        }
        await context.SaveChangesAsync();
    }


    /// <summary>
    /// Cancels an invoice in one context without an explicit transaction. Stock, drawer or debt and
    /// the Cancelled status are written by a single SaveChangesAsync, and the audit entry follows.
    /// A cancelled invoice cannot be voided again.
    /// </summary>
    public async Task VoidInvoiceAsync(int invoiceId, int userId, string reason, int? currentSessionId = null)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();// 1. Get Invoice with Items
        var invoice = await context.Invoices
            .Include(i => i.Items)
            .FirstOrDefaultAsync(i => i.Id == invoiceId);
        if (invoice == null) throw new ArgumentException("Invoice not found");
        if (invoice.Status == InvoiceStatus.Cancelled) throw new InvalidOperationException("Invoice is already cancelled.");

        // 2. Restore Stock
        foreach (var item in invoice.Items)
        {
            var product = await context.Products.Include(p => p.OpenedItems).FirstOrDefaultAsync(p => p.Id == item.ProductId);
            if (product != null)
            {
                decimal oldBalance = product.Quantity;
                decimal quantityInBaseUnits = item.Quantity * item.ConversionFactor;

                // Weighed bulk goes back, in grams, into the most recently opened sack that has
                // been used. product.Quantity does not change, so the movement shows the same
                // balance before and after.
                if (product.IsBreakableBulk && item.UnitType == UnitType.Weight)
                {
                    decimal weightSold = Helpers.WeightUnit.Grams(quantityInBaseUnits, await Helpers.WeightUnit.IsKilogramsAsync(_settingsService));
                    var lastOpen = product.OpenedItems
                        .Where(o => o.RemainingWeight < o.InitialWeight)
                        .OrderByDescending(o => o.OpenedAt)
                        .FirstOrDefault();

                    if (lastOpen != null)
                    {
                        lastOpen.RemainingWeight += weightSold;
                    }
                    else
                    {
                        // When no opened sack has been used, a new opened sack is created holding
                        // exactly the weight given back.
                        var newOpen = new OpenedProductItem
                        {
                            ProductId = product.Id,
                            InitialWeight = weightSold,
                            RemainingWeight = weightSold,
                            OpenedAt = DateTime.UtcNow
                        };
                        context.OpenedProductItems.Add(newOpen);
                    }
                }
                else
                {
                    product.Quantity += quantityInBaseUnits;
                }

                var movement = new StockMovement
                {
                    ProductId = product.Id,
                    Type = MovementType.Return,
                    Quantity = quantityInBaseUnits,
                    BalanceBefore = oldBalance,
                    BalanceAfter = product.Quantity,
                    Reason = "Void Invoice #" + invoice.InvoiceNumber + ": " + reason,
                    Date = DateTime.UtcNow,
                    UserId = userId,
                    Reference = invoice.InvoiceNumber
                };
                context.StockMovements.Add(movement);
            }
        }

        // 3. Handle Cash Drawer or Debt
        if (invoice.PaymentType == PaymentType.Cash)
        {
            // The drawer setting defaults to enabled. When it is on, a cash void needs an open
            // session and throws before anything is saved.
            var cashDrawerEnabled = await _settingsService.GetSettingAsync("CashDrawer.IsEnabled", true);
            if (cashDrawerEnabled)
            {
                if (!currentSessionId.HasValue)
                    throw new InvalidOperationException(_localizer.Get("Invoice_Legacy_196"));

                var currentSession = await context.CashDrawerSessions.FindAsync(currentSessionId.Value);
                if (currentSession == null || currentSession.ClosedAt != null)
                    throw new InvalidOperationException(_localizer.Get("Invoice_Legacy_197"));
            }

            // The payout is recorded only with a positive session id. It takes the full invoice
            // total out of the drawer.
            if (currentSessionId.HasValue && currentSessionId.Value > 0)
            {
                var cashDrawerTransaction = new CashDrawerTransaction
                {
                    CashDrawerSessionId = currentSessionId.Value,
                    Amount = -invoice.Total,
                    Type = CashDrawerTransactionType.VoidSale,
                    Reason = string.Format(_localizer.Get("Invoice_Legacy_198", "en"), invoice.InvoiceNumber, reason), // Void Invoice #{InvoiceNumber}: {reason}
                    Date = DateTime.UtcNow,
                    UserId = userId.ToString(),
                    UserName = _authService.CurrentUser?.FullName ?? "Unknown",
                    InvoiceId = invoice.Id
                };
                context.CashDrawerTransactions.Add(cashDrawerTransaction);
            }
        }
        else if (invoice.PaymentType == PaymentType.Debt)
        {
            if (invoice.CustomerId.HasValue)
            {
                var customer = await context.Customers.FindAsync(invoice.CustomerId.Value);
                if (customer != null)
                {
                    // Removes the full invoice total from the customer's debt, mirroring the
                    // amount added when the sale was created.
                    customer.TotalDebt -= invoice.Total;
                }
            }
        }

        // 4. Mark Invoice as Cancelled
        invoice.Status = InvoiceStatus.Cancelled;
        // Status and all the changes above are saved together. The audit entry, which passes
        // "User" as the name, is written only after the save succeeds.
        await context.SaveChangesAsync();
        
        // 5. Audit
        var itemsSnapshot = System.Text.Json.JsonSerializer.Serialize(new
        {
            Reason = reason,
            Total = invoice.Total,
            UserId = userId,
            PaymentMethod = invoice.PaymentType.ToString()
        });

        await _auditService.LogExplicitAsync(
            userId,
            "User",
            AuditActionType.InvoiceVoided,
            entityName: "Invoice",
            entityId: invoice.Id.ToString(),
            details: _localizer.Get("Invoice_Legacy_199", "en"), // Invoice cancelled (permanent operation)
            newValues: itemsSnapshot
        );
    }

    /// <summary>
    /// Works like VoidInvoiceAsync but flags the invoice as deleted instead of changing its status.
    /// Deleting twice throws.
    /// </summary>
    public async Task SoftDeleteInvoiceAsync(int invoiceId, int userId, string reason, int? currentSessionId = null)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        
        // 1. Get Invoice with Items
        var invoice = await context.Invoices
            .Include(i => i.Items)
            .FirstOrDefaultAsync(i => i.Id == invoiceId);
            
        if (invoice == null) throw new ArgumentException("Invoice not found");
        if (invoice.IsDeleted) throw new InvalidOperationException("Invoice is already deleted.");

        // A voided invoice has already had its stock and money reversed, so only the delete flags
        // are set and a separate audit entry is written.
        if (invoice.Status == InvoiceStatus.Cancelled)
        {
            // If it's already voided, we just mark it as deleted (stock/cash already restored)
            invoice.IsDeleted = true;
            invoice.DeletedAt = DateTime.UtcNow;
            invoice.DeletedReason = reason;
            await context.SaveChangesAsync();
            
            var itemsSnapshot2 = System.Text.Json.JsonSerializer.Serialize(new
            {
                Reason = reason,
                Total = invoice.Total,
                UserId = userId,
                PaymentMethod = invoice.PaymentType.ToString(),
                WasAlreadyVoided = true
            });

            await _auditService.LogExplicitAsync(
                userId,
                "User",
                AuditActionType.DeleteInvoice,
                entityName: "Invoice",
                entityId: invoice.Id.ToString(),
                details: "Soft Delete Invoice #" + invoice.InvoiceNumber + " (Previously Voided)",
                newValues: itemsSnapshot2
            );
            return;
        }

        // 2. Restore Stock
        foreach (var item in invoice.Items)
        {
            var product = await context.Products.Include(p => p.OpenedItems).FirstOrDefaultAsync(p => p.Id == item.ProductId);
            if (product != null)
            {
                decimal oldBalance = product.Quantity;
                decimal quantityInBaseUnits = item.Quantity * item.ConversionFactor;

                // Weighed bulk returns in grams to the newest used opened sack, or to a new sack
                // of that exact weight, leaving product.Quantity as it was.
                if (product.IsBreakableBulk && item.UnitType == UnitType.Weight)
                {
                    decimal weightSold = Helpers.WeightUnit.Grams(quantityInBaseUnits, await Helpers.WeightUnit.IsKilogramsAsync(_settingsService));
                    var lastOpen = product.OpenedItems
                        .Where(o => o.RemainingWeight < o.InitialWeight)
                        .OrderByDescending(o => o.OpenedAt)
                        .FirstOrDefault();

                    if (lastOpen != null)
                    {
                        lastOpen.RemainingWeight += weightSold;
                    }
                    else
                    {
                        var newOpen = new OpenedProductItem
                        {
                            ProductId = product.Id,
                            InitialWeight = weightSold,
                            RemainingWeight = weightSold,
                            OpenedAt = DateTime.UtcNow
                        };
                        context.OpenedProductItems.Add(newOpen);
                    }
                }
                else
                {
                    product.Quantity += quantityInBaseUnits;
                }

                var movement = new StockMovement
                {
                    ProductId = product.Id,
                    Type = MovementType.Return,
                    Quantity = quantityInBaseUnits,
                    BalanceBefore = oldBalance,
                    BalanceAfter = product.Quantity,
                    Reason = "Delete Invoice #" + invoice.InvoiceNumber + ": " + reason,
                    Date = DateTime.UtcNow,
                    UserId = userId,
                    Reference = invoice.InvoiceNumber
                };
                context.StockMovements.Add(movement);
            }
        }

        // 3. Handle Cash Drawer or Debt
        if (invoice.PaymentType == PaymentType.Cash)
        {
            // Same session rule as a void: with the drawer enabled, a cash delete needs an open
            // session and throws before saving.
            var cashDrawerEnabled = await _settingsService.GetSettingAsync("CashDrawer.IsEnabled", true);
            if (cashDrawerEnabled)
            {
                if (!currentSessionId.HasValue)
                    throw new InvalidOperationException(_localizer.Get("Invoice_Legacy_196"));

                var currentSession = await context.CashDrawerSessions.FindAsync(currentSessionId.Value);
                if (currentSession == null || currentSession.ClosedAt != null)
                    throw new InvalidOperationException(_localizer.Get("Invoice_Legacy_197"));
            }

            // The full total is paid out of the drawer when a positive session id is given.
            if (currentSessionId.HasValue && currentSessionId.Value > 0)
            {
                var cashDrawerTransaction = new CashDrawerTransaction
                {
                    CashDrawerSessionId = currentSessionId.Value,
                    Amount = -invoice.Total,
                    Type = CashDrawerTransactionType.VoidSale,
                    Reason = "Delete Invoice #" + invoice.InvoiceNumber + ": " + reason,
                    Date = DateTime.UtcNow,
                    UserId = userId.ToString(),
                    UserName = _authService.CurrentUser?.FullName ?? "Unknown",
                    InvoiceId = invoice.Id
                };
                context.CashDrawerTransactions.Add(cashDrawerTransaction);
            }
        }
        else if (invoice.PaymentType == PaymentType.Debt)
        {
            if (invoice.CustomerId.HasValue)
            {
                var customer = await context.Customers.FindAsync(invoice.CustomerId.Value);
                if (customer != null)
                {
                    // Lowers the customer's debt by the whole invoice total.
                    customer.TotalDebt -= invoice.Total;
                }
            }
        }

        // 4. Mark Invoice as Deleted
        invoice.IsDeleted = true;
        // Status stays as it was, so the invoice is marked only by IsDeleted, DeletedAt and
        // DeletedReason.
        invoice.DeletedAt = DateTime.UtcNow;
        invoice.DeletedReason = reason;
        await context.SaveChangesAsync();

        // 5. Audit
        var itemsSnapshot = System.Text.Json.JsonSerializer.Serialize(new
        {
            Reason = reason,
            Total = invoice.Total,
            UserId = userId,
            PaymentMethod = invoice.PaymentType.ToString()
        });

        await _auditService.LogExplicitAsync(
            userId,
            "User",
            AuditActionType.DeleteInvoice,
            entityName: "Invoice",
            entityId: invoice.Id.ToString(),
            details: "Soft Delete Invoice #" + invoice.InvoiceNumber,
            newValues: itemsSnapshot
        );
    }

    /// <summary>
    /// The user id passed in is replaced with the signed-in user's id. The call throws when nobody
    /// is signed in.
    /// </summary>
    public async Task<Invoice> ProcessInvoiceAsync(Invoice invoice, int? sessionId = null)
    {
        var currentUser = _authService.CurrentUser;
        if (currentUser == null) throw new UnauthorizedAccessException(_localizer.Get("Invoice_Legacy_200")); // No authenticated user found
        
        invoice.UserId = currentUser.Id;
        
        await using var context = await _contextFactory.CreateDbContextAsync();
        return await CreateInvoiceInternalAsync(context, invoice);
    }

    /// <summary>
    /// Selects on customer, on-account payment type and Completed status only, newest first,
    /// untracked.
    /// </summary>
    public async Task<IEnumerable<Invoice>> GetUnpaidByCustomerIdAsync(int customerId)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Invoices
            .AsNoTracking()
            .Where(i => i.CustomerId == customerId && i.PaymentType == PaymentType.Debt && i.Status == InvoiceStatus.Completed)
            .OrderByDescending(i => i.Date)
            .ToListAsync();
    }
}
