/*
 * Startup error window that shows a message and a support phone number. It hides the support
 * button and feedback text when the number is blank, and focuses the close button once the window
 * has opened.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Shared;

public partial class StartupErrorWindow : Window
{
  public const string SupportPhone = "+1-555-0100";

  public StartupErrorWindow() : this(string.Empty)
  {
  }

  public StartupErrorWindow(string message, string supportPhone = SupportPhone)
  {
    InitializeComponent();

    var messageText = this.FindControl<TextBlock>("ErrorMessageText")!;
    messageText.Text = message;

    var supportText = this.FindControl<TextBlock>("SupportPhoneText")!;
    supportText.Text = supportPhone;

    // Hide the support button set if no phone number was provided
    var hasPhone = !string.IsNullOrWhiteSpace(supportPhone);
    // An empty or whitespace supportPhone, such as " ", hides both controls, although the number
    // text is still set.
    this.FindControl<Border>("SupportButtonBorder")!.IsVisible = hasPhone;
    this.FindControl<TextBlock>("SupportFeedbackText")!.IsVisible = hasPhone;

    Opened += (_, _) => this.FindControl<Button>("CloseButton")!.Focus();
  }

  private void CloseButton_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    Close();
  }
}
