using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using Serilog;
using SkiaSharp;

namespace JalneVik.Desktop.Views.Shared;

public class SplashWindow : Window
{
    private TextBlock? _statusTextRu;
    private TextBlock? _appNameTextEn;
    private TextBlock? _subtitleText;
    private Image? _logoImage;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
    internal Image? LogoImage;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
    internal TextBlock? AppNameTextEn;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
    internal TextBlock? SubtitleText;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
    internal TextBlock? StatusText;

    public SplashWindow()
        : this("Contoso كشف الوزن", null, "نظام الوزن الذكي")
    {
    }

    public SplashWindow(string appName, string? logoPath, string subtitle)
    {
        InitializeComponent();

        _statusTextRu = this.FindControl<TextBlock>("StatusText");
        _appNameTextEn = this.FindControl<TextBlock>("AppNameTextEn");
        _subtitleText = this.FindControl<TextBlock>("SubtitleText");
        _logoImage = this.FindControl<Image>("LogoImage");

        if (_appNameTextEn != null)
		{
            _appNameTextEn.Text = appName;
		}
        if (_subtitleText != null)
		{
            _subtitleText.Text = subtitle;
		}

        if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
		{
            try
			{
                using var stream = File.OpenRead(logoPath);
                var bitmap = new Bitmap(stream);
                if (_logoImage != null)
				{
                    _logoImage.Source = bitmap;
				}
			}
            catch (Exception e)
			{
                Log.Error(e, "Failed to load dynamic splash logo.");
			}
		}

        string currentLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        if (currentLanguage == "ar")
		{
            if (_statusTextRu != null)
			{
                _statusTextRu.Text = "يُرجى الانتظار...";
			}
            if (string.IsNullOrEmpty(logoPath) && _subtitleText != null && subtitle == "نظام الوزن الذكي")
			{
                _subtitleText.Text = "نظام وزن ذكي متكامل";
			}
		}
        else if (_statusTextRu != null)
		{
            _statusTextRu.Text = "Loading...";
		}
	}

    private void InitializeComponent()
	{
        AvaloniaXamlLoader.Load(this);
	}

    public void UpdateStatus(string statusAr, string statusEn, string statusFr)
	{
        Dispatcher.UIThread.Post(() => {
            if (_statusTextRu != null)
			{
                string currentLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                switch (currentLanguage)
				{
                    case "fr":
                        _statusTextRu.Text = statusFr;
                        break;
                    case "ar":
                        _statusTextRu.Text = statusAr;
                        break;
                    default:
                        _statusTextRu.Text = statusEn;
                        break;
				}
			}
		});
	}

    public void UpdateBranding(string appName, string? logoPath, string subtitle)
	{
        Dispatcher.UIThread.Post(() => {
            if (_appNameTextEn != null)
			{
                _appNameTextEn.Text = appName;
			}
            if (_subtitleText != null)
			{
                _subtitleText.Text = subtitle;
			}
            if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
			{
                try
				{
                    using var stream = File.OpenRead(logoPath);
                    var bitmap = new Bitmap(stream);
                    if (_logoImage != null)
					{
                        _logoImage.Source = bitmap;
					}
				}
                catch (Exception e)
				{
                    Log.Error(e, "Failed to load updated dynamic splash logo.");
				}
			}
		});
	}

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
	{
        if (loadXaml) {
			AvaloniaXamlLoader.Load(this);
		}
        var nameScope = this.FindNameScope();
        LogoImage = nameScope?.Find<Image>("LogoImage");
        AppNameTextEn = nameScope?.Find<TextBlock>("AppNameTextEn");
        SubtitleText = nameScope?.Find<TextBlock>("SubtitleText");
        StatusText = nameScope?.Find<TextBlock>("StatusText");
    }
}
