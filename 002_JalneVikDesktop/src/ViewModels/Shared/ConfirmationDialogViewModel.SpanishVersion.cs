/*
 * Holds Spanish default texts for a confirmation prompt as bindable properties, plus confirm and
 * cancel commands for a view to bind.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class ConfirmationDialogViewModel : ObservableObject
{
    [ObservableProperty]
    private string _title = "Confirmar Acción";

    [ObservableProperty]
    private string _message = "¿Está seguro de continuar?";

    /// <summary>
    /// Default label for the confirm button.
    /// </summary>
    [ObservableProperty]
    private string _confirmText = "Confirmar";

    public IRelayCommand ConfirmCommand { get; }
    public IRelayCommand CancelCommand { get; }
}
