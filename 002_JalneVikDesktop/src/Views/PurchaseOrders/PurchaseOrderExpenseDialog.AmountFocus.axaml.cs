/*
 * Moves focus to the expense amount box as soon as a category is picked in the category combo box.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using JalneVik.Desktop.Behaviors;

namespace JalneVik.Desktop.Views.PurchaseOrders;

public partial class PurchaseOrderExpenseDialog : UserControl
{
    public PurchaseOrderExpenseDialog()
    {
        InitializeComponent();

        var categoryCombo = this.FindControl<ComboBox>("CategoryCombo");
        var amountBox = this.FindControl<TextBox>("ExpenseAmountInput");
        
        // If either named control is absent, no handler is attached.
        if (categoryCombo != null && amountBox != null)
        {
            categoryCombo.SelectionChanged += (s, e) =>
            {
                if (categoryCombo.SelectedItem != null)
                {
                    // Posting at Input priority lets the selection change finish before focus
                    // moves; a cleared selection (null) leaves focus alone.
                    Dispatcher.UIThread.Post(
                        () => AutoFocus.Request(amountBox, 0),
                        DispatcherPriority.Input);
                }
            };
        }
    }
}
