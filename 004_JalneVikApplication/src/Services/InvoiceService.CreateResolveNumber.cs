using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Common;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    /// <summary>The current business day as a UTC range. The day boundary is the configured
    /// DayCloseHour, so before that hour the previous day's window still applies.</summary>
    private async Task<(DateTime From, DateTime To)> TodayRangeAsync()
    {
        // Clamped to 0..23 so AddHours stays within the same calendar day. Example: close hour 4
        // at 02:30 gives yesterday 04:00 to today 04:00.
        var closeHour = Math.Clamp(await _settings.GetSettingAsync<int>(SettingKeys.DayCloseHour, 0), 0, 23);
        var now = DateTime.Now;
        var start = now.Date.AddHours(closeHour);
        if (now < start) start = start.AddDays(-1); // still before today's close hour -> previous day's window
        // Computed in local time, then converted to UTC to match the UtcNow stamps written to the
        // ledger.
        return (start.ToUniversalTime(), start.AddDays(1).ToUniversalTime());
    }

    public async Task<Invoice> CreateAsync(Invoice invoice)
    {
        var user = _currentUser.CurrentUser ?? throw new UnauthorizedAccessException(_localization.Get("Errors.AuthRequired"));
        // Overwrites any UserId the caller supplied with the signed-in user's.
        invoice.UserId = user.Id;
        using var db = await _dbFactory.CreateDbContextAsync();
        return await CreateInternalAsync(db, invoice);
    }

    /// <summary>Folds a line's base quantity (packs × conversion factor) into stock. For a breakable bulk item
    /// sold by weight, the equivalent grams go into its most recently opened package, or into a new open
    /// package when there is none; otherwise the product's Quantity changes. Returns the quantity before the
    /// change and the base delta.</summary>
    private async Task<(decimal QuantityBefore, decimal BaseDelta)> ApplyInventoryDeltaAsync(JalneVikDbContext db, Product product, decimal soldPacks, InvoiceItem it)
    {
        var quantityBefore = product.Quantity;
        // Example: 3 packs with a conversion factor of 12 give a base delta of 36.
        var baseDelta = soldPacks * it.ConversionFactor;
        if (product.IsBreakableBulk && it.UnitType == UnitType.KG)
        {
            var grams = WeightUnit.Grams(baseDelta, await WeightUnit.IsKilogramsAsync(_settings));
            var openedItems = db.Entry(product).Collection(p => p.OpenedItems);
            // Loads the packages only once, so later lines for the same product reuse the tracked
            // collection.
            if (!openedItems.IsLoaded) await openedItems.LoadAsync();
            // Emptied packages (RemainingWeight 0) are never refilled; a new open package is
            // created instead.
            var open = product.OpenedItems.Where(o => o.RemainingWeight > 0).OrderByDescending(o => o.OpenedAt).FirstOrDefault();
            if (open is not null) open.RemainingWeight += grams;
            else db.OpenedProductItems.Add(new OpenedProductItem { ProductId = product.Id, InitialWeight = grams, RemainingWeight = grams, OpenedAt = DateTime.UtcNow });
        }
        else product.Quantity += baseDelta;
        product.UpdatedAt = DateTime.UtcNow;
        return (quantityBefore, baseDelta);
    }

    /// <summary>Allocates the next order number and registers it in the reservation ledger
    /// (<see cref="OrderNumberReservation"/>), in its own transaction.</summary>
    public async Task<int> ReserveOrderNumberAsync()
    {
        using var db = await _dbFactory.CreateDbContextAsync();
        // Allocation and ledger insert commit together; if SaveChanges throws, the uncommitted
        // transaction is disposed with nothing written.
        using var tx = await db.Database.BeginTransactionAsync();
        var n = await NextOrderNumberAsync(db);
        db.OrderNumberReservations.Add(new OrderNumberReservation { Number = n, ReservedAt = DateTime.UtcNow });
        await db.SaveChangesAsync();
        await tx.CommitAsync();
        return n;
    }

    /// <summary>Keeps a number reserved during the current business day when no invoice of that day uses it
    /// yet; otherwise hands out the next order number.</summary>
    private async Task<int> ResolveOrderNumberAsync(int? reserved, JalneVikDbContext db)
    {
        if (reserved.HasValue)
        {
            var (from, to) = await TodayRangeAsync();
            // A number reserved on an earlier business day is not honoured.
            var isReserved = await db.OrderNumberReservations
                .AnyAsync(r => r.Number == reserved.Value && r.ReservedAt >= from && r.ReservedAt < to);
            var isTaken = await db.Invoices
                .AnyAsync(i => i.OrderNumber == reserved.Value && i.Date >= from && i.Date < to);
            if (isReserved && !isTaken) return reserved.Value;
        }

        // Reached when nothing was reserved, the reservation is not from today, or an invoice
        // already uses it.
        return await NextOrderNumberAsync(db);
    }
}
