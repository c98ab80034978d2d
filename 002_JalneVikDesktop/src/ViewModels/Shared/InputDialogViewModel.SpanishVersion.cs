/*
 * Backs a Spanish text-input prompt: fixed title and message, an editable text bound two-way, and
 * confirm and cancel commands.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class InputDialogViewModel : ObservableObject
{
    public string Title { get; } = "Entrada";

    public string Message { get; } = "Por favor, ingrese la información:";

    /// <summary>
    /// Starts as an empty string.
    /// </summary>
    [ObservableProperty]
    private string _inputText = string.Empty;

    public IRelayCommand ConfirmCommand { get; }
    public IRelayCommand CancelCommand { get; }
}
