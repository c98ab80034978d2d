/*
 * Contract for recording a PosDiagnosticLog entry asynchronously.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces
{
    public interface IPosDiagnosticService
    {
        Task LogAsync(PosDiagnosticLog log);
    }
}
