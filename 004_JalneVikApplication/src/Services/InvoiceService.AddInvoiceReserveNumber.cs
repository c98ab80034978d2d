/*
 * Records invoices and keeps stock and daily order numbers in step. Each public call opens its own
 * database context from the factory, and the private helpers work inside the context they are
 * given. Order numbers are tied to a business day that starts at a configurable hour, and all day
 * checks compare against that day's UTC bounds.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Interfaces;
using Localization;
using JalneVik.Application.Helpers;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    private async Task<(DateTime from, DateTime to)> GetDayBoundsAsync()
    {
        // Settings outside 0–23 are clamped, so 30 becomes 23; 0 is passed as the fallback.
        var cutoffHour = Math.Clamp(await settingsService.GetSettingAsync(SettingKeys.DayStartHour, 0), 0, 23);
        var now = DateTime.Now;
        // Example: a start hour of 4 at 02:00 gives today's 04:00, which is later than now, so the
        // window becomes yesterday 04:00 to today 04:00.
        var today = now.Date.AddHours(cutoffHour);
        // Before today's cut-off → still in yesterday's business day
        if (now < today) today = today.AddDays(-1);
        return (today.ToUniversalTime(), today.AddDays(1).ToUniversalTime());
    }

    public async Task<Invoice> AddInvoiceAsync(Invoice invoice)
    {
        var user = authService.CurrentUser;
        if (user is null)
            throw new UnauthorizedAccessException(localizer.Get(Keys.NoLoggedInUser));

        // The invoice is always stamped with the logged-in user, replacing any UserId the caller
        // set.
        invoice.UserId = user.Id;

        using var context = await contextFactory.CreateDbContextAsync();
        return await FinalizeInvoiceAsync(context, invoice);
    }

    private async Task<(decimal oldQuantity, decimal delta)> CalculateStockChangeAsync(JalneVikDbContext context, Product product, InvoiceItem item, decimal quantity)
    {
        var oldQuantity = product.Quantity;
        // Example: a quantity of 2 with a conversion factor of 500 gives a delta of 1000.
        var delta = quantity * item.ConversionFactor;

        // For breakable bulk sold by the gram, product.Quantity is left unchanged and the weight
        // is applied to an opened pack instead.
        if (product.IsBreakableBulk && item.UnitType == UnitType.Gram)
        {
            var weight = delta;
            var grams = WeightUnit.Grams(weight, await WeightUnit.IsKilogramsAsync(settingsService));

            var openedItems = context.Entry(product).Collection(p => p.OpenedItems);
            // Loading the packs first makes the in-memory search below see the packs already
            // stored.
            if (!openedItems.IsLoaded)
                await openedItems.LoadAsync();

            var openedItem = product.OpenedItems
                .Where(o => o.IsOpened)
                .OrderByDescending(o => o.OpenedAt)
                .FirstOrDefault();

            if (openedItem != null)
            {
                // When no pack is open, a new pack record is created with the weight as both its
                // initial and remaining weight.
                openedItem.RemainingWeight += grams;
            }
            else
            {
                context.OpenedProductItems.Add(new OpenedProductItem
                {
                    ProductId = product.Id,
                    InitialWeight = grams,
                    RemainingWeight = grams,
                    OpenedAt = DateTime.UtcNow
                });
            }
        }
        else
        {
            product.Quantity += delta;
        }

        product.UpdatedAt = DateTime.UtcNow;
        // oldQuantity is read before any change, so callers receive the stock level from before
        // this item.
        return (oldQuantity, delta);
    }

    public async Task<int> ReserveOrderNumberAsync()
    {
        using var context = await contextFactory.CreateDbContextAsync();

        // Reading the number and recording its reservation share one transaction, and the
        // transaction is committed only after the save.
        using var transaction = await context.Database.BeginTransactionAsync();
        var orderNumber = await LoadLastOrderNumberAsync(context);

        context.OrderNumberReservations.Add(new OrderNumberReservation
        {
            Number = orderNumber,
            ReservedAt = DateTime.UtcNow
        });
        await context.SaveChangesAsync();
        await transaction.CommitAsync();

        return orderNumber;
    }

    private async Task<int> ReserveNumberInSessionAsync(JalneVikDbContext context, int? orderNumber)
    {
        if (orderNumber.HasValue)
        {
            var (from, to) = await GetDayBoundsAsync();

            var isReserved = await context.OrderNumberReservations
                .AnyAsync(r => r.Number == orderNumber.Value && r.ReservedAt >= from && r.ReservedAt < to);
            var isUsed = await context.Invoices
                .AnyAsync(i => i.OrderNumber == orderNumber.Value && i.Date >= from && i.Date < to);

            // A requested number is reused only if it was reserved in the current business day and
            // no invoice from that day carries it; otherwise a new number is loaded.
            if (isReserved && !isUsed)
                return orderNumber.Value;
        }

        return await LoadLastOrderNumberAsync(context);
    }
}
