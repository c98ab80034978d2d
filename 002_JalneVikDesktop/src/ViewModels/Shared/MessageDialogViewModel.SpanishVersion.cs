/*
 * Defines the dialog kinds and a view model for a Spanish message box whose type, title, text and
 * button labels are bindable.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Shared;

/// <summary>
/// Kinds of message a dialog can present.
/// </summary>
public enum MessageDialogType
{
    Info,
    Error,
    Warning,
    Question
}

public partial class MessageDialogViewModel : ObservableObject
{
    /// <summary>
    /// Starts as Info, matching the default title below.
    /// </summary>
    [ObservableProperty]
    private MessageDialogType _type = MessageDialogType.Info;

    [ObservableProperty]
    private string _title = "Información";

    [ObservableProperty]
    private string _message = "";

    [ObservableProperty]
    private bool _showSecondaryButton = false;

    [ObservableProperty]
    private string _primaryButtonText = "Aceptar";

    [ObservableProperty]
    private string _secondaryButtonText = "Cancelar";

    public IRelayCommand ConfirmCommand { get; }
    public IRelayCommand CancelCommand { get; }
}
