/*
 * Lists the outcomes of scale-code parsing, starting with None.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Scale;

public enum ScaleParseFailure
{
    None,
    Empty,
    InvalidPattern,
    NoMatch,
    BadChecksum,
}
