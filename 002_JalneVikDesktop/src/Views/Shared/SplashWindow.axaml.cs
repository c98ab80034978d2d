/*
 * Splash screen that shows the app name, an optional tagline and logo file, and a status line in
 * the chosen language. The constructor looks up the named controls once and keeps them in readonly
 * fields. UpdateStatus and UpdateBranding later post their changes to the UI thread, so startup
 * code on any thread may call them.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Serilog;
using JalneVik;

namespace JalneVik.Desktop.Views.Shared;

public partial class SplashWindow : Window
{
  /// <summary>
  /// Each control field stays null if FindControl finds no control by that name, so every use
  /// checks it first.
  /// </summary>
  private readonly TextBlock? _statusTextBlock;
  private readonly TextBlock? _logoTextTextBlock;
  private readonly TextBlock? _taglineTextBlock;
  private readonly Image? _logoImage;
  private readonly string? _language;

  /// <summary>
  /// Defaults to Lang.JalneVik as the name, no logo or subtitle, and Lang.Arabic as the language.
  /// </summary>
  public SplashWindow() : this(Lang.JalneVik, null, null, Lang.Arabic)
  {
  }

  public SplashWindow(string appName, string? logoPath, string? subtitle, string language)
  {
    _language = language;
    InitializeComponent();

    // Get controls
    _statusTextBlock = this.FindControl<TextBlock>(Lang.StatusTextBlock);
    _logoTextTextBlock = this.FindControl<TextBlock>(Lang.LogoTextTextBlock);
    _taglineTextBlock = this.FindControl<TextBlock>(Lang.TaglineTextBlock);
    _logoImage = this.FindControl<Image>(Lang.LogoImage);

    // Set branding
    if (_logoTextTextBlock != null) _logoTextTextBlock.Text = appName;
    // A null or empty subtitle keeps the tagline from the markup here, while UpdateBranding
    // overwrites it even with null.
    if (_taglineTextBlock != null && !string.IsNullOrEmpty(subtitle))
      _taglineTextBlock.Text = subtitle;

    // Load logo from file path
    if (!string.IsNullOrEmpty(logoPath) && System.IO.File.Exists(logoPath))
    {
      try
      {
        using var stream = System.IO.File.OpenRead(logoPath);
        var bmp = new Bitmap(stream);
        if (_logoImage != null) _logoImage.Source = bmp;
      }
      catch (Exception ex)
      {
        // A logo file that fails to load only logs an error, and a missing file is skipped without
        // a log; either way the window still shows, without an image.
        Log.Error(ex, Lang.SplashWindowLogoLoadFailed);
      }
    }
  }

  private void InitializeComponent()
  {
    AvaloniaXamlLoader.Load(this);
  }

  public void UpdateStatus(string statusAr, string statusEn, string statusFr)
  {
    Dispatcher.UIThread.Post(() =>
    {
      if (_statusTextBlock == null) return;

      // Any other language, null included, falls back to the English text.
      if (_language == Lang.French)
        _statusTextBlock.Text = statusFr;
      else if (_language == Lang.Arabic)
        _statusTextBlock.Text = statusAr;
      else
        _statusTextBlock.Text = statusEn;
    });
  }

  public void UpdateBranding(string appName, string? logoPath, string? subtitle)
  {
    Dispatcher.UIThread.Post(() =>
    {
      if (_logoTextTextBlock != null) _logoTextTextBlock.Text = appName;
      if (_taglineTextBlock != null) _taglineTextBlock.Text = subtitle;

      // Load logo (same logic as constructor)
      if (!string.IsNullOrEmpty(logoPath) && System.IO.File.Exists(logoPath))
      {
        try
        {
          using var stream = System.IO.File.OpenRead(logoPath);
          var bmp = new Bitmap(stream);
          if (_logoImage != null) _logoImage.Source = bmp;
        }
        catch (Exception ex)
        {
          Log.Error(ex, Lang.SplashWindowBrandFailed);
        }
      }
    });
  }
}
