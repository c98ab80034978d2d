/*
 * Nests a record holding a filter option's shown text, value and kind.
 */
namespace JalneVik.Desktop.ViewModels.Products;

public partial class ProductListViewModel
{
    public record FilterOptionItem(string Display, string Value, string Kind);
}
