using System.Text.Json.Serialization;

namespace JalneVik.Application.Stations;

// What kind of ticket a batch of items is being printed AS at a station.
public enum StationTicketKind { New, Add, Cancel, Change, CancelAll, Moved, Correction, Mixed, FreeForm }
