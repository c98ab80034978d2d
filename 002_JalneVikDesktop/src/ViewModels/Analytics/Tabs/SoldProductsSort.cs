namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

/// <summary>The sold-products tab's sort choices, by their index in its sort box (written from SoldProductsViewModel.ApplyFilter).</summary>
public enum SoldProductsSort { Quantity, Revenue, Profit, Name }
