/*
 * Hosts a customer-accounts analytics tab. Construction loads the control's XAML markup, then
 * fills seven fields (five text blocks and two item lists) by searching the control's name scope
 * for each named control. If no name scope is found, every field stays null, so code using them
 * must allow for that.
 */
namespace JalneVik.Desktop.Views.Analytics.Tabs;

public class CustomerAccountsTabControl : global::Avalonia.Controls.UserControl
{
	/// <summary>
	/// Filled only by InitializeComponent through the name-scope lookup; the same holds for the six
	/// fields below.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
	internal global::Avalonia.Controls.TextBlock CustomerCountText;

	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
	internal global::Avalonia.Controls.TextBlock TotalBalanceText;

	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
	internal global::Avalonia.Controls.TextBlock TotalDebtText;

	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
	internal global::Avalonia.Controls.TextBlock TotalCreditText;

	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
	internal global::Avalonia.Controls.TextBlock AverageBalanceText;

	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
	internal global::Avalonia.Controls.ItemsControl TopCustomersList;

	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
	internal global::Avalonia.Controls.ItemsControl AccountsList;

	public CustomerAccountsTabControl()
	{
		InitializeComponent(true);
	}

	/// <summary>
	/// Passing false skips the markup load and only repeats the lookups, which then succeed only if
	/// markup was already loaded into this control; the constructor passes true so the lookups
	/// always follow a load.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
		{
			global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
		}

		var __NameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
		CustomerCountText = __NameScope?.Find<global::Avalonia.Controls.TextBlock>(eaa.fkk.alb());
		TotalBalanceText = __NameScope?.Find<global::Avalonia.Controls.TextBlock>(eaa.fkk.alC());
		TotalDebtText = __NameScope?.Find<global::Avalonia.Controls.TextBlock>(eaa.fkk.alc());
		TotalCreditText = __NameScope?.Find<global::Avalonia.Controls.TextBlock>(eaa.fkk.alD());
		AverageBalanceText = __NameScope?.Find<global::Avalonia.Controls.TextBlock>(eaa.fkk.ald());
		TopCustomersList = __NameScope?.Find<global::Avalonia.Controls.ItemsControl>(eaa.fkk.alE());
		AccountsList = __NameScope?.Find<global::Avalonia.Controls.ItemsControl>(eaa.fkk.ale());
	}
}
