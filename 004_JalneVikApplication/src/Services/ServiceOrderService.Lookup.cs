/*
 * Finds one service order by id or by order number, with each call using its own context from the
 * factory.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    public async Task<ServiceOrder?> GetOrderAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await LoadOrderAsync(context, x => x.Id == id);
    }

    public async Task<ServiceOrder?> GetOrderByNumberAsync(long orderNumber)
    {
        using var context   = await _contextFactory.CreateDbContextAsync();

        var exact = await LoadOrderAsync(context, x => x.OrderNumber == orderNumber);
        // Only a miss with a number from 1 to 999 is retried; hits and other numbers return as
        // they are, possibly null.
        if (exact is not null || orderNumber is <= 0 or > 999L) return exact;

        // The short number is treated as an offset added to the base for the current local time.
        var fallbackNum  = DailyOrderNumberBase(DateTime.Now) + orderNumber;

        return await LoadOrderAsync(context, x => x.OrderNumber == fallbackNum);
    }
}
