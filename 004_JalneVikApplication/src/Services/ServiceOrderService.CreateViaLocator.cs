/*
 * Saves a new service order through a database context taken from a fresh scope on a static
 * provider, then returns the same order instance.
 */
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    public async Task<ServiceOrder> CreateAsync(ServiceOrder order)
    {
        using var scope = ServiceLocator.Provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<JalneVikDbContext>();
        db.ServiceOrders.Add(order);
        // EF Core writes generated keys back onto this order, so the caller gets them.
        await db.SaveChangesAsync();
        return order;
    }
}
