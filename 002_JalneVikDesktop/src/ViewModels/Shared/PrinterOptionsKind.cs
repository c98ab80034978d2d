namespace JalneVik.Desktop.ViewModels.Shared;

/// <summary>Which printer the options dialog is about (PrinterOptionsDialogViewModel.Kind).</summary>
public enum PrinterOptionsKind
{
    Receipt,
    Label,
    Jewelry,
    A4
}
