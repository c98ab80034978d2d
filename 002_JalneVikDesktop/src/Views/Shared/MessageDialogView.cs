using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Threading;
using Serilog;
using SkiaSharp;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.Views.Shared;

public class MessageDialogView : UserControl
{
    public MessageDialogView()
	{
        InitializeComponent();
        base.Loaded += MessageDialogView_Loaded;
	}

    private void MessageDialogView_Loaded(object? sender, RoutedEventArgs e)
	{
        Focus();
	}

    private void MessageDialogView_KeyDown(object? sender, KeyEventArgs e)
	{
        if (DataContext is MessageDialogViewModel viewModel)
		{
            if (e.Key == Key.Enter)
			{
                if (viewModel.ConfirmCommand.CanExecute(null))
				{
                    viewModel.ConfirmCommand.Execute(null);
                    e.Handled = true;
				}
			}
			else if (e.Key == Key.Escape && viewModel.CancelCommand.CanExecute(null))
			{
                viewModel.CancelCommand.Execute(null);
                e.Handled = true;
			}
		}
	}

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
	{
        if (loadXaml) {
			AvaloniaXamlLoader.Load(this);
		}
    }
}
