/*
 * Code-behind for the extra expenses list that starts the view model's loading when it is attached
 * and asks for the next page as the list nears its bottom.
 */
using Avalonia.Controls;
using System;

using JalneVik.Desktop.Interfaces;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Desktop.Views.Expenses;

public partial class AdditionalExpensesView : UserControl
{
    public AdditionalExpensesView()
    {
        InitializeComponent();
    }

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer scroller && DataContext is ViewModels.Expenses.AdditionalExpensesViewModel vm)
        {
            double totalScrollable = scroller.Extent.Height - scroller.Viewport.Height;
            // Content that fits without scrolling gives zero or less here, so scrolling never
            // loads a page in that case.
            if (totalScrollable <= 0) return;

            if (totalScrollable - scroller.Offset.Y < 40)
            {
                if (vm.LoadNextPageCommand.CanExecute(null))
                {
                    vm.LoadNextPageCommand.Execute(null);
                }
            }
        }
    }

    protected async override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        
        if (DataContext is ViewModels.Expenses.AdditionalExpensesViewModel vm)
        {
            // Runs each time the data context becomes this view model type, so setting a new one
            // initializes it again.
            await vm.InitializeAsync();
        }
    }
}
