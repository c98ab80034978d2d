using CommunityToolkit.Mvvm.Input;
using JalneVik.Desktop;
using JalneVik.Desktop.ViewModels.Inventory;

namespace JalneVik.Tests.Inventory;

/// <summary>The inventory screen as the program's container builds it, on a fresh database.</summary>
[Collection(DataFolderCollection.Name)]
public class InventoryScreenTests
{
    [Fact]
    public async Task An_adjustment_of_five_shows_in_the_stock_a_part_piece_is_refused_and_a_count_sets_it()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        await sp.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Tea", RetailPrice = 5m });

        var screen = sp.GetRequiredService<InventoryViewModel>();
        for (var i = 0; i < 100 && screen.IsLoading; i++) await Task.Delay(50);
        await screen.AdjustStockCommand.ExecuteAsync(Assert.Single(screen.Products).Product);
        var adjustment = screen.CurrentAdjustmentViewModel!;
        adjustment.SelectedMovementType = MovementType.StockIn;

        // A count of pieces must be whole: 2.5 is refused and nothing moves.
        adjustment.Quantity = 2.5;
        await ((IAsyncRelayCommand)adjustment.SaveCommand).ExecuteAsync(null);
        Assert.True(screen.IsAdjustmentDialogOpen);
        Assert.Equal(0m, Assert.Single(screen.Products).Product.Quantity);

        adjustment.Quantity = 5;
        await ((IAsyncRelayCommand)adjustment.SaveCommand).ExecuteAsync(null);
        Assert.False(screen.IsAdjustmentDialogOpen);
        Assert.Equal(5m, Assert.Single(screen.Products).Product.Quantity);

        // An adjustment is a count: the stock becomes what was counted.
        await screen.AdjustStockCommand.ExecuteAsync(Assert.Single(screen.Products).Product);
        screen.CurrentAdjustmentViewModel!.SelectedMovementType = MovementType.Adjustment;
        screen.CurrentAdjustmentViewModel.Quantity = 2;
        await ((IAsyncRelayCommand)screen.CurrentAdjustmentViewModel.SaveCommand).ExecuteAsync(null);
        Assert.Equal(2m, Assert.Single(screen.Products).Product.Quantity);
    }

    /// <summary>The inventory screen after its only product's opened stock is adjusted by the given movement.</summary>
    private static async Task<InventoryViewModel> AdjustOpenedStockAsync(IServiceProvider sp, MovementType movement, double quantity)
    {
        var screen = sp.GetRequiredService<InventoryViewModel>();
        for (var i = 0; i < 100 && screen.IsLoading; i++) await Task.Delay(50);
        await screen.AdjustStockCommand.ExecuteAsync(Assert.Single(screen.Products).Product);
        var adjustment = screen.CurrentAdjustmentViewModel!;
        adjustment.SelectedTarget = StockAdjustmentViewModel.AdjustmentTarget.OpenedStock;
        adjustment.SelectedMovementType = movement;
        adjustment.Quantity = quantity;
        await ((IAsyncRelayCommand)adjustment.SaveCommand).ExecuteAsync(null);
        return screen;
    }

    /// <summary>In kilogram display (App.WeightUnitDisplay "kg"), an opened sack is counted in kilograms and kept in grams.</summary>
    [Fact]
    public async Task A_count_of_an_opened_sack_in_kilograms_sets_its_weight_in_grams()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        await sp.SeedAsync(new OpenedProductItem { InitialWeight = 25000m, RemainingWeight = 25000m,
            Product = new Product { Name = "Flour sack", RetailPrice = 80m, Quantity = 1, IsSoldByWeight = true, IsBreakableBulk = true, WeightInGrams = 25000m } });

        var screen = await AdjustOpenedStockAsync(sp, MovementType.Adjustment, 19.5);

        Assert.Equal(19500m, Assert.Single(Assert.Single(screen.Products).Product.OpenedItems).RemainingWeight);
        // The screen's loose weight is shown in kilograms too (was 19500).
        Assert.Equal(19.5m, screen.TotalWeightRemnants);
    }

    /// <summary>With no sack opened yet, weight put into opened stock opens a sack with it and leaves the sealed sacks as they were.</summary>
    [Fact]
    public async Task Weight_put_into_opened_stock_with_no_sack_open_opens_one_and_leaves_the_sealed_sacks()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        await sp.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Flour sack", RetailPrice = 80m, Quantity = 2, IsSoldByWeight = true, IsBreakableBulk = true, WeightInGrams = 25000m });

        var screen = await AdjustOpenedStockAsync(sp, MovementType.StockIn, 5);

        var product = Assert.Single(screen.Products).Product;
        Assert.Equal(2m, product.Quantity);
        Assert.Equal(5000m, Assert.Single(product.OpenedItems).RemainingWeight);
    }

    /// <summary>In gram display (App.WeightUnitDisplay "gram", as a sign-in with grams saved leaves it), a weighed product's packaging names grams.</summary>
    [Fact]
    public async Task The_packaging_of_a_weighed_product_names_grams_in_gram_display()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        await sp.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Cheese", RetailPrice = 4m, Quantity = 1500m, IsSoldByWeight = true });
        var screen = sp.GetRequiredService<InventoryViewModel>();
        for (var i = 0; i < 100 && screen.IsLoading; i++) await Task.Delay(50);

        App.WeightUnitDisplay = "gram";
        try
        {
            await screen.ShowPackagingCommand.ExecuteAsync(Assert.Single(screen.Products).Product);
            Assert.EndsWith(" unit_g_special", screen.CurrentPackagingViewModel!.TotalDisplay);
        }
        finally { App.WeightUnitDisplay = "kg"; }
    }

    [Fact]
    public async Task A_refused_adjustment_of_a_variant_product_leaves_the_dialog_open_instead_of_throwing()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        await sp.SeedAsync(new ProductVariant { Product = new Product { Name = "Shirt", RetailPrice = 10m, Quantity = 3, HasVariants = true }, Quantity = 3, Barcode = "S" });

        var screen = sp.GetRequiredService<InventoryViewModel>();
        for (var i = 0; i < 100 && screen.IsLoading; i++) await Task.Delay(50);
        await screen.AdjustStockCommand.ExecuteAsync(Assert.Single(screen.Products).Product);
        var adjustment = screen.CurrentAdjustmentViewModel!;
        adjustment.SelectedMovementType = MovementType.StockIn;
        adjustment.Quantity = 1;

        // The service asks for a variant; the refusal is shown and the dialog stays.
        await ((IAsyncRelayCommand)adjustment.SaveCommand).ExecuteAsync(null);
        Assert.True(screen.IsAdjustmentDialogOpen);
    }
}
