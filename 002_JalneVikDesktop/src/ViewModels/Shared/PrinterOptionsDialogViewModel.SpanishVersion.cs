/*
 * Exposes a fixed Spanish title and a close command for a print options dialog.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Desktop.Models;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class PrinterOptionsDialogViewModel : ObservableObject
{
    public string Title { get; } = "Imprimir";

    public IRelayCommand CloseCommand { get; }
}
