/*
 * Holds the observable state behind the point-of-sale screen: cart status, permission flags, store
 * branding, the note picker and note viewer, the default order type, price editing, the
 * add-product dialog, quick buttons with category chips, suspended invoices and the saving flag.
 * Each [ObservableProperty] field makes the CommunityToolkit generator emit a public property that
 * raises PropertyChanged when set. Fields marked NotifyPropertyChangedFor also raise change
 * notices for the named dependent properties, so bound views recompute them at the same moment.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.ViewModels.Customers;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.Settings;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    /// <summary>
    /// HasItems, HasQuickButtons, HasCategoryChips and HasSuspendedInvoices are stored flags, not
    /// derived from their collections, so they change only when assigned.
    /// </summary>
    [ObservableProperty]
    private bool _hasItems;

    [ObservableProperty]
    private string _statusMessage = string.Empty;

    [ObservableProperty]
    private int _invoiceItemCount;

    /// <summary>
    /// The Can flags from here down are plain bools. Their generated properties only store the
    /// value and notify the view, so whether an action is really allowed depends on the code that
    /// assigns them.
    /// </summary>
    [ObservableProperty]
    private bool _canDiscount;

    [ObservableProperty]
    private bool _canCheckoutCash;

    [ObservableProperty]
    private bool _canCheckoutDebt;

    [ObservableProperty]
    private bool _canSuspend;

    [ObservableProperty]
    private bool _canRemoveItem;

    [ObservableProperty]
    private bool _canClearCart;

    [ObservableProperty]
    private bool _canAddCustomer;

    [ObservableProperty]
    private bool _canAddProduct;

    [ObservableProperty]
    private bool _canChangePrice;

    [ObservableProperty]
    private bool _canOpenDrawer;

    [ObservableProperty]
    private bool _canManualTransaction;

    [ObservableProperty]
    private bool _canAddItem;

    [ObservableProperty]
    private bool _canViewPromotions;

    [ObservableProperty]
    private string _storeName = string.Empty;

    /// <summary>
    /// Nullable, so a store without a logo is represented by null.
    /// </summary>
    [ObservableProperty]
    private Bitmap? _storeLogo;

    [ObservableProperty]
    private bool _isNoteWindowOpen;

    [ObservableProperty]
    private string _noteWindowTitle = string.Empty;

    [ObservableProperty]
    private ObservableCollection<NoteChoice> _noteChoices = new();

    /// <summary>
    /// HasNoteChoices is raised only when a new collection is assigned here. Adding or removing
    /// items in the current collection does not raise it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasNoteChoices))]
    private ObservableCollection<NoteChoice> _shownNoteChoices = new();

    [ObservableProperty]
    private string _freeNoteText = string.Empty;

    [ObservableProperty]
    private string _noteSearchText = string.Empty;

    [ObservableProperty]
    private bool _showNoteSearch;

    /// <summary>
    /// Each set also raises HasNoteExtra, so the extra-note area follows the text.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasNoteExtra))]
    private string _noteExtraText = string.Empty;

    [ObservableProperty]
    private bool _isNoteViewOpen;

    [ObservableProperty]
    private string _noteViewTitle = string.Empty;

    [ObservableProperty]
    private string _noteViewText = string.Empty;

    /// <summary>
    /// Each assignment raises all three IsDefault flags and ShowTableButton, so the order-type
    /// selectors and the table row change together.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDefaultDineIn))]
    [NotifyPropertyChangedFor(nameof(IsDefaultTakeaway))]
    [NotifyPropertyChangedFor(nameof(IsDefaultDelivery))]
    [NotifyPropertyChangedFor(nameof(ShowTableButton))]
    private string _defaultOrderType = OrderTypes.DineIn;

    [ObservableProperty]
    private bool _canToggleSoldOut;

    /// <summary>
    /// One assignment raises both IsPriceEditable and IsPriceReadOnly, keeping the two opposite
    /// bindings in step.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsPriceEditable))]
    [NotifyPropertyChangedFor(nameof(IsPriceReadOnly))]
    private bool _allowPriceChange;

    [ObservableProperty]
    private string _stagedPriceEditText = string.Empty;

    [ObservableProperty]
    private decimal _quickCustomerInitialDebt;

    [ObservableProperty]
    private bool _canAddCustomerDebt;

    [ObservableProperty]
    private bool _isAddProductDialogOpen;

    [ObservableProperty]
    private AddEditProductViewModel _addProductViewModel;

    [ObservableProperty]
    private ObservableCollection<PosGridItemBase> _quickButtons;

    [ObservableProperty]
    private bool _hasQuickButtons;

    [ObservableProperty]
    private int? _activeCategoryFilterId;

    [ObservableProperty]
    private ObservableCollection<PosSectionHeaderItem> _categoryChips;

    [ObservableProperty]
    private bool _hasCategoryChips;

    /// <summary>
    /// Full suspended invoices and their summaries are kept as separate collections. A selection in
    /// the summary list does not by itself change the invoices collection.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SuspendedInvoice> _suspendedInvoices = new();

    [ObservableProperty]
    private bool _hasSuspendedInvoices;

    [ObservableProperty]
    private ObservableCollection<SuspendedInvoiceSummary> _suspendedInvoiceSummaries = new();

    [ObservableProperty]
    private SuspendedInvoiceSummary? _selectedSuspendedSummary;

    [ObservableProperty]
    private bool _isSuspendedListOpen;

    /// <summary>
    /// Toggling this also raises CommitButtonText and IsPosActionInteractive, so the commit label
    /// and the action controls update together while a save runs.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CommitButtonText))]
    [NotifyPropertyChangedFor(nameof(IsPosActionInteractive))]
    private bool _isSaving;
}
