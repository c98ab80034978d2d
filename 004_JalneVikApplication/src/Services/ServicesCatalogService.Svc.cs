using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService : IServicesCatalogService
{
    /// <summary>
    /// Seeds a first open status and a closing one while the catalog has no status at all, once:
    /// the setting SeededSettingKey records it, so statuses the user deleted are not brought back.
    /// </summary>
    public async Task EnsureDefaultsAsync()
    {
        if (await _settings.GetSettingAsync<bool>(SeededSettingKey, false)) return;
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        if (!await ctx.ServiceOrderStatuses.AnyAsync())
        {
            ctx.ServiceOrderStatuses.AddRange(
                new ServiceOrderStatus { Name = Text("Services.Status.Received"), SortOrder = 1 },
                new ServiceOrderStatus { Name = Text("Services.Status.Delivered"), SortOrder = 2, IsClosed = true, DeductsStock = true });
            await ctx.SaveChangesAsync();
        }
        await _settings.SetSettingAsync(SeededSettingKey, true);
    }
}
