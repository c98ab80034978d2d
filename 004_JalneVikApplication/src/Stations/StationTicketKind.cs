/*
 * Enumerates six ticket kinds: new, add, cancel, change, cancel-all and moved.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using Serilog;

namespace JalneVik.Application.Stations
{
    public enum StationTicketKind
    {
        New,
        Add,
        Cancel,
        Change,
        CancelAll,
        Moved
    }
}
