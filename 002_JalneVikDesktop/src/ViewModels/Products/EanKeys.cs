using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Products;

/// <summary>Keys of the label-printing screen: filter values, sort keys the product query reads, the status and the price suffixes.</summary>
public static class EanKeys
{
    public const string All = "All";
    public const string AllValues = "AllValues";
    public const string CategoryIds = "CategoryIds";
    public const string BrandIds = "BrandIds";
    public const string Name = "Name";
    public const string EanCode = "EanCode";
    public const string IsService = "IsService";
    public const string SalePrice = "RetailPrice";
    public const string BrandId = "BrandId";
    public const string Active = "Active";
    public const string Empty = "";
    public const string SuffixSalePrice = PriceSuffix.Retail;
    public const string SuffixCostPrice = PriceSuffix.Wholesale;
}

public static class ProductListPriceOptions
{
    public const string Suffix = "Suffix";
    public const string SalePrice = "SalePrice";
}
