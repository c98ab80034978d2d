using System.Windows.Input;

namespace JalneVik.Desktop.ViewModels.Customers;

/// <summary>A customer form shown in the customer form dialog: save and close.</summary>
public interface ICustomerForm
{
    ICommand SaveCustomerCommand { get; }
    ICommand CloseDialogCommand { get; }
}
