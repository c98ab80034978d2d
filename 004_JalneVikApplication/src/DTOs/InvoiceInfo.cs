/*
 * Describes an invoice's returns as lines plus totals, and derives refunds, exchange difference
 * and returned quantity per invoice item, always skipping voided lines.
 */
namespace JalneVik.Application.DTOs;

public record InvoiceReturnLine(
	int Id,
	int InvoiceItemId,
	string ProductName,
	string Variant,
	DateTime Date,
	decimal Quantity,
	decimal Amount,
	bool Damaged,
	bool IsExchange,
	string? ExchangedFor,
	string? UserName,
	bool IsVoided,
	DateTime? VoidedAt,
	string? VoidedBy,
	bool CanUndo);

public record InvoiceReturnsInfo(
	decimal Total,
	decimal ReturnedAmount,
	decimal NetTotal,
	decimal ProfitAfterReturns,
	List<InvoiceReturnLine> Returns)
{
	public decimal Refunded => Math.Round(
		Returns.Where(d => !d.IsVoided && !d.IsExchange).Sum(d => d.Amount), 2);

	/// <summary>
	/// Zero unless a non-voided exchange exists; for example, Refunded 10 and ReturnedAmount 25
	/// give -15.
	/// </summary>
	public decimal ExchangeDifference =>
		Returns.Any(d => !d.IsVoided && d.IsExchange) ? Math.Round(Refunded - ReturnedAmount, 2) : 0;

	/// <summary>
	/// Lines for the same invoice item are summed, so quantities 2 and 1 give 3.
	/// </summary>
	public Dictionary<int, decimal> ReturnedByLine() => Returns.Where(d => !d.IsVoided).GroupBy(d => d.InvoiceItemId).ToDictionary(d => d.Key, d => d.Sum(x => x.Quantity));
}
