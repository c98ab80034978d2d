using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Tests.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Application;

[Collection(DataFolderCollection.Name)]
public class InventoryTests
{
    [Fact]
    public async Task A_stock_count_in_a_unit_sets_the_quantity_and_a_removal_lowers_it()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        using var scope = sp.CreateScope();
        var auth = scope.ServiceProvider.GetRequiredService<IAuthService>();
        var admin = await auth.CreateUserAsync("1234", "Admin", "Manager", isAdmin: true);
        await auth.LoginAsync(admin.Id, "1234");
        var factory = scope.ServiceProvider.GetRequiredService<IDbContextFactory<JalneVikDbContext>>();
        var product = new Product { Name = "Water", Quantity = 5 };
        var box = new ProductUnit { UnitName = "Box", ConversionFactor = 12 };
        product.Units.Add(box);
        await using (var db = await factory.CreateDbContextAsync()) { db.Products.Add(product); await db.SaveChangesAsync(); }

        var inventory = scope.ServiceProvider.GetRequiredService<IInventoryService>();
        await inventory.AdjustStockAsync(product.Id, 3, MovementType.Set, "count", box.Id);
        await inventory.AdjustStockAsync(product.Id, 1, MovementType.Out, "broken", box.Id);

        Assert.Equal(24m, (await inventory.GetProductInventoryAsync(product.Id))!.Quantity);
        await using var check = await factory.CreateDbContextAsync();
        var moves = await check.StockMovements.Where(m => m.ProductId == product.Id).OrderBy(m => m.Id).ToListAsync();
        Assert.Equal(new[] { MovementType.Set, MovementType.Out }, moves.Select(m => m.Type));
    }
}
