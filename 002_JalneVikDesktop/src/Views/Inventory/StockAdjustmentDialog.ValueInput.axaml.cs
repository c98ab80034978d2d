using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using JalneVik.Desktop.Behaviors;
using JalneVik.Desktop.ViewModels.Inventory;

namespace JalneVik.Desktop.Views.Inventory;

public partial class StockAdjustmentDialog : UserControl
{
    private StockAdjustmentViewModel? _subscribedVm;

    public StockAdjustmentDialog()
    {
        this.InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (_subscribedVm != null)
        {
            _subscribedVm.PropertyChanged -= OnViewModelPropertyChanged;
            _subscribedVm = null;
        }
        if (this.DataContext is StockAdjustmentViewModel vm)
        {
            // Initial focus attempt
            SetInitialFocus();

            // Update focus on target change
            vm.PropertyChanged += OnViewModelPropertyChanged;
            _subscribedVm = vm;
        }
    }

    private void OnViewModelPropertyChanged(object? s, System.ComponentModel.PropertyChangedEventArgs args)
    {
        // A change to any of these four properties sends focus back to the value box.
        if (args.PropertyName == "SelectedTarget" || 
            args.PropertyName == "SelectedAction" ||
            args.PropertyName == "Value" ||
            args.PropertyName == "Reason")
        {
            SetInitialFocus();
        }
    }

    /// <summary>
    /// Posting at Background priority lets the focus request run after the pending layout work; if
    /// the box is not found, nothing is focused.
    /// </summary>
    private void SetInitialFocus()
    {
        // Wait for visual tree to be ready before focusing
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            var tb = this.FindControl<TextBox>("ValueTextBox");
            if (tb != null)
            {
                AutoFocus.Request(tb, 0);
            }
        }, Avalonia.Threading.DispatcherPriority.Background);
    }

    private void OnValueTextBoxPreviewTextInput(object? sender, TextInputEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Text)) return;

        // 1. Check if we are in "Weight Mode" (adjusting opened stock)
        bool isWeightMode = false;
        if (this.DataContext is StockAdjustmentViewModel vm)
        {
            // Weight mode covers opened stock always, and main stock only for products sold by
            // weight. The text-changed handler repeats this rule, so the two must match.
            isWeightMode = vm.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.OpenedStock ||
                           (vm.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.ClosedStock && vm.Product.IsSoldByWeight);
        }

        // 2. Unit Mode protection (Prevent starting with zero)
        if (!isWeightMode && sender is TextBox tb)
        {
            // This only stops a zero typed at caret 0. Pasted or later leading zeros are trimmed
            // in the text-changed handler.
            if (tb.CaretIndex == 0 && e.Text.StartsWith("0"))
            {
                e.Handled = true;
                return;
            }
        }

        // 3. Block the Arabic decimal separator
        if (e.Text.Contains("٫"))
        {
            e.Handled = true; // Strictly disable ٫
            return;
        }

        // 4. Input Validation: Only allow digits and decimal separators.
        foreach (char c in e.Text)
        {
            // Setting Handled rejects the whole inserted chunk, so one bad character blocks an
            // entire paste.
            if (!char.IsDigit(c))
            {
                if (isWeightMode)
                {
                    // In weight mode, allow one decimal separator, but only if we don't already have one.
                    if (c == '.' || c == ',')
                    {
                        // Only the existing text is checked for a separator. A chunk bringing two
                        // separators gets through here, and the text-changed pass keeps only the
                        // first.
                        if (sender is TextBox currentTb)
                        {
                            string currentText = currentTb.Text ?? "";
                            
                            // Check if we already have a separator
                            if (currentText.Contains('.') || currentText.Contains(','))
                            {
                                e.Handled = true; // Block all separator variations
                                return;
                            }
                        }
                        continue; 
                    }
                }

                // Otherwise, block all non-digit chars
                e.Handled = true;
                break;
            }
        }
    }

    private void OnValueTextBoxTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is not TextBox tb) return;
        string text = tb.Text ?? "";
        if (string.IsNullOrEmpty(text)) return;

        // 1. Check weight mode
        bool isWeightMode = false;
        if (this.DataContext is StockAdjustmentViewModel vm)
        {
            isWeightMode = vm.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.OpenedStock ||
                           (vm.SelectedTarget == StockAdjustmentViewModel.AdjustmentTarget.ClosedStock && vm.Product.IsSoldByWeight);
        }

        // 2. Zero Start Protection (Stock Adjustment Page)
        if (text.StartsWith("0") && text != "0")
        {
            // Weight mode keeps "0." and "0,". Otherwise leading zeros go: "007" becomes "7", and
            // "00" becomes "" in unit mode or "0" in weight mode.
            if (!isWeightMode || (!text.StartsWith("0.") && !text.StartsWith("0,")))
            {
                string cleanText = text.TrimStart('0');
                // If empty after trim, default to 0 or empty based on mode
                if (string.IsNullOrEmpty(cleanText)) cleanText = isWeightMode ? "0" : "";
                
                // Setting Text raises this handler again, so the later cleaning steps run on the
                // trimmed text.
                tb.Text = cleanText;
                tb.CaretIndex = cleanText.Length;
                return;
            }
        }

        // 3. Strip the Arabic decimal separator
        string cleaned = text.Contains("٫") ? text.Replace("٫", "") : text;

        // 4. Strict separator check for Unit Mode
        if (!isWeightMode)
        {
            cleaned = cleaned.Replace(".", "").Replace(",", "");
        }

        // 4. Perform digit-only cleaning and structural separator validation
        if (isWeightMode)
        {
            // Keeps digits and the first separator, normalized to '.', e.g. "1,2.5" becomes
            // "1.25".
            var sb = new System.Text.StringBuilder();
            bool hasSeparator = false;
            foreach (char c in cleaned)
            {
                if (char.IsDigit(c)) sb.Append(c);
                else if (c == '.' || c == ',')
                {
                    if (!hasSeparator)
                    {
                        sb.Append('.');
                        hasSeparator = true;
                    }
                }
            }
            cleaned = sb.ToString();
        }
        else
        {
            // Standard cleaning
            var sb = new System.Text.StringBuilder();
            foreach (char c in cleaned)
            {
                if (char.IsDigit(c)) sb.Append(c);
            }
            cleaned = sb.ToString();
        }

        // 5. Finalize if needed
        if (cleaned != text)
        {
            // Text is written back only when it changed, which ends the re-entry this assignment
            // causes; the caret goes to the end.
            tb.Text = cleaned;
            tb.CaretIndex = cleaned.Length;
        }
    }
}
