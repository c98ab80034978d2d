/*
 * Moves focus to the description box once a category is picked, by posting AutoFocus.Request at
 * input priority after the selection change.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.PurchaseOrders;

public partial class PurchaseOrderExpenseDialog : UserControl
{
    public PurchaseOrderExpenseDialog()
    {
        InitializeComponent();
        var categoryCombo = this.FindControl<ComboBox>("CategoryCombo");
        var descriptionBox = this.FindControl<TextBox>("DescriptionBox");
        if (categoryCombo != null && descriptionBox != null)
            categoryCombo.SelectionChanged += (_, _) =>
            {
                // A selection cleared to null leaves focus where it is.
                if (categoryCombo.SelectedItem != null)
                    Avalonia.Threading.Dispatcher.UIThread.Post(
                        () => Behaviors.AutoFocus.Request(descriptionBox, 0),
                        Avalonia.Threading.DispatcherPriority.Input);
            };
    }
}
