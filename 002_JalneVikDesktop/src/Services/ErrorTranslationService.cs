/*
 * Turns any exception into a localized message for the user by walking it and its inner exceptions
 * and returning the first match. Typed network failures also queue a connection-lost dialog on the
 * UI thread. A static flag, shared by every instance, keeps that dialog from being queued again
 * while one is already pending or shown. Message-text checks cover cases that arrive without a
 * typed exception.
 */
using Avalonia.Threading;
using JalneVik.Application.Services;
using JalneVik.Core.Exceptions;
using JalneVik.Desktop.Services.Http;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace JalneVik.Desktop.Services;

public class ErrorTranslationService : IErrorTranslationService
{
    private readonly ILocalizationService _localizationService;
    private readonly IDialogService _dialogService;
    /// <summary>
    /// Static, so the guard holds across all instances of this service, not just one.
    /// </summary>
    private static bool _isShowingConnectionError;
    private static readonly object _connectionErrorLock = new();

    public ErrorTranslationService(
        ILocalizationService localizationService,
        IDialogService dialogService)
    {
        _localizationService = localizationService;
        _dialogService = dialogService;
    }

    private string L(string key) => _localizationService.Get(key);

    public string GetFriendlyMessage(System.Exception ex, string? entityContext = null)
    {
        Serilog.Log.Error(ex, "⚠️ Erro traduzido para exibição ao usuário ({EntityContext})", entityContext ?? "sem contexto");

        System.Exception? current = ex;
        // The checks run in a fixed order on each exception in the chain, and the first hit
        // returns. A typed network error therefore wins over every translation further down.
        while (current != null)
        {
            if (current is HttpRequestException
                || current is SocketException
                || current is TaskCanceledException)
            {
                ShowConnectionLostBehaviorAsync();
                return L("Error.ConnectionLost");
            }

            // A non-null result from UserErrors.Translate takes priority over the raw-message
            // checks below.
            var translated = UserErrors.Translate(current, L);
            if (translated != null)
            {
                return translated;
            }

            var message = current.Message;

            // Catches socket failures that only show up in the text of a wrapping exception, not
            // as a SocketException type.
            if (message.Contains("SocketException", System.StringComparison.OrdinalIgnoreCase))
            {
                return HandleConnectionError(message);
            }

            if (message.Contains("DbContext is not thread-safe", System.StringComparison.OrdinalIgnoreCase))
            {
                return HandleDbContextError(entityContext);
            }

            // Only these types have their raw message shown to the user; any other message is
            // passed over, and the next inner exception is tried.
            if (current is ServerBusinessException || current is JalneVik.Core.Exceptions.IUserMessage)
            {
                return message;
            }

            current = current.InnerException;
        }

        // Reached when the whole chain has been checked with no match.
        return L("Error.Generic_Fallback");
    }

    private void ShowConnectionLostBehaviorAsync()
    {
        lock (_connectionErrorLock)
        {
            // Inside the lock, only the first caller sets the flag and goes on to queue the
            // dialog. Later callers return at once.
            if (_isShowingConnectionError) return;

            _isShowingConnectionError = true;
        }
        // Post only queues the work and returns, so GetFriendlyMessage returns its text without
        // waiting for the dialog to close.
        Dispatcher.UIThread.Post(async () =>
        {
            try
            {
                await _dialogService.ShowConnectionLostDialogAsync();
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "❌ Falha ao exibir Dialog de conexão perdida");
            }
            finally
            {
                _isShowingConnectionError = false;
            }
        });
    }

    private string HandleConnectionError(string rawMessage)
    {
        // The first match wins. A message containing both "timed out" and "denied" gives
        // Error.Timeout.
        if (rawMessage.Contains("Target machine actively refused it", System.StringComparison.OrdinalIgnoreCase))
            return L("Error.Host_Refused");
        
        if (rawMessage.Contains("timed out", System.StringComparison.OrdinalIgnoreCase))
            return L("Error.Timeout");
            
        if (rawMessage.Contains("denied", System.StringComparison.OrdinalIgnoreCase))
            return L("Error.Access_Denied");

        if (rawMessage.Contains("No such host is known", System.StringComparison.OrdinalIgnoreCase))
            return L("Error.Host_NotFound");

        if (rawMessage.Contains("network is unreachable", System.StringComparison.OrdinalIgnoreCase))
            return L("Error.Network_Unreachable");

        return L("Error.Host_Unreachable");
    }

    private string HandleDbContextError(string? entityContext)
    {
        if (!string.IsNullOrWhiteSpace(entityContext))
        {
            // The entity context goes into the localized text as format argument {0}.
            return string.Format(L("Error.DbContext_Busy_Entity"), entityContext);
        }
        return L("Error.DbContext_Busy");
    }
}
