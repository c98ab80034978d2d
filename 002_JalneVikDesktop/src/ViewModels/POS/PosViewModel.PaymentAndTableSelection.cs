using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.POS;
using JalneVik.Desktop.ViewModels.Tables;

namespace JalneVik.Desktop.ViewModels.POS
{
    /// <summary>
    /// ViewModel for the Point of Sale screen.
    /// Handles product search, cart management, and checkout functionality.
    /// </summary>
    public partial class PosViewModel : ViewModelBase
    {
        #region Quick payment

        [RelayCommand]
        private async Task PayCashAsync()
        {
            await ProcessCheckoutAsync(PaymentType.Cash);
        }

        private async Task PayCashAndPrintAsync()
        {
            // The sale prints as ProcessCheckoutAsync decides (open shift, printers set up).
            await ProcessCheckoutAsync(PaymentType.Cash);
        }

        [RelayCommand]
        private async Task PayCardAsync()
        {
            // A card sale is paid at once: a cash-type sale with the card as its method.
            SelectedPaymentMethod = PaymentMethod.Card;
            await ProcessCheckoutAsync(PaymentType.Cash);
            SelectedPaymentMethod = PaymentMethod.Cash;
        }

        private async Task PayCardAndPrintAsync()
        {
            SelectedPaymentMethod = PaymentMethod.Card;
            await ProcessCheckoutAsync(PaymentType.Cash);
            SelectedPaymentMethod = PaymentMethod.Cash;
        }

        #endregion

        #region Choose Table

        /// <summary>
        /// Applies a table chosen in the picker: the current table closes the picker,
        /// an occupied table with a held invoice resumes it (asking first over an open cart), any other table is selected.
        /// </summary>
        [RelayCommand]
        private async Task SelectTableAsync(PickerTable table)
        {
            if (table == null)
            {
                return;
            }

            if (table.IsCurrent)
            {
                CloseTablePicker();
                return;
            }

            // An occupied table with a held invoice resumes that invoice, and the selected table
            // fields are left unchanged here.
            if (table.IsOccupied && table.Held != null)
            {
                IsTablePickerOpen = false;
                // An open cart is replaced only once the cashier agrees, as the parked list's Resume asks.
                if (InvoiceItems.Any()) await ResumeSuspendedInvoiceAsync(table.Held.Invoice);
                else await RestoreSuspendedInvoiceAsync(table.Held.Invoice);
                return;
            }

            // The old name is kept before it is overwritten. Null means no table was selected yet,
            // so the toast reports a first selection instead of a switch.
            var previousName = SelectedTableName;
            SelectedTableId = table.Id;
            SelectedTableName = table.Name;
            IsTablePickerOpen = false;
            _dialogService.ShowToast(
                L(Str.Common_Information),
                previousName != null
                    ? string.Format(L(Str.Pos_TableSwitched), previousName, table.Name)
                    : string.Format(L(Str.Pos_TableSelected), table.Name),
                NotificationType.Success);
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }

        /// <summary>
        /// Selects a table by its number: finds the table across the floor picker
        /// payload and applies the same "Choose Table" switch flow as the overlay.
        /// </summary>
        [RelayCommand]
        private async Task SelectTableFromNumberAsync()
        {
            // A null entry is treated as empty, and blank input returns without a toast.
            var tableNumber = (TableNumberText ?? string.Empty).Trim();
            if (tableNumber.Length == 0)
            {
                return;
            }

            PickerTable? match = null;
            PickerFloor? matchFloor = null;
            foreach (var floor in PickerFloors)
            {
                // The name comparison ignores case. The first floor with a match wins, so a name
                // repeated on a later floor is never reached.
                var found = floor.Tables.FirstOrDefault(t =>
                    string.Equals(t.Name, tableNumber, StringComparison.OrdinalIgnoreCase));
                if (found != null)
                {
                    match = found;
                    matchFloor = floor;
                    break;
                }
            }

            if (match == null)
            {
                _dialogService.ShowToast(
                    L(Str.Common_Information),
                    string.Format(L(Str.Pos_TableNumberNotFound), tableNumber),
                    NotificationType.Warning);
                return;
            }

            // The matched table's floor is selected first, then the same flow as a click in the
            // picker runs.
            SelectPickerFloor(matchFloor!);
            await SelectTableAsync(match);
        }

        #endregion

        #region Table-aware ordering

        /// <summary>
        /// Asks what to do with kitchen changes that were not sent to the stations yet.
        /// Returns true when the caller may go on (sent or discarded), false on cancel.
        /// </summary>
        private async Task<bool> ConfirmLeaveWithUnsentChangesAsync()
        {
            // The prompt only applies when order details are used and something already went to
            // the stations.
            if (!UsesOrderDetails || !HasSentToStations)
            {
                return true;
            }

            try
            {
                var (_, _, _, ticketPlans) = await LoadStationPlansAsync(false);
                // With no pending ticket plans and no pending cancellations there is nothing to
                // ask about.
                if (ticketPlans.Count == 0 && GetPendingCancellationSummary() == null)
                {
                    return true;
                }

                var choice = await _dialogService.ShowChoiceAsync(
                    L(Str.Pos_UnsentChangesTitle),
                    L(Str.Pos_UnsentChangesMessage),
                    new[]
                    {
                        L(Str.Pos_UnsentChangesSend),
                        L(Str.Pos_UnsentChangesDiscard),
                        L(Str.Pos_UnsentChangesCancel)
                    });
                if (choice == 0)
                {
                    // The changes are sent before returning, so the caller leaves only after the
                    // send finishes.
                    await SendToStationsAsync(false, true);
                }

                // Index 0 is Send and 1 is Discard. Cancel, or any other result the dialog
                // returns, gives false so the caller stays.
                return choice == 0 || choice == 1;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Unsent kitchen changes check failed");
                // A failed check lets the caller go on rather than blocking the user. Nothing is
                // sent or discarded here.
                return true;
            }
        }

        #endregion

        #region Product search

        /// <summary>
        /// Waits for the typing pause, then runs the product search unless cancelled.
        /// </summary>
        private async Task DebounceSearchAsync(string query, CancellationTokenSource cts)
        {
            try
            {
                // A newer keystroke cancels this token, so only the last pause reaches the search.
                await Task.Delay(SearchDebounceDelay, cts.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            // The same token goes to the search, so a later query can still cancel it while it
            // runs.
            await LoadSearchResultsAsync(query, cts.Token);
        }

        #endregion

        #region Suspended Invoices

        /// <summary>
        /// Asks for confirmation, then resumes a suspended invoice.
        /// </summary>
        [RelayCommand]
        private async Task ResumeSuspendedInvoiceAsync(SuspendedInvoice invoice)
        {
            var confirm = await _dialogService.ShowConfirmationAsync(
                L(Str.Common_Confirm),
                L(Str.Pos_ResumeConfirm));

            if (!confirm)
                return;

            await RestoreSuspendedInvoiceAsync(invoice);
        }

        /// <summary>
        /// Deletes a suspended invoice.
        /// </summary>
        [RelayCommand]
        private async Task DeleteSuspendedInvoiceAsync(SuspendedInvoice invoice)
        {
            try
            {
                await _invoiceService.DeleteSuspendedInvoiceAsync(invoice.Id);
            }
            catch (Exception ex)
            {
                _dialogService.ShowToast(L(Str.Common_Error), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
                return;
            }

            // The list is changed only after the service delete succeeds. On failure it stays as
            // it was.
            SuspendedInvoices.Remove(invoice);
            HasSuspendedInvoices = SuspendedInvoices.Any();
            RefreshSuspendedInvoiceSummaries();

            // An emptied list closes the overlay and returns focus to search. Otherwise the first
            // summary becomes the selection.
            if (!HasSuspendedInvoices)
            {
                IsSuspendedListOpen = false;
                WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
            }
            else
            {
                SelectedSuspendedSummary = SuspendedInvoiceSummaries.FirstOrDefault();
            }
        }
        #endregion
    }
}
