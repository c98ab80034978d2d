/*
 * Hosts a variant-sales analytics tab: construction loads its XAML markup, and no named controls
 * are looked up afterwards.
 */
namespace JalneVik.Desktop.Views.Analytics.Tabs;

public class VariantSalesTabControl : global::Avalonia.Controls.UserControl
{
	public VariantSalesTabControl()
	{
		InitializeComponent(true);
	}

	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
		{
			global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
		}
	}
}
