namespace JalneVik.Core.Exceptions;

/// <summary>
/// Marks an exception whose Message is meant for the user as it stands.
/// </summary>
public interface IUserMessage
{
}
