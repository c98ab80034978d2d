using System.Threading.Tasks;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

/// <summary>
/// Writes a POS diagnostic log row.
/// </summary>
public interface IPosDiagnosticService
{
    /// <summary>
    /// Stores one diagnostic entry written by the point of sale.
    /// </summary>
    Task LogAsync(PosDiagnosticLog log);
}
