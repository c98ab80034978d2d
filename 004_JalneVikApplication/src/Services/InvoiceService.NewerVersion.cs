/*
 * Records sales, returns, exchanges, voids and soft deletes of invoices, with the stock movements,
 * ledger entries, cash-drawer transactions and sync events that go with them. Each public method
 * opens its own migrated context and disposes it on return. CreateInvoiceAsync,
 * ProcessInvoiceAsync and ExchangeItemAsync all end in SaveInvoiceAsync, which adjusts prices and
 * costs from the resolved movements, deducts stock and saves. It then queues sync, loyalty and
 * audit work, and any failure in those follow-up steps is swallowed. Void and delete reverse stock
 * through UpdateStockAfterSaleAsync with restore set and post a credit ledger entry in a single
 * save, while ReturnItemAsync builds a return invoice, refunds it and can restock.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Helpers;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    /// <summary>
    /// Supplies localized remarks and error messages, and the piece unit name that stock movements
    /// compare BaseUnitName against.
    /// </summary>
    private readonly IStringLocalizer _loc;
    /// <summary>
    /// Every method creates its own context from this factory and disposes it before returning, so
    /// entities returned by one call are not tracked by the next.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly ISettingsService _settingsService;
    private readonly IAuditService _auditService;
    /// <summary>
    /// Used only for the VoidAnyInvoice and DeleteAnyInvoice permission checks when no cash session
    /// id is supplied.
    /// </summary>
    private readonly IAuthService _authService;
    /// <summary>
    /// Used only in SaveInvoiceAsync, to open a cash session before a sale with a positive
    /// PaymentAmount is saved.
    /// </summary>
    private readonly ICashDrawerService _cashDrawerService;
    /// <summary>
    /// Called only after the sale has been saved, inside the block whose failures are swallowed.
    /// </summary>
    private readonly ILoyaltyService _loyaltyService;

    public InvoiceService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        ISettingsService settingsService,
        IAuditService auditService,
        IAuthService authService,
        ICashDrawerService cashDrawerService,
        ILoyaltyService loyaltyService,
        IStringLocalizer localizer)
    {
        _loc = localizer;
        _contextFactory = contextFactory;
        _settingsService = settingsService;
        _auditService = auditService;
        _authService = authService;
        _cashDrawerService = cashDrawerService;
        _loyaltyService = loyaltyService;
    }
    /// <summary>
    /// When CardAmount is positive, swaps any earlier card fee for a freshly computed one and
    /// recomputes the totals; otherwise the invoice is saved with the totals it came with.
    /// </summary>
    public async Task<Invoice> CreateInvoiceAsync(Invoice invoice)
    {
        // The scope stays open through SaveInvoiceAsync, which saves through scope.Context, so the
        // fee changes and the sale are written by the same context.
        await using var scope = await _contextFactory.CreateMigratedContextAsync();

        // Add card fee
        if (invoice.CardAmount > 0)
        {
            // feeType decides how fee.Amount is read below: 2 means a flat amount, and any other
            // value means a percentage of CardAmount.
            var (fee, feeType) = await ResolveCardFeeAsync(scope, invoice.CardAmount);

            // If there is an existing card fee, remove it before adding the new one.
            var existingCardFee = invoice.InvoiceCharges
                .FirstOrDefault(c => c.ChargeTypeId == null && c.Label == fee.Label);
            // The charge is removed from both the invoice and the context so the old row is
            // deleted, not just detached. It is matched as a charge with no ChargeTypeId and the
            // same label.
            if (existingCardFee != null)
            {
                invoice.InvoiceCharges.Remove(existingCardFee);
                scope.Context.InvoiceCharges.Remove(existingCardFee);
            }

            // Example: CardAmount 250 with fee.Amount 2 and a percentage type gives round(250 ×
            // 0.02, 2) = 5.00; with feeType 2 the fee stays at a flat 2.
            fee.Amount = feeType == 2 ? fee.Amount : Math.Round(invoice.CardAmount * (fee.Amount / 100m), 2);
            invoice.InvoiceCharges.Add(fee);
            // Sums every charge on the invoice, tax charges included, not just the card fee; Total
            // is then SubTotal plus that sum.
            invoice.ExtraChargeAmount = invoice.InvoiceCharges.Sum(c => c.Amount);
            invoice.Total = invoice.SubTotal + invoice.ExtraChargeAmount;
        }

        return await SaveInvoiceAsync(scope.Context, invoice);

    }

    /// <summary>
    /// Persists an invoice with its items and movements, then does the follow-up work. It returns
    /// the same instance with DirtyState cleared.
    /// </summary>
    private async Task<Invoice> SaveInvoiceAsync(JalneVikDbContext v, Invoice invoice)
    {
        // Track whether this call created the invoice.
        var wasNew = invoice.Id == 0;

        // Open cash drawer if payment method is cash
        if (invoice.PaymentAmount > 0)
        {
            // A failed session open throws before anything is added to the context, so nothing of
            // the sale is saved.
            var result = await _cashDrawerService.OpenCashSessionIfNeeded(invoice);
            if (!result.success) throw new OpenDawerException();
        }

        // Resolve opened product transactions (sell small portions from big container)
        var allMovements = new Dictionary<Invoice, Task<List<StockMovement>>>();
        // Keyed by invoice Id. For a new invoice that is still 0 here, and the lookup at the top
        // of the loop also runs before any save, so both sides use the same key.
        var allPrices = new Dictionary<int, Dictionary<int, ResolvedUnitData>>();
        // movements is a task, awaited only inside the loop below. resolved maps product unit ids
        // to the price and unit data to reapply to open-product lines.
        var (movements, resolved) = await ResolveOpenedProductMovementsAsync(v, invoice);
        allMovements.Add(invoice, movements);
        // Invoices with no resolved units get no entry, so the lookup below returns null and the
        // override branch is skipped.
        if(resolved.Count > 0) allPrices.Add(invoice.Id, resolved);

        // Save invoice + items + movements. Stock deduction comes from the resolver's
        // pre-computed movements.
        invoice.Timestamp = DateTime.UtcNow;
        // Update on an existing invoice marks the attached graph as modified, not just the invoice
        // row.
        if (wasNew) v.Invoices.Add(invoice); else v.Invoices.Update(invoice);
        // allMovements has exactly one entry, so this loop runs once, for this invoice.
        foreach (var (inv, moveTask) in allMovements)
        {
            var moves = await moveTask;
            var resolvedMap = allPrices.GetValueOrDefault(inv.Id);
            var stockedItems = new List<(InvoiceItem item, List<StockMovement> movs)>();
            var productIds = new HashSet<int>();
            foreach (var item in inv.Items)
            {
                // Every line is kept in stockedItems, even one without movements, so the Items
                // list rebuilt below still holds all lines.
                var itemMoves = moves.Where(m => m.InvoiceItemId == item.Id).ToList();
                stockedItems.Add((item, itemMoves));
                if (!itemMoves.Any()) continue;
                foreach (var m in itemMoves)
                {
                    // Adds to any CostAtTimeOfSale already set; ProcessInvoiceAsync presets it
                    // before calling this method. For example, a movement of −0.5 at 4.00 adds
                    // −2.00.
                    item.CostAtTimeOfSale += m.QuantityChange * m.CostPrice;
                    productIds.Add(m.ProductId);
                }
                // Restore per-sale price overrides for open-product items (resolver doesn't apply them)
                if (resolvedMap != null && item.ProductUnitId.HasValue && resolvedMap.TryGetValue(item.ProductUnitId.Value, out var r))
                {
                    // Reapplies the resolved price only when it differs from the line price.
                    // Example: resolved 12 over a unit price of 10 gives ratio 1.2, so a movement
                    // cost of 5 becomes 6 and Total becomes Quantity × 12. Cost is then recomputed
                    // from scratch, replacing the sum built above.
                    if (r.Price != item.UnitPrice)
                    {
                        // Falls back to a ratio of 1 when either price is zero or negative, which
                        // avoids dividing by zero and leaves movement costs unchanged.
                        var ratio = (r.Price > 0 && item.UnitPrice > 0) ? r.Price / item.UnitPrice : 1;
                        foreach (var m in itemMoves) m.CostPrice *= ratio;
                        item.UnitPrice = r.Price;
                        item.Discount = 0;
                        item.IsPriceOverridden = false;
                        item.Total = item.Quantity * r.Price;
                        item.CostAtTimeOfSale = itemMoves.Sum(m => m.QuantityChange * m.CostPrice);
                    }
                    // Runs whether or not the price changed, so every movement of a resolved-unit
                    // line carries the resolved unit id and name.
                    Normalization.WithoutTracking(v, () =>
                    {
                        foreach (var m in itemMoves) { m.ProductUnitId = r.Id; m.UnitName = r.UnitName; }
                    });
                }
                // Plain weighed items: if the variant price was committed during resolution
                // (PricesCommitted), the ledger price is now in VariantPrice and must NOT be
                // applied again here — only apply VariantPrice directly. Otherwise fall back
                // to the PriceLedger ratio application.
                else if (!item.ProductUnitId.HasValue && !item.IsPriceOverridden && Normalization.ResolvePriceLedger)
                {
                    // Read untracked, only to check the pricing method. A line without ProductId
                    // yields null, and the PerUnit check below then fails.
                    var product = item.ProductId.HasValue ? await v.Products.AsNoTracking().FirstOrDefaultAsync(p => p.Id == item.ProductId.Value) : null;
                    if (product?.PricingMethod == PricingMethod.PerUnit)
                    {
                        // With committed prices, the base variant price (the row with no
                        // ProductUnitId) is used; otherwise the newest PriceLedger entry is used.
                        // This way the ledger price is never applied twice.
                        if (Normalization.PricesCommitted)
                        {
                            // Already committed — just read VariantPrice
                            var price = await v.VariantPrices
                                .Where(vp => vp.ProductId == product.Id && vp.ProductUnitId == null)
                                .Select(vp => (decimal?)vp.Price).FirstOrDefaultAsync();
                            // No variant row, or one equal to the line price, leaves the line as
                            // it is. Example: variant price 9 over a line price of 10 scales costs
                            // by 0.9 and gives Total = Quantity × 9.
                            if (price != null && price.Value != item.UnitPrice)
                            {
                                // A zero line price gives a ratio of 1, so costs are kept while
                                // the price is replaced.
                                var ratio = item.UnitPrice != 0 ? price.Value / item.UnitPrice : 1;
                                Normalization.WithoutTracking(v, () =>
                                {
                                    foreach (var m in itemMoves) m.CostPrice *= ratio;
                                });
                                item.UnitPrice = price.Value;
                                item.Discount = 0;
                                item.Total = item.Quantity * price.Value;
                                item.CostAtTimeOfSale = itemMoves.Sum(m => m.QuantityChange * m.CostPrice);
                            }
                        }
                        else
                        {
                            // Takes NewStandardPrice from the ledger entry with the latest
                            // Timestamp for this product. If there is none, the result is null and
                            // the line stays as it is.
                            var legacy = await v.PriceLedgers
                                .Where(l => l.ProductId == product.Id)
                                .OrderByDescending(l => l.Timestamp)
                                .Select(l => l.NewStandardPrice)
                                .FirstOrDefaultAsync();
                            if (legacy != null && legacy.Value != item.UnitPrice)
                            {
                                // Same ratio rule as the variant branch: a zero line price keeps
                                // costs unchanged.
                                var ratio = item.UnitPrice != 0 ? legacy.Value / item.UnitPrice : 1;
                                Normalization.WithoutTracking(v, () =>
                                {
                                    foreach (var m in itemMoves) m.CostPrice *= ratio;
                                });
                                item.UnitPrice = legacy.Value;
                                item.Discount = 0;
                                item.Total = item.Quantity * legacy.Value;
                                item.CostAtTimeOfSale = itemMoves.Sum(m => m.QuantityChange * m.CostPrice);
                            }
                        }
                    }
                }
            }
            // Products are loaded tracked here, unlike above, so the StockQuantity change is
            // written by the save below.
            foreach (var pid in productIds)
            {
                var product = await v.Products.FirstOrDefaultAsync(p => p.Id == pid);
                // Subtracts the summed QuantityChange of all this product's movements on the
                // invoice; for example, stock 10 with movements summing 1.5 becomes 8.5. Products
                // that are not trackable keep their stock.
                if (product?.IsTrackable == true)
                    product.StockQuantity = product.StockQuantity - stockedItems.SelectMany(s => s.movs).Where(m => m.ProductId == pid).Sum(m => m.QuantityChange);
            }
            // Reassigns the same items, in the same order, as a new list.
            inv.Items = stockedItems.Select(s => s.item).ToList();
            // Movements are added after the invoice is in the context, so EF can link them to
            // their lines when saving.
            v.StockMovements.AddRange(stockedItems.SelectMany(s => s.movs));
        }

        // Save + commit
        await v.SaveChangesAsync();

        // Everything in this block runs after the sale is committed, when invoice.Id is already
        // assigned; an exception anywhere here skips the remaining steps.
        try
        {
            Normalization.ProcessPendingUpdates();

            // Enqueue sync job to send invoice to API
            var uploadJob = new SyncStagingEvent
            {
                EntityType = EntityType.Invoice,
                EntityLocalId = invoice.Id,
            };
            AppSyncQueue.CreateStagingEvent(v, uploadJob);
            // This second save persists the staging event queued just above.
            await v.SaveChangesAsync();

            // Add loyalty points after sale is committed
            await _loyaltyService.AddPointsForSaleAsync(invoice);

            // Audit for this invoice.
            await _auditService.EnqueueAuditAsync<Invoice>(inv =>
            {
                inv.InvoiceId = invoice.Id;
                inv.IsNew = wasNew;
            }, SecurityContext.UserId, v);
        }
        catch
        {
            // The sale is already committed; a failure in these follow-up steps
            // must not fail it.
        }

        // Cleared even when the follow-up block failed, because the sale itself is saved.
        invoice.DirtyState = false;
        return invoice;
    }

    /// <summary>
    /// Returns null when no invoice has the id. A deleted invoice is still returned, but its items'
    /// Product is not loaded.
    /// </summary>
    public async Task<Invoice?> GetByIdAsync(int id)
    {
        await using var scope = await _contextFactory.CreateMigratedContextAsync();
        var v = scope.Context;
        var invoice = await v.Invoices
            .Include(i => i.Items)
            .Include(i => i.InvoiceCharges)
            .Include(i => i.User)
            .Include(i => i.Customer)
            .FirstOrDefaultAsync(i => i.Id == id);

        if (invoice != null && !invoice.IsDeleted)
        {
            foreach (var item in invoice.Items)
            {
                // Issues one query per line. Lines without a ProductId get a null Product.
                item.Product = item.ProductId.HasValue ? await v.Products.Include(p => p.Category).FirstOrDefaultAsync(p => p.Id == item.ProductId.Value) : null;
            }
        }

        return invoice;

    }

    /// <summary>
    /// TimeZoneHelper.Today is a local date. The stored timestamps are filtered by a window running
    /// from the previous day to two days ahead, which covers any UTC offset within a day, and are
    /// then kept only if their local time falls on today. Example: at UTC+3, a sale stored at 22:30
    /// UTC on the previous day is 01:30 local today and is kept.
    /// </summary>
    public async Task<List<Invoice>> GetTodayInvoicesAsync()
    {
        // Query a wider UTC window, then filter in memory to the exact local day.
        var today = TimeZoneHelper.Today;
        var queryFrom = today.AddDays(-1);
        var queryTo = today.AddDays(2);

        await using var v = await _contextFactory.CreateMigratedContextAsync();
        var raw = await v.Context.Invoices
            .Include(i => i.Items)
            .Include(i => i.Customer)
            .Where(i => i.Timestamp >= queryFrom && i.Timestamp < queryTo)
            .ToListAsync();
        // The exact-day check happens in memory, after conversion to local time, since it cannot
        // be expressed against the UTC column.
        return raw.Where(inv =>
        {
            var t = TimeZoneHelper.ToLocal(inv.Timestamp);
            return t >= today && t < today.AddDays(1);
        }).ToList();
    }

    /// <summary>
    /// Both bounds are inclusive and compared in local time. A sale stored at 23:00 UTC on the day
    /// before from falls inside the widened query and is kept if its local time is on or after
    /// from.
    /// </summary>
    public async Task<List<Invoice>> GetByDateRangeAsync(DateTime from, DateTime to)
    {
        // Query a window one day wider on each side, then filter in memory to the
        // exact local range.
        var windowFrom = from.AddDays(-1);
        var windowTo = to.AddDays(1);

        await using var v = await _contextFactory.CreateMigratedContextAsync();
        var raw = await v.Context.Invoices
            .Include(i => i.Items)
            .Include(i => i.Customer)
            .Where(i => i.Timestamp >= windowFrom && i.Timestamp <= windowTo)
            .ToListAsync();
        return raw.Where(inv =>
        {
            var t = TimeZoneHelper.ToLocal(inv.Timestamp);
            return t >= from && t <= to;
        }).ToList();
    }

    /// <summary>
    /// Returns the UTC bounds of the current day without awaiting anything.
    /// </summary>
    private async Task<(DateTime start, DateTime end)> GetDayBoundsAsync()
    {
        return TimeZoneHelper.DayBoundsUtc();
    }

    /// <summary>
    /// The next number is the count of all invoices timestamped within today's UTC bounds plus 1,
    /// including voided, deleted and return invoices; with 14 so far, it returns 15. Nothing is
    /// stored, so the number only advances once another invoice in those bounds is saved.
    /// </summary>
    private async Task<int> GetNextOrderNumberAsync(JalneVikDbContext v)
    {
        var (start, end) = await GetDayBoundsAsync();
        return await v.Invoices.CountAsync(i => i.Timestamp >= start && i.Timestamp < end) + 1;
    }

    public async Task<int> ReserveOrderNumberAsync()
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        return await ReserveNumberAsync(v.Context, null);
    }

    /// <summary>
    /// Returns nextNum when it has a value; otherwise the count-based next number.
    /// ReserveOrderNumberAsync always passes null.
    /// </summary>
    private async Task<int> ReserveNumberAsync(JalneVikDbContext v, int? nextNum)
    {
        // Use the caller's number, or generate the next one.
        int num = nextNum ?? await GetNextOrderNumberAsync(v);

        return num;
    }

    /// <summary>
    /// Formats prefix-yyMM-count from the current UTC month and the daily order number. When
    /// invoices this month are referenced by another invoice, a suffix is appended: prefix S, next
    /// 7 and two referenced invoices give S-yyMM-7/2R.
    /// </summary>
    public async Task<string> GenerateInvoiceNumberAsync()
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        var next = await GetNextOrderNumberAsync(v.Context);
        var storePrefix = await _settingsService.Get<AppBusinessSettings>(AppBusinessSettings.KeyName);

        var prefix = storePrefix.InvoiceStorePrefix;
        var now = DateTime.UtcNow;
        // Start of the current UTC month; the count below covers this month only, while next
        // counts only today.
        var currMonthStart = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);

        // Counts this month's non-deleted invoices that some other invoice points to through
        // RefInvoiceId.
        var partialUnitSoldCount = await v.Context.Invoices
          .Where(i => !i.IsDeleted)
          .CountAsync(i => i.Timestamp >= currMonthStart && i.Timestamp < currMonthStart.AddMonths(1) && v.Context.Invoices.Any(e => e.RefInvoiceId == i.Id));

        string countStr = $"{next}";
        if (partialUnitSoldCount > 0) countStr = $"{next}/{partialUnitSoldCount}R";

        return $"{prefix}-{now:yyMM}-{countStr}";
    }
    /// <summary>
    /// Stamps the current UTC time and inserts the invoice; after the save, the returned entity
    /// carries its generated Id.
    /// </summary>
    public async Task<SuspendedInvoice> SuspendInvoiceAsync(SuspendedInvoice suspended)
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        suspended.Timestamp = DateTime.UtcNow;
        v.Context.SuspendedInvoices.Add(suspended);
        await v.Context.SaveChangesAsync();
        return suspended;
    }

    public async Task<List<SuspendedInvoice>> GetSuspendedInvoicesAsync()
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        return await v.Context.SuspendedInvoices.ToListAsync();
    }

    public async Task<SuspendedInvoice?> GetSuspendedInvoiceByIdAsync(int id)
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        // FindAsync looks up by primary key and yields null when no row matches.
        return await v.Context.SuspendedInvoices.FindAsync(id);
    }

    /// <summary>
    /// Returns false when no suspended invoice has the id, and true after removing and saving it.
    /// </summary>
    public async Task<bool> DeleteSuspendedInvoiceAsync(int id)
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        var suspended = await v.Context.SuspendedInvoices.FindAsync(id);
        if (suspended != null)
        {
            v.Context.SuspendedInvoices.Remove(suspended);
            await v.Context.SaveChangesAsync();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs the private overload in a fresh context with restore left false.
    /// </summary>
    public async Task UpdateStockAfterSaleAsync(List<InvoiceItem> items, int userId)
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        await UpdateStockAfterSaleAsync(v.Context, items, userId);
    }

    /// <summary>
    /// Adds one stock movement per line, and an audit entry, to the caller's context without
    /// saving; void and delete save it together with their own changes. With restore, the quantity
    /// is put back as a Return instead of taken out as a Sale.
    /// </summary>
    private async Task UpdateStockAfterSaleAsync(JalneVikDbContext v, List<InvoiceItem> items, int userId, bool restore = false)
    {
        foreach (var item in items)
        {
            // Lines with zero or negative quantity, or without a product, produce no movement.
            if (item.Quantity <= 0 || item.ProductId == null) continue; // never expand stock for zero-qty items

            var movement = new StockMovement
            {
                // A void or delete (restore) puts the sold quantity back as a return.
                QuantityChange = restore ? item.Quantity : -item.Quantity,
                MovementType = restore ? StockMovementType.Return : StockMovementType.Sale,
                ProductId = item.ProductId!.Value,
                UserId = userId,
                Timestamp = DateTime.UtcNow,
                InvoiceItemId = item.Id,
                BaseUnitName = item.BaseUnitName == _loc.Get(LanguageKeys.All.Piece) ? null : item.BaseUnitName,
                PackedUnitName = null,
                PackFactor = null,
                UnitName = null,
                Weight = null,
            };

            // A line with a unit takes its pack name, factor and unit id from that unit, and
            // throws when the unit no longer exists.
            if (item.ProductUnitId.HasValue)
            {
                var productUnit = await v.ProductUnits.FirstOrDefaultAsync(u => u.Id == item.ProductUnitId.Value) ?? throw new ProductNotFoundException();
                movement.PackedUnitName = productUnit.Name;
                movement.PackFactor = productUnit.Factor;
                movement.ProductUnitId = productUnit.Id;
                movement.UnitName = productUnit.Name;
                // A unit tracked separately under a parent base unit is recorded as a tracked
                // variant of that parent.
                if (productUnit.IsTrackedSeparately && productUnit.ParentBaseUnitId.HasValue)
                {
                    movement.ParentBaseUnitId = productUnit.ParentBaseUnitId!.Value;
                    movement.TrackedVariant = 1;
                }
            }
            else
            {
                // Without a unit, the packed name equals the base name, which is null when the
                // base unit is the localized piece.
                movement.PackedUnitName = movement.BaseUnitName;
            }

            // A unit with a null or 1 factor counts as the base unit itself: its id moves to
            // ParentBaseUnitId and TrackedVariant becomes 0. This overrides what the
            // tracked-separately branch set.
            if (movement.ProductUnitId.HasValue && (movement.PackFactor == null || movement.PackFactor == 1))
            {
                movement.ParentBaseUnitId = movement.ProductUnitId;
                movement.ProductUnitId = null;
                movement.TrackedVariant = 0;
            }

            // Always true here, since lines without a product were skipped at the top of the loop.
            if (item.ProductId != null)
            {
                var product = await v.Products.FirstOrDefaultAsync(p => p.Id == item.ProductId.Value) ?? throw new ProductNotFoundException();
                decimal unitCost = 0;

                if (product.PricingMethod == PricingMethod.PerPackageWeightBased)
                {
                    var packageUnits = await v.ProductUnits
                        .Where(u => u.ProductId == product.Id)
                        .OrderBy(u => u.Weight)
                        .ToListAsync();

                    // Package units are passed lightest first. When this produces movements, the
                    // line's own sale or return movement is put in front and the cost and
                    // estimated-price steps below are skipped. Only that movement is audited.
                    var (movements, _, _, _) = await v.SaveOpenedProductTransactions(false, product.Id, item.Quantity, item.ProductUnitId, packageUnits);
                    // continue also skips the Add and audit at the end of the loop, so the line
                    // movement is added only once, through AddRangeAsync.
                    if (movements.Any())
                    {
                        movements.Insert(0, movement);
                        await v.StockMovements.AddRangeAsync(movements);
                        await _auditService.EnqueueAuditAsync<StockMovement>(movement);
                        continue;
                    }
                }

                if (item.ProductUnitId.HasValue)
                {
                    // A line sold in a unit resolves its cost from the unit id and the sold
                    // quantity.
                    unitCost = await v.ResolveBaseCostAsync(item.ProductUnitId.Value, item.Quantity);
                }
                else
                {
                    // A base-unit line uses the resolved cost of one unit while stock is positive,
                    // and LatestStandardPrice once stock is zero or below.
                    unitCost = product.StockQuantity > 0 ? await v.ResolveBaseCostAsync(product.Id, 1) : product.LatestStandardPrice;
                }
                movement.CostPrice = Math.Round(unitCost, 2);
                // The sold quantity counts negative, so a cost of 2.346 rounds to 2.35 and selling 3
                // gives −7.05.
                item.CostAtTimeOfSale = movement.CostPrice * -item.Quantity;

                // Runs for restores too, so a void or delete also records the line's unit price as
                // an estimated sale price.
                v.UpdateEstimatedPriceOfSale(product.Id, item.ProductUnitId, item.UnitPrice);
            }

            v.StockMovements.Add(movement);

            await _auditService.EnqueueAuditAsync<StockMovement>(movement, userId,v);
        }
    }

    /// <summary>
    /// Returns silently for a missing, voided or deleted invoice. Otherwise it checks ownership,
    /// restores stock, posts a credit ledger entry for the full Total, marks the invoice voided and
    /// audits. All of it is written by one save at the end, so if that save fails nothing persists.
    /// </summary>
    public async Task VoidInvoiceAsync(int invoiceId, int userId, string reason, int? currentSessionId = null)
    {
        await using var scope = await _contextFactory.CreateMigratedContextAsync();
        var v = scope.Context;

        var invoice = await v.Invoices
            .Include(i => i.Items)
            .Include(i => i.InvoiceCharges)
            .FirstOrDefaultAsync(i => i.Id == invoiceId);

        if (invoice == null || invoice.IsVoided || invoice.IsDeleted)
            return; // Already voided or deleted

        // Check ownership
        if (currentSessionId.HasValue)
        {
            // The session comes from the invoice itself, or else from its Sale cash-drawer
            // transaction. If neither yields one, it stays null, fails the comparison below and
            // throws.
            var invoiceSessionId = invoice.CashSessionId
                ?? await v.CashDrawerTransactions
                    .Where(t => t.InvoiceId == invoiceId && t.Type == CashDrawerTransactionType.Sale)
                    .AutoFilter()
                    .Select(t => (int?)t.CashDrawerSessionId)
                    .FirstOrDefaultAsync();
            if (invoiceSessionId != currentSessionId)
                throw new InvoiceNotPermittedException(_loc.Get(LanguageKeys.Responses.Voiding_Belongs_To_Another_Session));
        }
        else if (invoice.UserId != userId &&
                    !await _authService.HasPermissionAsync(SecurityContext.Permission.VoidAnyInvoice))
        {
            throw new InvoiceNotPermittedException(_loc.Get(LanguageKeys.Responses.Permission_Void_Invoices));
        }

        // Stock and ledger changes are saved together with the void below.
        await UpdateStockAfterSaleAsync(v, invoice.Items.ToList(), userId, restore: true);
        // The credit equals the whole invoice Total, charges included. The default reason is used
        // only when reason is null.
        await LedgerEntryAllocator.CreateForInvoice(
            v,
            invoice,
            entryType: SubscriberLedgerEntryType.InvoiceVoided,
            direction: SubscriberLedgerEntryDirection.Credit,
            amount: invoice.Total,
            reason: reason ?? "Invoice voided");

        // Mark as voided
        invoice.IsVoided = true;
        invoice.VoidReason = reason;
        invoice.VoidedAt = DateTime.UtcNow;
        invoice.VoidedBy = userId;
        v.Invoices.Update(invoice);

        // Enqueue audit log
        await _auditService.EnqueueAuditAsync<Invoice>(inv =>
        {
            inv.InvoiceId = invoice.Id;
            inv.IsVoided = true;
        },userId,v);

        await v.SaveChangesAsync();
    }

    /// <summary>
    /// Works like voiding, but it also queues a deletion sync event and drops tracked Sale
    /// cash-drawer transactions that have no InvoiceId. The invoice row is kept, flagged IsDeleted.
    /// A userId of 0 skips the ownership check when no session id is given.
    /// </summary>
    public async Task SoftDeleteInvoiceAsync(int invoiceId, int userId, string reason, int? currentSessionId = null)
    {
        await using var scope = await _contextFactory.CreateMigratedContextAsync();
        var v = scope.Context;

        var invoice = await v.Invoices
            .Include(i => i.Items)
            .Include(i => i.InvoiceCharges)
            .FirstOrDefaultAsync(i => i.Id == invoiceId);

        if (invoice == null || invoice.IsDeleted)
            return; // Already deleted or not found

        // Check ownership
        if (currentSessionId.HasValue)
        {
            var invoiceSessionId = invoice.CashSessionId
                ?? await v.CashDrawerTransactions
                    .Where(t => t.InvoiceId == invoiceId && t.Type == CashDrawerTransactionType.Sale)
                    .AutoFilter()
                    .Select(t => (int?)t.CashDrawerSessionId)
                    .FirstOrDefaultAsync();
            if (invoiceSessionId != currentSessionId)
                throw new InvoiceNotPermittedException(_loc.Get(LanguageKeys.Responses.Deleting_Belongs_To_Another_Session));
        }
        else if (userId != 0 && invoice.UserId != userId &&
                    !await _authService.HasPermissionAsync(SecurityContext.Permission.DeleteAnyInvoice))
        {
            throw new InvoiceNotPermittedException(_loc.Get(LanguageKeys.Responses.Permission_Delete_Invoices));
        }

        // Stock, sync log, ledger, cash-drawer reversal and the audit row are all
        // saved together with the deletion below.
        await UpdateStockAfterSaleAsync(v, invoice.Items.ToList(), userId, restore: true);

        var uploadJob = new SyncStagingEvent
        {
            EntityType = EntityType.Invoice,
            EntityLocalId = invoice.Id,
            IsDeleted = true
        };
        AppSyncQueue.CreateStagingEvent(v, uploadJob);

        await LedgerEntryAllocator.CreateForInvoice(
            v,
            invoice,
            entryType: SubscriberLedgerEntryType.InvoiceDeleted,
            direction: SubscriberLedgerEntryDirection.Credit,
            amount: invoice.Total,
            reason: reason ?? "Invoice deleted");

        // Only entries already tracked by this context are considered; nothing is queried from the
        // database here.
        var txs = v.ChangeTracker.Entries<CashDrawerTransaction>()
            .Where(e => e.Entity.Type == CashDrawerTransactionType.Sale && !e.Entity.InvoiceId.HasValue)
            .ToList();
        foreach (var tx in txs)
            v.CashDrawerTransactions.Remove(tx.Entity);

        await _auditService.EnqueueAuditAsync<Invoice>(inv =>
        {
            inv.InvoiceId = invoice.Id;
            inv.IsDeleted = true;
        }, userId, v);

        // Keep the invoice as an audit trail; only mark it deleted.
        invoice.IsDeleted = true;
        v.Invoices.Update(invoice);
        await v.SaveChangesAsync();
    }

    /// <summary>
    /// Presets each product line's CostAtTimeOfSale to a single base-unit cost, not multiplied by
    /// quantity, and throws if a product is missing. SaveInvoiceAsync then adds the movement costs
    /// on top. Unlike CreateInvoiceAsync, no card fee is applied.
    /// </summary>
    public async Task<Invoice> ProcessInvoiceAsync(Invoice invoice, int? sessionId = null)
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        foreach (var item in invoice.Items)
        {
            if (item.ProductId.HasValue)
            {
                var product = await v.Context.Products.Include(p => p.Category)
                    .FirstOrDefaultAsync(p => p.Id == item.ProductId.Value)
                    ?? throw new ProductNotFoundException();
                item.CostAtTimeOfSale = product.StockQuantity > 0 ? await v.Context.ResolveBaseCostAsync(product.Id, 1) : product.LatestStandardPrice;
            }
        }

        return await SaveInvoiceAsync(v.Context, invoice);

    }

    /// <summary>
    /// Unpaid means PaymentAmount is below Total, listed oldest first. There is no filter on the
    /// deleted or voided flags.
    /// </summary>
    public async Task<IEnumerable<Invoice>> GetUnpaidByCustomerIdAsync(int customerId)
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        return await v.Context.Invoices
            .Where(i => i.CustomerId == customerId && i.PaymentAmount < i.Total)
            .OrderBy(i => i.Timestamp)
            .ToListAsync();
    }

    // Unit price after the invoice-level discount (extra charges excluded),
    // rounded to cents.
    private static decimal DiscountedUnitPrice(Invoice inv, InvoiceItem item)
    {
        // Example: SubTotal 100, Total 95 and ExtraChargeAmount 5 give (95 − 5) / 100 = 0.9, so a
        // unit price of 12.50 becomes 11.25. The clamp keeps the ratio within 0 to 1, and a
        // SubTotal of 0 or less leaves it at 1.
        var discountRatio = 1m;
        if (inv.SubTotal > 0)
        {
            discountRatio = Math.Clamp((inv.Total - inv.ExtraChargeAmount) / inv.SubTotal, 0, 1);
        }
        return Math.Round(item.UnitPrice * discountRatio, 2);
    }

    /// <summary>
    /// Both reads are untracked. A missing item or a missing parent invoice throws
    /// InvoiceNotFoundException.
    /// </summary>
    private async Task<(InvoiceItem orig, Invoice inv, decimal unitPrice)> LoadReturnSourceAsync(JalneVikDbContext v, int invoiceItemId)
    {
        var orig = await v.InvoiceItems.AsNoTracking().FirstOrDefaultAsync(i => i.Id == invoiceItemId)
            ?? throw new InvoiceNotFoundException();
        var inv = await v.Invoices.AsNoTracking().Include(i => i.Items)
            .FirstOrDefaultAsync(i => i.Id == orig.InvoiceId) ?? throw new InvoiceNotFoundException();
        return (orig, inv, DiscountedUnitPrice(inv, orig));
    }

    /// <summary>
    /// ReturnableQuantity is the line's stored Quantity, and UnitPrice is the discounted price from
    /// DiscountedUnitPrice.
    /// </summary>
    public async Task<ReturnableInfo> GetReturnableInfoAsync(int invoiceItemId)
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        var (orig, inv, unitPrice) = await LoadReturnSourceAsync(v.Context, invoiceItemId);
        return new ReturnableInfo
        {
            InvoiceItemId = orig.Id,
            ReturnableQuantity = orig.Quantity,
            UnitPrice = unitPrice,
        };
    }

    /// <summary>
    /// Returns the whole original quantity with restock through ReturnItemAsync, which commits in
    /// its own context, then sells the new variant on an exchange invoice. If the return fails,
    /// only that result comes back. If the new unit cannot be resolved, the return stays committed
    /// and the method throws.
    /// </summary>
    public async Task<ExchangeItemResult> ExchangeItemAsync(
        int invoiceItemId, int newVariantId, decimal quantity, int? cashDrawerSessionId)
    {
        await using var v = await _contextFactory.CreateMigratedContextAsync();
        var (orig, inv, unitPrice) = await LoadReturnSourceAsync(v.Context, invoiceItemId);
        var product = orig.ProductId.HasValue
            ? await v.Context.Products.FirstOrDefaultAsync(p => p.Id == orig.ProductId.Value) : null;
        if (product == null) throw new ProductNotFoundException();

        // Step 1: Return
        var returnResult = await ReturnItemAsync(invoiceItemId, orig.Quantity, true,
            _loc.Get(LanguageKeys.Responses.Exchanged_Src, orig.Id), cashDrawerSessionId);
        if (!returnResult.Success)
            return new ExchangeItemResult { OriginalItemReturned = returnResult };

        // Step 2: Resolve new product/variant
        var packInfo = await v.Context.CreateOrOpenedProductUnit(product.Id, newVariantId, 0, quantity);
        if (packInfo == null) throw new ProductNotFoundException();
        var (newUnit, _, _) = packInfo.Value;
        if (newUnit == null) throw new ProductNotFoundException();

        // Step 3: Create EXCHANGE invoice for new item
        var exchangeInv = new Invoice
        {
            PaymentType = inv.PaymentType,
            Remarks = _loc.Get(LanguageKeys.Responses.Exchanged_Src, orig.Id),
            IsExchange = true,
            IsLoyaltyDiscount = inv.IsLoyaltyDiscount,
            LoyaltyPointsEarned = inv.LoyaltyPointsEarned,
            LoyaltyPoints = inv.LoyaltyPoints,
            CardAmount = 0,
            CreditAmount = 0,
            ExtraChargeAmount = 0,
        };
        exchangeInv.Items = new() {
            new() {
                ProductId = product.Id,
                ProductName = $"{product.Name} ({newUnit.Name})",
                Quantity = quantity,
                UnitPrice = newUnit.Price,
                ProductUnitId = newUnit.Id,
                BaseUnitName = product.BaseUnitName,
                UnitMultiplier = newUnit.Factor,
            }
        };
        // All three totals equal quantity × new price; for example, 2 × 7.50 = 15.00. A positive
        // PaymentAmount makes SaveInvoiceAsync open a cash session, and it throws if that fails.
        exchangeInv.SubTotal = exchangeInv.Total = exchangeInv.PaymentAmount = quantity * newUnit.Price;
        await SaveInvoiceAsync(v.Context, exchangeInv);

        // InvoiceId is the return invoice's id, not the exchange invoice's. QuantityChange is the
        // returned quantity minus the new one: returning 3 and taking 2 gives 1.
        var result = new ExchangeItemResult
        {
            OriginalItemReturned = returnResult,
            InvoiceId = returnResult.InvoiceId,
            NewStockPrice = newUnit.Price,
            NewBaseUnitName = product.BaseUnitName ?? "",
            NewStockUnitFactor = newUnit.Factor,
            NewStockUnitName = newUnit.Name ?? "",
            QuantityChange = orig.Quantity - quantity,
        };
        return result;
    }

    public async Task<ReturnItemResult> ReturnItemAsync(
        int invoiceItemId, decimal quantity, bool restock, string? reason, int? cashDrawerSessionId)
    {
        await using var scope = await _contextFactory.CreateMigratedContextAsync();
        var v = scope.Context;

        var orig = await v.InvoiceItems.FirstOrDefaultAsync(i => i.Id == invoiceItemId)
            ?? throw new ProductNotFoundException();
        var inv = await v.Invoices.Include(i => i.InvoiceCharges).ThenInclude(c => c.ChargeType).FirstOrDefaultAsync(i => i.Id == orig.InvoiceId)
            ?? throw new InvoiceNotFoundException();
        var product = orig.ProductId.HasValue
            ? await v.Products.FirstOrDefaultAsync(p => p.Id == orig.ProductId.Value) : null;

        // Factor: multiplier for the unit(s) being returned. A weighed line has no unit —
        // its Quantity is already a weight in base units, so the factor stays 1.
        // UnitMultiplier is denormalised onto the item from the original sale.
        var factor = orig.ProductUnitId.HasValue ? orig.UnitMultiplier : 1;
        // The sign of the requested quantity is dropped; the return line's sign depends only on
        // restock.
        var absQty = Math.Abs(quantity);
        // Sums the negative Quantity of rows carrying this item's own Id, and maxReturnable
        // subtracts that sum, rounded to 3 decimals. For example, 2.5 with a sum of 0 stays 2.5,
        // and a request for 3 then fails.
        var alreadyReturned = v.InvoiceItems
            .Where(i => i.Id == invoiceItemId && i.Quantity < 0)
            .Sum(i => (decimal?)(i.Quantity)) ?? 0;
        var maxReturnable = Math.Round(orig.Quantity - alreadyReturned, 3);

        // Fails before anything is written, with a message of the form "return: requested/max".
        if (absQty > maxReturnable)
            return new ReturnItemResult
            {
                Success = false,
                ErrorMessage = $"{_loc.Get(LanguageKeys.Names.Return).ToLower()}: {absQty}/{maxReturnable}"
            };

        // Create return invoice (reason null => default "Returned" note)
        var returnInvoice = new Invoice
        {
            PaymentType = (await _settingsService.Get<AppBusinessSettings>(AppBusinessSettings.KeyName)).HasMultipleCashiers(v) ? PaymentType.Cash : PaymentType.Any,
            Remarks = reason ?? _loc.Get(LanguageKeys.Responses.Returned_Src, orig.Id),
            IsLoyaltyDiscount = inv.IsLoyaltyDiscount,
            LoyaltyPoints = inv.LoyaltyPoints,
            LoyaltyPointsEarned = inv.LoyaltyPointsEarned,
            PaymentAmount = 0,
            CardAmount = 0,
            CreditAmount = 0,
            ExtraChargeAmount = 0,
        };

        // quantity is always positive (the returnable amount); what varies is the sign of the new line's Quantity
        var newQty = restock ? Math.Round(absQty * -1, 3) : absQty;

        // This ratio includes extra charges, unlike DiscountedUnitPrice. Example: Total 95 over
        // SubTotal 100 gives 0.95, so returning 2 at 10 with a line discount of 1 refunds round(10
        // × 2 × 0.95 − 1, 2) = 18.00.
        decimal discountRatio = inv.SubTotal > 0 ? inv.Total / inv.SubTotal : 1;

        // Calculate refund amount
        var refundAmount = Math.Round(orig.UnitPrice * absQty * discountRatio - orig.Discount, 2);
        // The loyalty calculation receives the refund so far and the original line's Total.
        if (inv.HasLoyaltyDiscount)
            refundAmount = inv.CalculateLoyaltyDiscount(refundAmount, orig.Total);

        // Tax prorate: return tax proportional to quantity
        var sells = inv.InvoiceCharges.Any(ch => ch.ChargeType != null);
        // A note exists only when some charge has a ChargeType. It combines the payment type, that
        // first charge's name and the invoice id, and it switches the flow below to note-based
        // pricing and a zero invoice total.
        var note = sells ? $"{inv.PaymentType.ToString()} ({inv.InvoiceCharges.First(ch => ch.ChargeType != null).ChargeType!.Name} ≡ {inv.Id})" : null;
        // Price in base units: for example, a unit price of 4.00 with factor 6 gives 24.00.
        var soldFor = orig.UnitPrice * factor;
        // The return invoice is not saved yet, so its Id passed here is still 0.
        var returnForNotEx = note == null ? null : v.ResolveNoteDetailPrice(note, returnInvoice.Id, soldFor);

        // The most recently opened item of this product that is partly used but not empty, read
        // untracked, so the returned weight is placed on top of it.
        OpenedProductItem? openedItem = null;
        if (orig.ProductId != null && product != null)
        {
            var saleTxs = v.OpenedProductItems.AsNoTracking()
                .Where(o => o.ProductId == orig.ProductId
                    && o.RemainingWeight > 0
                    && o.RemainingWeight < o.InitialWeight)
                .OrderByDescending(o => o.OpenedAt)
                .Take(1)
                .ToList();
            if (saleTxs.Any())
                openedItem = saleTxs[0];
        }

        // Added to the return line only when the line exists; its weights are set only when an
        // earlier opened item was found.
        var returnOpenedTx = new OpenedProductItem
        {
            Remark = _loc.Get(LanguageKeys.Responses.Returned),
            OpenedAt = DateTime.UtcNow,
            ProductId = orig.ProductId,
            ProductUnitId = orig.ProductUnitId,
            BaseUnitName = orig.BaseUnitName,
            CreationMethod = OpenedProductCreationMethod.Return,
        };

        // No return line is built when the original line had no product. Its price is the
        // note-resolved price when there is one, otherwise the original unit price scaled by
        // discountRatio.
        InvoiceItem? returnItem = orig.ProductId != null ? new InvoiceItem
        {
            ProductId = orig.ProductId,
            ProductName = orig.ProductName,
            Quantity = newQty,
            UnitPrice = returnForNotEx?.Price ?? (orig.UnitPrice * discountRatio),
            Discount = 0,
            ProductUnitId = orig.ProductUnitId,
            BaseUnitName = orig.BaseUnitName,
            UnitMultiplier = orig.UnitMultiplier,
            IsPriceOverridden = orig.IsPriceOverridden
        } : null;

        if (returnItem != null)
        {
            returnItem.OpenedProductItems.Add(returnOpenedTx);

            if (openedItem != null)
            {
                // Remaining weight of the latest partly used opened item plus the returned
                // quantity in base units: 1.2 remaining plus 0.5 × 1 gives 1.7.
                returnOpenedTx.RemainingWeight = openedItem.RemainingWeight + (absQty * factor);
                returnOpenedTx.InitialWeight = openedItem.InitialWeight;
                // Runs only when a partly used opened item was found.
                InvoiceItem.SyncStockAndSalesVolume(v);
            }
        }
        // With a note, the charge refunds are recorded with PaymentType.None instead of the return
        // invoice's payment type.
        var returnMethod = note == null ? returnInvoice.PaymentType : PaymentType.None;

        // Charges are refunded only when the original invoice had extra charges and the product
        // still exists.
        var hasExtraCharges = inv.ExtraChargeAmount > 0 && product != null;
        if (hasExtraCharges)
        {
            decimal taxTotal = 0;
            foreach (var charge in inv.InvoiceCharges)
            {
                // A voided charge (IsActive=false) is never refunded. ChargeType==null
                // is the card fee, never a tax charge.
                if (charge.ChargeType == null || !charge.ChargeType.IsActive) continue;
                var chargeNote = $"{inv.PaymentType.ToString()} ({charge.Label} ≡ {inv.Id})";
                // Example: rate 0.15 and a refund of 20 give 3.00 when tax is included, and 0.15 ×
                // 23 = 3.45 when it is not. Each charge uses the pre-tax refund, because taxTotal
                // is added only after the loop, and the amounts are not rounded.
                var refund = sells ? charge.Rate * (product.IsTaxIncluded ? refundAmount : refundAmount * (1 + charge.Rate))
                    : v.ResolveNoteDetailPrice(chargeNote, returnInvoice.Id, soldFor / (1 + charge.Rate))!.Price * charge.Rate;
                returnInvoice.InvoiceCharges.Add(new InvoiceCharge
                {
                    ChargeType = charge.ChargeType,
                    ChargeTypeId = charge.ChargeTypeId,
                    Amount = refund,
                    Label = charge.Label,
                    Rate = charge.Rate,
                    Remarks = _loc.Get(LanguageKeys.Responses.Returned_Src, inv.Id),
                    RefInvoiceId = charge.InvoiceId,
                    RefInvoiceChargeId = charge.Id,
                    Payments = [new() { PaymentType = returnMethod, Note = chargeNote }]
                });

                taxTotal += refund;
            }

            refundAmount += taxTotal;
        }
        if (returnItem != null)
            returnInvoice.Items = [returnItem];
        else
            returnInvoice.Items = [];

        // With a note, all three totals are 0; otherwise each is −refundAmount, taxes included.
        // For example, 18.00 + 3.00 gives −21.00.
        returnInvoice.SubTotal = returnInvoice.Total = returnInvoice.PaymentAmount = note == null ? -refundAmount : 0;

        v.Invoices.Add(returnInvoice);
        // This save assigns the return invoice its Id, which the ledger entry and the cash-drawer
        // transaction below refer to.
        await v.SaveChangesAsync();

        // The ledger amount is positive, the negation of the negative PaymentAmount. It is typed
        // Exchanged when the original invoice was itself an exchange.
        if (returnInvoice.PaymentAmount != 0)
        {
            var ledgerOk = await LedgerEntryAllocator.TryCreateForInvoice(
                v,
                returnInvoice,
                entryType: inv.IsExchange
                    ? SubscriberLedgerEntryType.InvoiceExchanged
                    : SubscriberLedgerEntryType.InvoiceReturned,
                amount: -(returnInvoice.PaymentAmount),
                reason: reason ?? $"{_loc.Get(LanguageKeys.Button.Return)}: #{inv.Id}");
            // The return invoice is already saved when this failure is returned.
            if (!ledgerOk)
                return new ReturnItemResult { Success = false, ErrorMessage = _loc.Get(LanguageKeys.Responses.Employee_CreditLedger_Error) };
        }

        // Try to refund via the invoice's original cash drawer session first;
        // fall back to the sales-return strategy only if that session is closed.
        if (refundAmount > 0)
        {
            bool refunded = false;
            // Only the original sale transaction with GroupingCode 0 identifies the session to
            // refund through.
            var origSessionId = await v.CashDrawerTransactions.AsNoTracking()
                .Where(t => t.InvoiceId == inv.Id && t.Type == CashDrawerTransactionType.Sale && t.GroupingCode == 0)
                .Select(t => (int?)t.CashDrawerSessionId)
                .FirstOrDefaultAsync();
            if (origSessionId.HasValue)
            {
                var origSession = await v.CashDrawerSessions
                    .FirstOrDefaultAsync(s => s.Id == origSessionId.Value);
                // The refund goes to the original session only while it is open, as a negative
                // movement. It is saved first so that refTx.Id exists for the FIFO allocation.
                if (origSession != null && origSession.Status == SessionStatus.Open)
                {
                    var refTx = new CashDrawerTransaction
                    {
                        CashDrawerSessionId = origSession.Id,
                        InvoiceId = returnInvoice.Id,
                        Type = CashDrawerTransactionType.SalesReturn,
                        Pending = 0,
                        Movement = -refundAmount,
                        Timestamp = DateTime.UtcNow,
                    };
                    v.CashDrawerTransactions.Add(refTx);
                    await v.SaveChangesAsync();
                    refunded = true;

                    // Match the refund to the product's purchase batches (FIFO).
                    v.FifoAllocateBuyings(MovementPurchaseLink.ForCashRefund(
                        refTx.Id, soldInventoryObject: orig.ProductId!.Value,
                        quantity: -newQty, saleInvoiceId: inv.Id,
                        asOf: returnInvoice.Timestamp));
                    await v.SaveChangesAsync();
                }
            }

            // Reached when the sale had no matching transaction, or its session is missing or not
            // open.
            if (!refunded)
            {
                var cashDrawerStrategy = v.StrategyFor(CashDrawerStrategyRegistrar.SalesReturnStrategyKey);
                cashDrawerStrategy.returnProcessed(invoiceItemId);
            }
        }

        // Restock: add the stock movements built for the return invoice.
        List<StockMovement> restockedMovements = new();
        // A return line is restocked through the movements built for the return invoice. The
        // manual movement below covers a product without a return line.
        if (restock && returnItem != null)
        {
            var movements = await v.BuildStockMovements(returnInvoice);
            v.StockMovements.AddRange(movements);
            restockedMovements = movements;
        }
        else if (restock && orig.ProductId != null && product != null)
        {
            decimal unitCost = product.CalculateCost(orig.ProductUnitId);
            // QuantityChange is in base units: returning 2 with factor 6 adds 12.
            var movement = new StockMovement
            {
                QuantityChange = quantity * factor,
                MovementType = StockMovementType.Return,
                ProductId = product.Id,
                UserId = SecurityContext.UserId,
                Timestamp = DateTime.UtcNow,
                InvoiceItemId = invoiceItemId,
                CostPrice = unitCost,
                BaseUnitName = product.BaseUnitName == _loc.Get(LanguageKeys.All.Piece) ? null : product.BaseUnitName,
                UnitName = orig.ProductUnitId != null ? (await v.ProductUnits.FirstOrDefaultAsync(u => u.Id == orig.ProductUnitId))?.Name : null,
            };
            // A unit line is recorded as a tracked variant under the base unit that owns it.
            if (orig.ProductUnitId != null)
            {
                movement.ProductUnitId = orig.ProductUnitId;
                movement.TrackedVariant = 1;
                movement.ParentBaseUnitId = product.GetOwningParentBaseUnit(orig.ProductUnitId.Value).parentBaseUnit?.Id;
            }
            v.StockMovements.Add(movement);
            restockedMovements = new List<StockMovement> { movement };
        }

        // Queue a product sync event for each restocked movement.
        foreach (var restocked in restockedMovements)
        {
            // One Product sync event per movement, so a product with several movements gets
            // several events.
            AppSyncQueue.CreateStagingEvent(v, new SyncStagingEvent
            {
                EntityType = EntityType.Product,
                EntityLocalId = restocked.ProductId,
            });
        }

        // Persists the restock movements and the sync events. The returned RefundAmount includes
        // the refunded charges.
        await v.SaveChangesAsync();
        return new ReturnItemResult
        {
            Success = true,
            ReturnInvoice = returnInvoice,
            RefundAmount = refundAmount,
            InvoiceId = returnInvoice.Id,
            StockRestocked = restock,
        };
    }
}
