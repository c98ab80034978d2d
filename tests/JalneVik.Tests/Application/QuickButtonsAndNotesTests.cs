/*
 * Covers quick buttons and item notes: saving and listing them, and how a note's cost is added to
 * the cost of the sale line it is written on.
 */
namespace JalneVik.Tests.Application;

[Collection(DataFolderCollection.Name)]
public class QuickButtonsAndNotesTests
{
    [Fact]
    public async Task A_quick_button_and_an_item_note_are_saved_and_listed()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        // No user is signed in here; the button and note services are used without one.
        var sp = root.CreateScope().ServiceProvider;
        var buttons = sp.GetRequiredService<IQuickButtonService>();
        var notes = sp.GetRequiredService<IItemNoteService>();

        await buttons.CreateAsync(new QuickButton { Name = "Tea", Label = "Tea", RetailPrice = 1.5m });
        var second = await buttons.CreateAsync(new QuickButton { Name = "Coffee", Label = "Coffee" });
        await notes.CreateAsync(new ItemNote { Text = "No sugar", Price = 0.25m });

        Assert.Equal(new[] { "Tea", "Coffee" }, (await buttons.GetAllAsync()).Select(b => b.Name));
        // The second button's display order was never set, yet it comes back as 2.
        Assert.Equal(2, second.DisplayOrder);
        Assert.Equal("No sugar", Assert.Single(await notes.GetAllAsync()).Text);
    }

    [Fact]
    public async Task An_item_notes_cost_counts_in_the_sold_lines_cost()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var product = new Product { Name = "Burger", RetailPrice = 5m, PurchasePrice = 2m, Quantity = 10 };
        await sp.SeedAsync(product);
        var invoices = sp.GetRequiredService<IInvoiceService>();

        var sale = await invoices.CreateInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Cash,
            AffectsCashDrawer = false, SubTotal = 6.5m, Total = 6.5m,
            Items = { new InvoiceItem { ProductId = product.Id, ProductName = "Burger", Quantity = 1, UnitPrice = 5m, Total = 6.5m,
                Notes = "Extra cheese", NotesExtra = 1.5m, NotesCost = 0.5m } }
        });

        // The line's cost is the product's purchase price 2 plus the note's cost 0.5, giving 2.5;
        // the note's extra charge 1.5 lifts the line total from 5 to 6.5 but plays no part in the
        // cost.
        Assert.Equal(2.5m, (await invoices.GetByIdAsync(sale.Id))!.Items.Single().CostPrice);
    }
}
