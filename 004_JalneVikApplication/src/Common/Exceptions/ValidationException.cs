namespace JalneVik.Application.Common.Exceptions;

/// <summary>Refused input: the messages of each field, by field name.</summary>
public class ValidationException : Exception
{
    public IDictionary<string, string[]> Errors { get; } = new Dictionary<string, string[]>();
}
