/*
 * Checks NoteDetail's JSON round trip: blank-text details are dropped on write, an all-blank list
 * writes null, unreadable text reads back empty, and a price shows with a plus sign.
 */
namespace JalneVik.Tests.Core;

public class NoteDetailTests
{
    [Fact]
    public void ToJson_drops_blank_details_and_FromJson_reads_them_back()
    {
        var json = NoteDetail.ToJson([new NoteDetail { Text = "Cheese", Price = 2.5m, Cost = 1m }, new NoteDetail { Text = " " }]);

        var back = NoteDetail.FromJson(json);

        var only = Assert.Single(back);
        Assert.Equal("Cheese", only.Text);
        Assert.Equal(2.5m, only.Price);
        Assert.Equal("+2.5", only.PriceText);
        Assert.Null(NoteDetail.ToJson([new NoteDetail { Text = "" }]));
        Assert.Empty(NoteDetail.FromJson("not json"));
    }
}
