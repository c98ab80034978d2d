/*
 * Contract that turns an exception, plus an optional entity context, into a message.
 */
using System;

namespace JalneVik.Desktop.Services;

public interface IErrorTranslationService
{
    string GetFriendlyMessage(Exception ex, string entityContext = null);
}
