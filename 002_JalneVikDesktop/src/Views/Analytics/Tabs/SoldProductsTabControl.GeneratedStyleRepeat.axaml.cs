/*
 * Hosts a sold-products analytics tab whose markup is loaded once per construction; no named
 * controls are bound.
 */
namespace JalneVik.Desktop.Views.Analytics.Tabs;

public class SoldProductsTabControl : global::Avalonia.Controls.UserControl
{
	public SoldProductsTabControl()
	{
		// Resolves to the parameterless private overload, which C# prefers over the
		// optional-argument one.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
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
