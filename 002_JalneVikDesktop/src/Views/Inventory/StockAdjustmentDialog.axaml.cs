/*
 * Keeps the stock adjustment amount box focused and limited to valid numbers for the current flow.
 * When the view model arrives, or its flow, target, weight or quantity changes, focus is requested
 * again on AmountInput after layout settles. Two handlers filter input: TextInput blocks bad
 * keystrokes before they land, and TextChanged cleans whatever text ends up in the box, such as
 * pasted or bound values. Both decide the flow the same way: the weight flow allows one decimal
 * separator, and the other flow takes only whole digits without a leading zero.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using JalneVik.Desktop.Behaviors;
using JalneVik.Desktop.ViewModels.Inventory;
using System;
using System.ComponentModel;

namespace JalneVik.Desktop.Views.Inventory;

public partial class StockAdjustmentDialog : UserControl
{
    private StockAdjustmentViewModel? _subscribedVm;

    public StockAdjustmentDialog()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (_subscribedVm != null)
        {
            _subscribedVm.PropertyChanged -= OnViewModelPropertyChanged;
            _subscribedVm = null;
        }
        if (DataContext is StockAdjustmentViewModel vm)
        {
            // Focus is requested at once for the first view model, then again on each relevant
            // property change through the subscription.
            UpdateFocus();
            vm.PropertyChanged += OnViewModelPropertyChanged;
            _subscribedVm = vm;
        }
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(StockAdjustmentViewModel.IsWeightFlow) || 
            e.PropertyName == nameof(StockAdjustmentViewModel.SelectedTarget) ||
            e.PropertyName == nameof(StockAdjustmentViewModel.Weight) ||
            e.PropertyName == nameof(StockAdjustmentViewModel.Quantity))
        {
            UpdateFocus();
        }
    }

    private void UpdateFocus()
    {
        // Defer focus assignment until after the UI container / visibility bindings
        // have fully resolved. Without this, CanFocus may still be false at call time
        // and AutoFocus silently does nothing.
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            var tb = this.FindControl<TextBox>("AmountInput");
            if (tb != null)
            {
                AutoFocus.Request(tb, 0);
            }
        }, Avalonia.Threading.DispatcherPriority.Background);
    }

    private void NumericInput_TextInput(object? sender, TextInputEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Text)) return;

        // Mirror the ViewModel's IsWeightFlow: Weight for weighted products, discrete
        // quantity for everything else (including weight-by products selling retail).
        bool isWeightFlow = false;
        if (DataContext is StockAdjustmentViewModel vm)
        {
            // Opened stock is always entered by weight; the main stock only when the product is
            // sold by weight.
            isWeightFlow = vm.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.OpenedStock ||
                           (vm.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.Main && vm.Product.IsSoldByWeight);
        }

        // Forbid leading zero in non-weight flows.
        if (!isWeightFlow && sender is TextBox tb && tb.CaretIndex == 0)
        {
            // Only a 0 typed at the very start is blocked, so 10 can still be typed; in the weight
            // flow 0.5 stays allowed.
            if (e.Text.StartsWith("0"))
            {
                e.Handled = true;
                return;
            }
        }

        // Reject the Arabic decimal separator outright.
        if (e.Text.Contains("٫"))
        {
            e.Handled = true;
            return;
        }

        // Every character must be a digit; in the weight flow a '.' or ',' is also let through
        // unless the box already holds one, so typing '.' into 1.5 is rejected.
        foreach (var c in e.Text)
        {
            if (!char.IsDigit(c))
            {
                if (isWeightFlow)
                {
                    if (c == '.' || c == ',')
                    {
                        if (sender is TextBox tbCurrent && ((tbCurrent.Text ?? "").Contains(".") || (tbCurrent.Text ?? "").Contains(",")))
                        {
                            e.Handled = true;
                            return;
                        }
                        continue;
                    }
                }
                e.Handled = true;
                return;
            }
        }
    }

    private void NumericInput_TextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is not TextBox tb) return;

        string text = tb.Text ?? "";
        // An empty box is left alone so the user can clear it.
        if (string.IsNullOrEmpty(text)) return;

        bool isWeightFlow = false;
        if (DataContext is StockAdjustmentViewModel vm)
        {
            isWeightFlow = vm.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.OpenedStock ||
                           (vm.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.Main && vm.Product.IsSoldByWeight);
        }

        // Standardize leading zeros — but preserve a numeric prefix when the flow intentionally
        // accepts a leading "0"/"0." sequence (e.g. weight inputs like "0.5").
        if (text.StartsWith("0") && text != "0")
        {
            // Trims leading zeros, e.g. 007 becomes 7 and, in the weight flow, 05 becomes 5, while
            // 0.5 is kept; an all-zero entry like 000 becomes empty in the discrete flow and 0 in
            // the weight flow.
            if (!isWeightFlow || (!text.StartsWith("0.") && !text.StartsWith("0,")))
            {
                string trimmed = text.TrimStart('0');
                if (string.IsNullOrEmpty(trimmed))
                {
                    trimmed = (isWeightFlow) ? "0" : "";
                }
                tb.Text = trimmed;
                tb.CaretIndex = trimmed.Length;
                // Returns right after rewriting the text; the new value comes back through this
                // handler, where the remaining cleanup runs.
                return;
            }
        }

        // Strip Arabic Decimal
        var normalized = text;
        if (normalized.Contains("٫"))
        {
            normalized = normalized.Replace("٫", "");
        }

        // Clean separators for discrete flows: scrub any stray '.'/',' a paste or programmatic
        // assignment may have introduced.
        if (!isWeightFlow)
        {
            normalized = normalized.Replace(".", "").Replace(",", "");
        }

        // Final parsing pass
        if (DataContext is StockAdjustmentViewModel vm2 &&
            (vm2.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.OpenedStock ||
             (vm2.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.Main && vm2.Product.IsSoldByWeight)))
        {
            // Weight Flow (Decimal)
            var sb = new System.Text.StringBuilder();
            bool hasDecimal = false;
            // Keeps digits and turns only the first separator into '.', so 1,2,3 becomes 1.23, and
            // any other characters are dropped.
            foreach (char c in normalized)
            {
                if (char.IsDigit(c)) sb.Append(c);
                else if (c == '.' || c == ',')
                {
                    if (!hasDecimal)
                    {
                        sb.Append('.');
                        hasDecimal = true;
                    }
                }
            }
            normalized = sb.ToString();
        }
        else
        {
            // Discrete Flow (Integer)
            var sb = new System.Text.StringBuilder();
            // Keeps digits only, so a pasted 1.000 becomes 1000.
            foreach (char c in normalized)
            {
                if (char.IsDigit(c)) sb.Append(c);
            }
            normalized = sb.ToString();
        }

        // Writing back only when something changed stops the handler from reassigning the same
        // text over and over; the caret then moves to the end.
        if (normalized != text)
        {
            tb.Text = normalized;
            tb.CaretIndex = normalized.Length;
        }
    }
}
