/*
 * Records one run for a party, a customer by default: its balance before, the documents' balance,
 * the opening difference and how many documents were settled.
 */
using System;

namespace JalneVik.Core.Entities;

public class LedgerBridgeEntry
{
    public int Id { get; set; }
    public int PartyId { get; set; }
    public string PartyType { get; set; } = "Customer";
    public string PartyName { get; set; } = "";
    public decimal BalanceBefore { get; set; }
    public decimal DocumentsBalance { get; set; }
    public decimal OpeningDifference { get; set; }
    public int DocumentsSettled { get; set; }
    public DateTime RunAt { get; set; } = DateTime.UtcNow;
}
