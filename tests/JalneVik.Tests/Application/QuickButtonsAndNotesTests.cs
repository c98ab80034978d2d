namespace JalneVik.Tests.Application;

[Collection(DataFolderCollection.Name)]
public class QuickButtonsAndNotesTests
{
    [Fact]
    public async Task A_quick_button_and_an_item_note_are_saved_and_listed()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var sp = root.CreateScope().ServiceProvider;
        var buttons = sp.GetRequiredService<IQuickButtonService>();
        var notes = sp.GetRequiredService<IItemNoteService>();

        await buttons.CreateAsync(new QuickButton { Name = "Tea", Label = "Tea", RetailPrice = 1.5m });
        var second = await buttons.CreateAsync(new QuickButton { Name = "Coffee", Label = "Coffee" });
        await notes.CreateAsync(new ItemNote { Text = "No sugar", Price = 0.25m });

        Assert.Equal(new[] { "Tea", "Coffee" }, (await buttons.GetAllAsync()).Select(b => b.Name));
        Assert.Equal(2, second.DisplayOrder);
        Assert.Equal("No sugar", Assert.Single(await notes.GetAllAsync()).Text);
    }
}
