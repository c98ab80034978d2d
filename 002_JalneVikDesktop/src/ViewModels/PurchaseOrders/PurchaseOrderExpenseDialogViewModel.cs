/*
 * Backs a dialog that lists, adds and removes the extra expenses of a purchase order. It edits the
 * caller's ObservableCollection in place rather than a copy. The dialog model wraps each expense
 * in a row model for display and keeps its Rows collection in the same order as the parent
 * collection as expenses are added or removed. Descriptions are stored as canonical resource
 * strings, translated to the current language for display and mapped back to canonical form when a
 * new expense is added. Both models listen for BrandingUpdatedMessage and then re-read their
 * localized texts, lists and totals.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.PurchaseOrders
{
    /// <summary>
    /// Display wrapper around one stored expense. Every label is computed from the wrapped entity
    /// on each read, so labels change only when the entity does or when the language handler below
    /// raises change notices.
    /// </summary>
    public class ExpenseRowViewModel : ObservableObject
    {
        /// <summary>
        /// Must be set in the object initializer; both places here that build rows pass the same
        /// entity instance that sits in the parent collection.
        /// </summary>
        public required PurchaseOrderExpense Expense { get; init; }

        /// <summary>
        /// Resolves the localization service on every call. When there is no service container, no
        /// service or no translation, the key itself is returned, so untranslated text shows as its
        /// key.
        /// </summary>
        private static string L(string k) => (App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService)) as JalneVik.Desktop.Services.ILocalizationService)?.Get(k) ?? k;

        public string TypeLabel
        {
            // Uses the dialog's shared mapping, so variant or older spellings of a description all
            // show under the current language's label.
            get => PurchaseOrderExpenseDialogViewModel.GetLocalizedDescription(Expense.Description);
        }

        /// <summary>
        /// N3 always shows three decimals with the current culture's grouping, so 1234.5 becomes
        /// 1,234.500 under an English culture before it is placed into the localized amount format.
        /// </summary>
        public string AmountDisplay => string.Format(L("Po_Amount_Format"), Expense.Amount.ToString("N3"));
        /// <summary>
        /// The label follows the two flags: cash with drawer, cash without drawer (paid through the
        /// system or bank, the System method), or not cash (owed, the Failed / Pay Later method).
        /// </summary>
        public string PaymentLabel => Expense.IsCashPayment ? (Expense.AffectsCashDrawer ? L("Po_Payment_Physical_Cash") : L("Po_Payment_System_Bank")) : L("Po_Payment_Pay_Later");

        public bool IsCash => Expense.IsCashPayment;
        /// <summary>
        /// Cash and non-cash rows get different badge colour pairs; the view binds these hex
        /// strings directly.
        /// </summary>
        public string BadgeBackground => IsCash ? "#DCFCE7" : "#E0F2FE";
        public string BadgeForeground => IsCash ? "#16A34A" : "#0369A1";

        public ExpenseRowViewModel()
        {
            // The messenger keeps only a weak reference to the row. The handler raises change
            // notices for the three text properties so bindings re-read them in the new language;
            // the colours and IsCash do not depend on language.
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Register<JalneVik.Desktop.Messages.BrandingUpdatedMessage>(this, (r, m) =>
            {
                OnPropertyChanged("TypeLabel");
                OnPropertyChanged("PaymentLabel");
                OnPropertyChanged("AmountDisplay");
            });
        }
    }

    public partial class PurchaseOrderExpenseDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Same lookup as the row model: it returns the key when the service or translation is
        /// missing.
        /// </summary>
        private static string L(string k) => (App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService)) as JalneVik.Desktop.Services.ILocalizationService)?.Get(k) ?? k;

        /// <summary>
        /// Maps every known spelling of a description, from the Po_, Core_ and Dict_ resource
        /// groups plus older variants, onto its Po_ resource string, ignoring case. The collection
        /// initializer calls Add, so if two keys are equal ignoring case, static initialization of
        /// the class throws.
        /// </summary>
        private static readonly Dictionary<string, string> _expenseTypeKeyMap = new(StringComparer.OrdinalIgnoreCase)
        {
            // Transportation
            { JalneVik.Resources.Strings.Po_ExpenseType_Transport, JalneVik.Resources.Strings.Po_ExpenseType_Transport },
            { JalneVik.Resources.Strings.Core_ExpenseTransport, JalneVik.Resources.Strings.Po_ExpenseType_Transport },
            { JalneVik.Resources.Strings.Dict_ExpenseTransport, JalneVik.Resources.Strings.Po_ExpenseType_Transport },

            // Customs
            { JalneVik.Resources.Strings.Po_ExpenseType_Customs, JalneVik.Resources.Strings.Po_ExpenseType_Customs },
            { JalneVik.Resources.Strings.Core_ExpenseCustoms, JalneVik.Resources.Strings.Po_ExpenseType_Customs },
            { JalneVik.Resources.Strings.Dict_ExpenseCustoms, JalneVik.Resources.Strings.Po_ExpenseType_Customs },

            // Unloading
            { JalneVik.Resources.Strings.Po_ExpenseType_Unloading, JalneVik.Resources.Strings.Po_ExpenseType_Unloading },
            { JalneVik.Resources.Strings.Core_ExpenseUnloading, JalneVik.Resources.Strings.Po_ExpenseType_Unloading },
            { JalneVik.Resources.Strings.Dict_ExpenseUnloading, JalneVik.Resources.Strings.Po_ExpenseType_Unloading },

            // Other
            { JalneVik.Resources.Strings.Po_ExpenseType_Other, JalneVik.Resources.Strings.Po_ExpenseType_Other },
            { JalneVik.Resources.Strings.Core_ExpenseOther, JalneVik.Resources.Strings.Po_ExpenseType_Other },
            { JalneVik.Resources.Strings.Dict_ExpenseOther, JalneVik.Resources.Strings.Po_ExpenseType_Other },
            { JalneVik.Resources.Strings.Dict_ExpenseOtherOld, JalneVik.Resources.Strings.Po_ExpenseType_Other },

            // Paid
            { JalneVik.Resources.Strings.Po_Payment_Status_Paid, JalneVik.Resources.Strings.Po_Payment_Status_Paid },
            { JalneVik.Resources.Strings.Core_PaymentStatusPaid, JalneVik.Resources.Strings.Po_Payment_Status_Paid },
            { JalneVik.Resources.Strings.Dict_PaymentStatusPaid, JalneVik.Resources.Strings.Po_Payment_Status_Paid },

            // Pending
            { JalneVik.Resources.Strings.Po_Payment_Status_Pending, JalneVik.Resources.Strings.Po_Payment_Status_Pending },
            { JalneVik.Resources.Strings.Core_PaymentStatusPending, JalneVik.Resources.Strings.Po_Payment_Status_Pending },
            { JalneVik.Resources.Strings.Dict_PaymentStatusPending, JalneVik.Resources.Strings.Po_Payment_Status_Pending },

            // Cancelled
            { JalneVik.Resources.Strings.Po_Payment_Status_Cancelled, JalneVik.Resources.Strings.Po_Payment_Status_Cancelled },
            { JalneVik.Resources.Strings.Core_PaymentStatusCancelled, JalneVik.Resources.Strings.Po_Payment_Status_Cancelled },
            { JalneVik.Resources.Strings.Dict_PaymentStatusCancelled, JalneVik.Resources.Strings.Po_Payment_Status_Cancelled },
            { JalneVik.Resources.Strings.Dict_PaymentStatusCancelledOld, JalneVik.Resources.Strings.Po_Payment_Status_Cancelled },

            // Default type
            { JalneVik.Resources.Strings.Po_ExpenseType_DefaultType, JalneVik.Resources.Strings.Po_ExpenseType_DefaultType },
            { JalneVik.Resources.Strings.Core_ExpenseDefaultType, JalneVik.Resources.Strings.Po_ExpenseType_DefaultType },
            { JalneVik.Resources.Strings.Dict_ExpenseDefaultType, JalneVik.Resources.Strings.Po_ExpenseType_DefaultType }
        };

        /// <summary>
        /// Translates a stored description for display. Null or blank input is returned unchanged.
        /// Otherwise the trimmed text is checked first for the Paid status prefix, then looked up
        /// in the map, and unknown text is returned as given, untrimmed.
        /// </summary>
        public static string GetLocalizedDescription(string description)
        {
            if (string.IsNullOrWhiteSpace(description)) return description;
            string desc = description.Trim();

            // A description starting with the Paid status string is passed whole to the localizer
            // as a key, so any suffix is part of the key; if no translation exists, the trimmed
            // text comes back.
            if (desc.StartsWith(JalneVik.Resources.Strings.Po_Payment_Status_Paid))
            {
                return L(desc);
            }

            if (_expenseTypeKeyMap.TryGetValue(desc, out string? key))
            {
                return L(key);
            }
            return description;
        }

        /// <summary>
        /// Decides whether a payment-method text names the given method key. It checks first
        /// against the key's translation in the current language, then against a fixed fallback
        /// spelling tied to each of the three method keys; any other key matches only its
        /// translation.
        /// </summary>
        private static bool Matches(string? val, string key)
        {
            if (val == null) return false;
            if (val.Equals(L(key), StringComparison.OrdinalIgnoreCase)) return true;
            if (key == JalneVik.Resources.Strings.Po_ExpenseMethod_Cash) return val.Equals("Physical Cash", StringComparison.OrdinalIgnoreCase);
            if (key == JalneVik.Resources.Strings.Po_ExpenseMethod_System) return val.Equals(JalneVik.Resources.Strings.Po_Payment_Status_Paid, StringComparison.OrdinalIgnoreCase);
            if (key == JalneVik.Resources.Strings.Po_ExpenseMethod_Failed) return val.Equals("Pay Later", StringComparison.OrdinalIgnoreCase);
            return false;
        }

        /// <summary>
        /// Changing either staged input re-runs CanAddExpense, so the add button enables and
        /// disables as the user types.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(AddExpenseCommand))]
        private string? _selectedExpenseType;
        
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(AddExpenseCommand))]
        private decimal? _newAmount;

        /// <summary>
        /// RefreshLocalization replaces these lists as whole arrays rather than editing them, so
        /// bindings see a new list after a language change.
        /// </summary>
        [ObservableProperty] private IReadOnlyList<string> _expenseTypes = Array.Empty<string>();
        [ObservableProperty] private IReadOnlyList<string> _availablePaymentMethods = Array.Empty<string>();
        [ObservableProperty] private string _selectedPaymentMethod = string.Empty;

        /// <summary>
        /// RefreshFooter recomputes the three totals and the count text together after every change
        /// to the expenses.
        /// </summary>
        [ObservableProperty] private decimal _totalCashExpenses;
        [ObservableProperty] private decimal _totalDebtExpenses;
        [ObservableProperty] private decimal _grandTotalExpenses;
        [ObservableProperty] private string _expensesCountFooterText = string.Empty;

        public ObservableCollection<ExpenseRowViewModel> Rows { get; } = new ObservableCollection<ExpenseRowViewModel>();

        /// <summary>
        /// The caller's collection: adds and removals made here are visible to the caller at once,
        /// and this model has no cancel step.
        /// </summary>
        private readonly ObservableCollection<PurchaseOrderExpense> _parentExpenses;
        /// <summary>
        /// When false, the Cash method is left out of the payment choices, so no new expense can be
        /// marked as affecting the cash drawer.
        /// </summary>
        private readonly bool _isDrawerEnabled;
        
        [ObservableProperty]
        private bool _isReadOnly = false;
        
        /// <summary>
        /// Set by the view to close its window; the Close command does nothing while it is null.
        /// </summary>
        public Action? RequestClose { get; set; }

        public PurchaseOrderExpenseDialogViewModel(ObservableCollection<PurchaseOrderExpense> parentExpenses, bool isReadOnly = false, bool isDrawerEnabled = true)
        {
            _parentExpenses = parentExpenses;
            // Assigned to the field directly, so no change notice is raised during construction.
            _isReadOnly = isReadOnly;
            _isDrawerEnabled = isDrawerEnabled;

            // Runs before rows are seeded so the lists and a default payment method exist first;
            // SelectedPaymentMethod starts empty, so the first available method gets selected.
            RefreshLocalization();

            // Seed existing rows
            foreach (var exp in _parentExpenses)
            {
                Rows.Add(new ExpenseRowViewModel { Expense = exp });
            }

            RefreshFooter();

            // Registered with a weak reference, like the rows. On a language change the lists and
            // selections are rebuilt and the footer count text is reformatted.
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Register<JalneVik.Desktop.Messages.BrandingUpdatedMessage>(this, (r, m) =>
            {
                RefreshLocalization();
                RefreshFooter();
            });
        }

        /// <summary>
        /// Rebuilds the option lists in the current language, then re-selects the previous choices,
        /// so a language change keeps the staged type and method wherever a match is found.
        /// </summary>
        private void RefreshLocalization()
        {
            string? selType = SelectedExpenseType;
            string? selMethod = SelectedPaymentMethod;

            ExpenseTypes = new[] { 
                L(JalneVik.Resources.Strings.Po_ExpenseType_Transport),
                L(JalneVik.Resources.Strings.Po_ExpenseType_Customs),
                L(JalneVik.Resources.Strings.Po_ExpenseType_Unloading),
                L(JalneVik.Resources.Strings.Po_ExpenseType_Other),
                L(JalneVik.Resources.Strings.Po_Payment_Status_Paid),
                L(JalneVik.Resources.Strings.Po_Payment_Status_Pending),
                L(JalneVik.Resources.Strings.Po_Payment_Status_Cancelled),
                L(JalneVik.Resources.Strings.Po_ExpenseType_DefaultType)
            };
            
            // Order matters: index 0 is Cash, 1 is System and 2 is Failed. With the drawer
            // disabled only the last two remain, which makes System the default.
            var methods = new[] { L(JalneVik.Resources.Strings.Po_ExpenseMethod_Cash), L(JalneVik.Resources.Strings.Po_ExpenseMethod_System), L(JalneVik.Resources.Strings.Po_ExpenseMethod_Failed) };
            if (_isDrawerEnabled)
            {
                AvailablePaymentMethods = methods;
            }
            else
            {
                AvailablePaymentMethods = new[] { methods[1], methods[2] };
            }

            // An expense type with no match in the new list becomes null, which also disables the
            // add command.
            SelectedExpenseType = FindMatchedKey(selType, ExpenseTypes);
            
            if (!string.IsNullOrEmpty(selMethod))
            {
                // A payment method with no match falls back to the first available one rather than
                // staying empty.
                SelectedPaymentMethod = FindMatchedKey(selMethod, AvailablePaymentMethods) ?? AvailablePaymentMethods[0];
            }
            else
            {
                SelectedPaymentMethod = AvailablePaymentMethods[0];
            }
        }

        /// <summary>
        /// Finds the list entry that corresponds to a stored or previously shown value. It tries,
        /// in order, the description map with its translation, the three payment-method keys
        /// through Matches, and a case-insensitive text match. It returns null when the value is
        /// null or nothing matches; only the map lookup uses the trimmed text.
        /// </summary>
        private string? FindMatchedKey(string? val, IReadOnlyList<string> listKeys)
        {
            if (val == null) return null;
            string trimmed = val.Trim();

            if (_expenseTypeKeyMap.TryGetValue(trimmed, out string? key))
            {
                string localized = L(key);
                if (listKeys.Contains(localized)) return localized;
            }

            string[] statusKeys = { JalneVik.Resources.Strings.Po_ExpenseMethod_Cash, JalneVik.Resources.Strings.Po_ExpenseMethod_System, JalneVik.Resources.Strings.Po_ExpenseMethod_Failed };
            foreach (var skey in statusKeys)
            {
                if (Matches(val, skey))
                {
                    string localized = L(skey);
                    if (listKeys.Contains(localized)) return localized;
                }
            }

            return listKeys.FirstOrDefault(l => l.Equals(val, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Requires a non-blank type and an amount above zero; a null amount also fails the
        /// pattern.
        /// </summary>
        private bool CanAddExpense() => !string.IsNullOrWhiteSpace(SelectedExpenseType) && NewAmount is > 0;

        /// <summary>
        /// The toolkit generates AddExpenseCommand from this method, guarded by CanAddExpense.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanAddExpense))]
        private void AddExpense()
        {
            // System counts as a cash payment that leaves the drawer untouched, so choosing it
            // gives IsCashPayment true and AffectsCashDrawer false. Failed sets neither flag, so
            // that expense is totalled as debt.
            bool usesCash = Matches(SelectedPaymentMethod, JalneVik.Resources.Strings.Po_ExpenseMethod_Cash) || Matches(SelectedPaymentMethod, JalneVik.Resources.Strings.Po_ExpenseMethod_System);
            bool physical = Matches(SelectedPaymentMethod, JalneVik.Resources.Strings.Po_ExpenseMethod_Cash);

            // Turns the shown type label back into storage form. A direct key match gives its Po_
            // value; failing that, a value whose translation equals the label is used; if both
            // fail, the label text itself is stored.
            string canonical = SelectedExpenseType!;

            // Dynamically match any UI-selected option directly down to storage canonical strings!
            var matchedKVPair = _expenseTypeKeyMap.FirstOrDefault(kvp => kvp.Key.Equals(SelectedExpenseType, StringComparison.OrdinalIgnoreCase));
            // FirstOrDefault returns a default pair whose Value is null when no key matches, and
            // this check detects that case.
            if (matchedKVPair.Value != null)
            {
                canonical = matchedKVPair.Value;
            }
            else
            {
                // For example, if the current Transport label is not itself a map key, this still
                // finds Po_ExpenseType_Transport, because its translation equals the selected
                // label.
                string? reverse = _expenseTypeKeyMap.Values.Distinct().FirstOrDefault(v => L(v).Equals(SelectedExpenseType, StringComparison.OrdinalIgnoreCase));
                if (reverse != null) canonical = reverse;
            }

            var exp = new PurchaseOrderExpense
            {
                Description = canonical,
                Amount = NewAmount!.Value,
                IsCashPayment = usesCash,
                AffectsCashDrawer = physical
            };

            // The entity goes into the caller's collection and the row list in the same step,
            // keeping both in the same order.
            _parentExpenses.Add(exp);
            Rows.Add(new ExpenseRowViewModel { Expense = exp });
            
            RefreshFooter();

            // Reset staging inputs
            SelectedExpenseType = null;
            NewAmount = null;
            // Clearing the type and amount disables the add command until new input arrives. The
            // method resets to the first available one, which depends on whether the drawer is
            // enabled.
            SelectedPaymentMethod = AvailablePaymentMethods[0];
        }

        [RelayCommand]
        private void RemoveExpense(ExpenseRowViewModel? row)
        {
            // Does nothing while read-only; the command itself stays enabled.
            if (row == null || IsReadOnly) return;

            Rows.Remove(row);
            // The entity is found by Id, description and amount rather than by reference. When
            // several expenses share all three, the first one in the parent collection is removed.
            var exp = _parentExpenses.FirstOrDefault(e => e.Id == row.Expense.Id && e.Description == row.Expense.Description && e.Amount == row.Expense.Amount);
            if (exp != null) _parentExpenses.Remove(exp);
            
            RefreshFooter();
        }

        /// <summary>
        /// Totals come from the parent collection and the count from Rows. For one cash expense of
        /// 10 and one pay-later expense of 5, cash is 10, debt is 5 and the grand total is 15.
        /// </summary>
        private void RefreshFooter()
        {
            TotalCashExpenses = _parentExpenses.Where(e => e.IsCashPayment).Sum(e => e.Amount);
            TotalDebtExpenses = _parentExpenses.Where(e => !e.IsCashPayment).Sum(e => e.Amount);
            GrandTotalExpenses = _parentExpenses.Sum(e => e.Amount);
            ExpensesCountFooterText = string.Format(L("Po_Expenses_Count_Footer"), Rows.Count);
        }

        /// <summary>
        /// Generated as CloseCommand and runs whatever close action the view has set.
        /// </summary>
        [RelayCommand]
        private void Close()
        {
            RequestClose?.Invoke();
        }
    }
}
