/*
 * Checks that stock adjustments given in a product's unit are scaled by that unit's conversion
 * factor and are logged as stock movements in the order made.
 */
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Tests.Application;

[Collection(DataFolderCollection.Name)]
public class InventoryTests
{
    [Fact]
    public async Task A_stock_count_in_a_unit_sets_the_quantity_and_a_removal_or_a_write_off_lowers_it()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        var product = new Product { Name = "Water", Quantity = 5 };
        var box = new ProductUnit { UnitName = "Box", ConversionFactor = 12 };
        product.Units.Add(box);
        // Saving the seeded product fills in product.Id and box.Id, which the adjustments below
        // use.
        await sp.SeedAsync(product);

        var inventory = sp.GetRequiredService<IInventoryService>();
        // With a box of 12: Set 3 boxes replaces the seeded 5 with 36, Out 1 box takes it to 24,
        // and Damage 1 box to 12, the value asserted below.
        await inventory.AdjustStockAsync(product.Id, 3, MovementType.Set, "count", box.Id);
        await inventory.AdjustStockAsync(product.Id, 1, MovementType.Out, "broken", box.Id);
        await inventory.AdjustStockAsync(product.Id, 1, MovementType.Damage, "wet", box.Id);

        Assert.Equal(12m, (await inventory.GetProductInventoryAsync(product.Id))!.Quantity);
        await using var check = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
        var moves = await check.StockMovements.Where(m => m.ProductId == product.Id).OrderBy(m => m.Id).ToListAsync();
        Assert.Equal(new[] { MovementType.Set, MovementType.Out, MovementType.Damage }, moves.Select(m => m.Type));
    }
}
