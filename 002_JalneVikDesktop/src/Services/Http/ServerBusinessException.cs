/*
 * Exception that carries the server's error text; the error translation handler throws it.
 */
namespace JalneVik.Desktop.Services.Http;

public class ServerBusinessException : Exception
{
    public ServerBusinessException(string message) : base(message)
    {
    }
}
