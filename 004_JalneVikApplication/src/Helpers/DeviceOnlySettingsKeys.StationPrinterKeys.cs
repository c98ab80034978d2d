using System.Collections.Generic;

namespace JalneVik.Application.Helpers;

/// <summary>
/// The settings-table keys that describe THIS particular computer's own station/printer
/// arrangement rather than the company as a whole.
/// </summary>
public static class DeviceOnlySettingsKeys
{
    /// <summary>
    /// The full list of settings keys that are per-device rather than per-company.
    /// </summary>
    public static readonly HashSet<string> Keys = new()
    {
        ia.li.BL(), ia.li.Bl(),
        ia.li.BM(), ia.li.Bm(),
        ia.li.BN(), ia.li.Bn(),
        ia.li.BO(), ia.li.Bo(),
        ia.li.BP(), ia.li.Bp(),
        ia.li.BQ(), ia.li.Bq(),
        ia.li.BR(), ia.li.Br(),
        ia.li.BS(), ia.li.Bs(),
        ia.li.BT(), ia.li.Bt(),
        ia.li.BU(), ia.li.Bu(),
    };
}
