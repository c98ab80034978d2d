/*
 * Presents one cash drawer transaction in a details dialog and derives its icon, whether it was a
 * manual movement, and a notes label and text. Notes go through the optional localization service
 * so they appear in the current language. Without the service, labels fall back to their keys and
 * notes stay as stored.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Material.Icons;
using JalneVik.Application.DTOs;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.CashDrawer;

public partial class TransactionDetailsViewModel : ViewModelBase
{
    private readonly ILocalizationService? _loc;
    private string T(string key) => _loc?.Get(key) ?? key;
    [ObservableProperty]
    private TransactionDetailsDto _transaction;

    private readonly Action _closeAction;

    public TransactionDetailsViewModel(TransactionDetailsDto transaction, Action closeAction, JalneVik.Desktop.Services.ILocalizationService? localizationService = null)
    {
        _loc = localizationService;
        _transaction = transaction;
        _closeAction = closeAction;
    }

    [RelayCommand]
    private void Close()
    {
        _closeAction?.Invoke();
    }

    /// <summary>
    /// An IconKey that is null or not a MaterialIconKind name falls back to ArrowRotateLeft.
    /// </summary>
    public MaterialIconKind IconKind => Enum.TryParse<MaterialIconKind>(Transaction.IconKey, out var kind) ? kind : MaterialIconKind.ArrowRotateLeft;

    /// <summary>
    /// A transaction counts as manual when either its type or its icon key matches one of the
    /// listed values; a null transaction does not.
    /// </summary>
    public bool IsManualMovement => Transaction != null && (
        Transaction.TransactionType == "CashIn" || 
        Transaction.TransactionType == "CashOut" ||
        Transaction.TransactionType == "CapitalInjection" ||
        Transaction.IconKey == "ArrowDownCircle" ||
        Transaction.IconKey == "ArrowUpCircle"
    );

    // ShowNotesRow is always true — ALL transactions have a Notes entry.
    public bool ShowNotesRow => true;

    /// <summary>
    /// Manual movements get the label that marks notes as optional.
    /// </summary>
    public string NotesLabel => IsManualMovement ? T("TransNotesOptional") : T("TransNotes");
    public string NotesValue
    {
        get
        {
            if (Transaction == null || string.IsNullOrEmpty(Transaction.Notes))
                return T("NotProvidedLower");

            string modernNotes = Transaction.Notes;

            // Attempt to translate notes written in another language into the current one.
            if (_loc != null)
            {
                var currentLang = _loc.CurrentLanguage;
                // Try to decode from other languages to the current one
                foreach (var srcLang in new[] { "ar", "en", "hi" })
                {
                    if (srcLang == currentLang) continue;
                    string translated = _loc.TranslateLogDetails(modernNotes, srcLang, currentLang);
                    if (translated != modernNotes)
                    {
                        return translated;
                    }
                }
            }

            return modernNotes;
        }
    }
}
