/*
 * Wires the service orders screen to a ServiceOrdersViewModel. Each new data context is subscribed
 * to and told to load. A change to the dialog-open flag scrolls the edit panel to the top. Picking
 * a combo box option resets the box and focuses the order number box.
 */
using System;
using Avalonia.Controls;
using Avalonia.Threading;
using JalneVik.Desktop.ViewModels.ServiceOrders;

namespace JalneVik.Desktop.Views.ServiceOrders
{
    public partial class ServiceOrdersView : UserControl
    {
        private ServiceOrdersViewModel? _viewModel;

        public ServiceOrdersView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnOrderOptionSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            var comboBox = sender as ComboBox;
            // The reset is posted so it runs after the current selection event. Setting the
            // selection to null re-enters this handler with no added items, which the check above
            // skips.
            Dispatcher.UIThread.Post(() =>
            {
                if (comboBox is not null)
                {
                    comboBox.SelectedItem = null;
                }

                this.FindControl<TextBox>("OrderNumberTextBox")?.Focus();
            });
        }

        private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ServiceOrdersViewModel.IsDialogOpen))
            {
                this.FindControl<ScrollViewer>("EditPanelScroll")?.ScrollToHome();
            }
        }

        private void OnDataContextChanged(object? sender, EventArgs e)
        {
            if (_viewModel is not null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            _viewModel = DataContext as ServiceOrdersViewModel;

            if (_viewModel is not null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
                // Loading is started but not awaited, so any exception from it goes unobserved
                // here.
                _ = _viewModel.LoadAsync();
            }
        }
    }
}
