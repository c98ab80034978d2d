/*
 * Backs a quick-add customer dialog. The constructor places text the user had already typed into
 * either the phone or the name field, and the bound form fields collect the rest.
 * SaveCustomerAsync validates the form, builds a Customer, persists it through the customer
 * service, then broadcasts it through the weak-reference messenger, passes it to the onSaved
 * callback and shows a success toast. Validation exceptions from the save become a bulleted
 * warning toast, and any other exception becomes an error toast.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Application.Common.Exceptions;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Attributes;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Customers;

public partial class CustomerQuickAddViewModel : ViewModelBase, ICustomerForm
{
    private readonly ICustomerService _customerService;
    private readonly IDialogService _dialogService;
    private readonly IErrorTranslationService _errorTranslationService;
    private readonly Action<Customer> _onSaved;
    private readonly Action _onClosed;
    /// <summary>
    /// Set only through the init accessor of ShowInitialDebt, so it is false unless an object
    /// initializer sets it.
    /// </summary>
    private readonly bool _showInitialDebt;

    public CustomerQuickAddViewModel(
        ICustomerService customerService,
        IDialogService dialogService,
        IErrorTranslationService errorTranslationService,
        string? initialTypedText,
        Action<Customer> onSaved,
        Action onClosed)
    {
        _customerService = customerService;
        _dialogService = dialogService;
        _errorTranslationService = errorTranslationService;
        _onSaved = onSaved;
        _onClosed = onClosed;

        // Text counts as a phone only if, after trimming, LocalText.NormalizeDigits and removing
        // spaces, it is non-empty and all ASCII digits. For example " 0550 12 34 56 " becomes
        // "0550123456" and fills FormPhone, while "Ali 05" fills FormName with "Ali 05". Null or
        // blank input sets FormName to an empty string.
        var typed = (initialTypedText ?? string.Empty).Trim();
        var digitsOnly = LocalText.NormalizeDigits(typed).Replace(" ", string.Empty);
        if (digitsOnly.Length > 0 && digitsOnly.All(char.IsAsciiDigit))
            FormPhone = digitsOnly;
        else
            FormName = typed;
    }

    private static string L(string key)
    {
        return LocalText.Resolve(key);
    }

    public string DialogTitle => L("Customers.Legacy.117");
    public bool IsEditing => false;
    public bool ShowInitialDebt
    {
        get => _showInitialDebt;
        init => _showInitialDebt = value;
    }

    [ObservableProperty]
    private string _formName = string.Empty;

    [ObservableProperty]
    [LocalizedRegularExpression(@"^(05|06|07)[0-9]{8}$", "Customers_Legacy_118")]
    private string _formPhone = string.Empty;
    /// <summary>
    /// The first validation message for FormPhone, or null when it has none. The toolkit does not
    /// raise change notification for this property, so it is raised by hand after each validation.
    /// </summary>
    public string? FormPhoneError => GetErrors(nameof(FormPhone)).Cast<System.ComponentModel.DataAnnotations.ValidationResult>().FirstOrDefault()?.ErrorMessage;

    /// <summary>
    /// Validates on every change so the phone error updates while the user types.
    /// </summary>
    partial void OnFormPhoneChanged(string value)
    {
        ValidateProperty(value, nameof(FormPhone));
        OnPropertyChanged(nameof(FormPhoneError));
    }

    [ObservableProperty]
    private string _formEmail = string.Empty;
    [ObservableProperty]
    private string _formPostalCode = string.Empty;
    [ObservableProperty]
    private string _formAddress = string.Empty;
    [ObservableProperty]
    private Gender _formGender = Gender.Male;
    [ObservableProperty]
    private decimal _formInitialDebt;

    // Algerian Fiscal Data
    [ObservableProperty]
    private string _formRc = string.Empty;
    [ObservableProperty]
    private string _formNif = string.Empty;
    [ObservableProperty]
    private string _formNis = string.Empty;
    [ObservableProperty]
    private string _formArt = string.Empty;
    [ObservableProperty]
    private string _formActivity = string.Empty;

    public List<Gender> AvailableGenders { get; } = Enum.GetValues<Gender>().ToList();

    /// <summary>
    /// Explicit interface members expose the toolkit-generated commands through ICustomerForm.
    /// </summary>
    ICommand ICustomerForm.SaveCustomerCommand => SaveCustomerCommand;
    ICommand ICustomerForm.CloseDialogCommand => CloseDialogCommand;

    [RelayCommand]
    private void CloseDialog() => _onClosed();

    /// <summary>
    /// Turns blank optional fields into null instead of an empty string. Non-blank values are kept
    /// untrimmed.
    /// </summary>
    private static string? NullIfWhitespace(string value)
        => string.IsNullOrWhiteSpace(value) ? null : value;

    [RelayCommand]
    private async Task SaveCustomerAsync()
    {
        // Checks every annotated property, including fields the user never touched, and stops
        // without a toast if any fails.
        ValidateAllProperties();
        OnPropertyChanged(nameof(FormPhoneError));
        if (HasErrors)
            return;

        try
        {
            var newCustomer = new Customer
            {
                Name = FormName,
                Phone = NullIfWhitespace(FormPhone),
                Address = NullIfWhitespace(FormAddress),
                Email = NullIfWhitespace(FormEmail),
                PostalCode = NullIfWhitespace(FormPostalCode),
                Gender = FormGender,
                TotalDebt = FormInitialDebt,
                Rc = NullIfWhitespace(FormRc),
                Nif = NullIfWhitespace(FormNif),
                Nis = NullIfWhitespace(FormNis),
                Art = NullIfWhitespace(FormArt),
                Activity = NullIfWhitespace(FormActivity)
            };

            var createdCustomer = await _customerService.CreateAsync(newCustomer);

            // Update the object fields with the saved state without creating a new reference
            newCustomer.Id = createdCustomer.Id;
            // Only Id and Name are copied back; any other values on createdCustomer are not
            // applied to newCustomer.
            newCustomer.Name = createdCustomer.Name;

            // The message is sent before the callback runs, so listeners see the customer before
            // the dialog's owner handles it.
            WeakReferenceMessenger.Default.Send(new CustomerUpdatedMessage(newCustomer));
            _onSaved(newCustomer);

            _dialogService?.ShowToast(L("Customers.Legacy.115"), string.Format(L("Customers.Legacy.104"), L("Customers.Legacy.116")), NotificationType.Success);
        }
        catch (ValidationException ex)
        {
            // Each entry holds a group of messages, flattened here into one list.
            ShowValidationWarning(ex.Errors.SelectMany(error => error.Value));
        }
        catch (FluentValidation.ValidationException ex)
        {
            // FluentValidation's exception carries one message per failure.
            ShowValidationWarning(ex.Errors.Select(error => error.ErrorMessage));
        }
        catch (Exception ex)
        {
            // Falls back to the raw exception message when the translation service is null or
            // returns null.
            _dialogService?.ShowToast(L("Customers.Legacy.112"), _errorTranslationService?.GetFriendlyMessage(ex) ?? ex.Message, NotificationType.Error);
        }
    }
    
    private void ShowValidationWarning(IEnumerable<string> errors)
    {
        // Each error gets the bullet prefix and is joined with the localized separator: errors "A"
        // and "B" give prefix+"A", separator, prefix+"B".
        _dialogService?.ShowToast(
            L("Common.Validation_Block_Title"),
            string.Join(L("Common.List_Separator"), errors.Select(error => L("Common.Bullet_Prefix") + error)),
            NotificationType.Warning);
    }
}
