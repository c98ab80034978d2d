/*
 * Allocates a customer's payments and credit notes to open on-account invoices and positive debt
 * adjustments, oldest first, and records each share as a PaymentAllocation row. SettleAsync loads
 * the customer's invoices, adjustments, payments and existing allocations, then passes them to
 * Settlement.Run. Run checks the stored rows, trims any over-allocation, applies free money in
 * date order, and writes back paid amounts, paid flags and the customer's balance. Run only
 * changes tracked entities, so the caller has to save the context afterwards. ChooseAsync is
 * separate: it writes cashier-chosen allocations and saves them itself.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Infrastructure.Ledger;

/// <summary>
/// Ügyfél-folyószámla: a befizetéseket és jóváírásokat a nyitott hitelre szóló
/// számlákhoz és tartozástételekhez rendeli, a legrégebbitől kezdve.
/// </summary>
public static class CustomerLedger
{
    /// <summary>
    /// Keeps only the customer's invoices that are on account, not deleted, and neither proforma
    /// nor cancelled; SettleAsync and ChooseAsync share this filter.
    /// </summary>
    public static IQueryable<Invoice> OnAccount(IQueryable<Invoice> invoices, int customerId)
    {
        return invoices.Where(i =>
            i.CustomerId == customerId
            && i.PaymentType == PaymentType.OnAccount
            && !i.IsDeleted
            && i.Status != InvoiceStatus.Proforma
            && i.Status != InvoiceStatus.Cancelled);
    }

    /// <summary>
    /// Újraszámolja az ügyfél folyószámláját: a szabad befizetéseket a legrégebbi nyitott
    /// tartozásokhoz rendeli, frissíti a számlák és az ügyfél egyenlegét.
    /// </summary>
    public static async Task<Result> SettleAsync(JalneVikDbContext context, int customerId)
    {
        var customer = await context.Customers.FirstOrDefaultAsync(c => c.Id == customerId);
        // An unknown customer gets an all-zero result, and nothing in the context is touched.
        if (customer is null) return new Result(0, 0, 0, 0);

        // Every set is loaded in full for this one customer, because Run matches allocations to
        // items in memory by id.
        var invoices = await OnAccount(context.Invoices, customerId).ToListAsync();
        var adjustments = await context.DebtAdjustments.Where(a => a.CustomerId == customerId).ToListAsync();
        var payments = await context.DebtPayments.Where(p => p.CustomerId == customerId).ToListAsync();
        var allocations = await context.PaymentAllocations.Where(a => a.CustomerId == customerId).ToListAsync();

        var settlement = new Settlement(invoices, adjustments, payments, allocations);
        // Run does not call SaveChanges, so its changes stay pending in the context until the
        // caller saves them.
        return settlement.Run(context, customer);
    }

    /// <summary>
    /// A pénztárban kézzel választott számlákra osztja a befizetést, a legrégebbi számlától
    /// kezdve; a létrehozott kiosztásokat választottként jelöli.
    /// </summary>
    public static async Task ChooseAsync(JalneVikDbContext context, DebtPayment payment, IReadOnlyCollection<int> invoiceIds)
    {
        // With no invoices chosen, no query runs and nothing is saved.
        if (invoiceIds.Count == 0) return;
        var invoices = await OnAccount(context.Invoices, payment.CustomerId)
            .Where(i => invoiceIds.Contains(i.Id))
            .OrderBy(i => i.Date)
            .ThenBy(i => i.Id)
            .ToListAsync();

        // Any amount left after the chosen invoices stays unallocated here; a later settlement run
        // can place it automatically.
        var remaining = payment.Amount;
        foreach (var invoice in invoices)
        {
            if (remaining <= 0) break;
            // The open amount is the total less returns, never below zero, minus what is already
            // paid. For example, total 120, returned 20 and paid 30 leaves 70.
            var left = Math.Round(Math.Max(0, invoice.Total - invoice.ReturnedAmount) - invoice.PaidAmount, 2);
            if (left <= 0) continue;
            var part = Math.Min(left, remaining);
            context.PaymentAllocations.Add(new PaymentAllocation
            {
                CustomerId = payment.CustomerId,
                DebtPaymentId = payment.Id,
                InvoiceId = invoice.Id,
                Amount = part,
                IsChosen = true
            });
            // PaidAmount is raised at once, so a second pass over the same invoice sees the
            // smaller open amount.
            invoice.PaidAmount += part;
            remaining -= part;
        }

        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Every amount in the settlement goes through this rounding: two decimals, with midpoints away
    /// from zero, so 2.345 becomes 2.35.
    /// </summary>
    private static decimal Round(decimal value) => Math.Round(value, 2, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Bucket is one debt item, either an invoice or a positive adjustment, with the amount it is
    /// due and the amount assigned to it so far in memory.
    /// </summary>
    private sealed class Bucket(Invoice? invoice, DebtAdjustment? adjustment, DateTime date, decimal due)
    {
        public Invoice? Invoice { get; } = invoice;
        public DebtAdjustment? Adjustment { get; } = adjustment;
        public DateTime Date { get; } = date;
        public decimal Due { get; } = due;
        public decimal Paid { get; set; }
        public decimal Left => Round(Due - Paid);
    }

    /// <summary>
    /// Funding is one source of money, either a payment or a negative adjustment used as credit.
    /// Its Free value is the part not yet assigned.
    /// </summary>
    private sealed class Funding(DebtPayment? payment, DebtAdjustment? credit, DateTime date, decimal amount)
    {
        public DebtPayment? Payment { get; } = payment;
        public DebtAdjustment? Credit { get; } = credit;
        public DateTime Date { get; } = date;
        public decimal Amount { get; } = amount;
        public decimal Used { get; set; }
        public decimal Free => Round(Amount - Used);
    }

    /// <summary>
    /// Settlement keeps the buckets and sources in order for one customer; the allocations list
    /// holds the rows that remain valid while Run is working.
    /// </summary>
    internal sealed class Settlement
    {
        private readonly List<Bucket> buckets;
        private readonly List<Funding> credits;
        private readonly List<PaymentAllocation> allocations;

        public Settlement(
            IEnumerable<Invoice> invoices,
            IEnumerable<DebtAdjustment> adjustments,
            IEnumerable<DebtPayment> payments,
            IEnumerable<PaymentAllocation> allocations)
        {
            var debtAdjustments = adjustments.ToList();
            // Debts are sorted by date. On the same date an invoice comes before an adjustment,
            // and then the lower id comes first, so the oldest-first order is fixed.
            buckets = invoices
                .Where(i => i.PaymentType == PaymentType.OnAccount && !i.IsDeleted && i.Status != InvoiceStatus.Proforma)
                .Select(i => new Bucket(i, null, i.Date, Round(Math.Max(0, i.Total - i.ReturnedAmount))))
                .Concat(debtAdjustments
                    .Where(a => !a.IsVoided && a.Amount > 0)
                    .Select(a => new Bucket(null, a, a.Date, Round(a.Amount))))
                .OrderBy(b => b.Date)
                .ThenBy(b => b.Invoice is null ? 1 : 0)
                .ThenBy(b => b.Invoice?.Id ?? b.Adjustment!.Id)
                .ToList();
            // A negative adjustment becomes a credit with the sign flipped, so an adjustment of
            // -25 gives 25 to spend. Payments come before credits on the same date.
            credits = payments
                .Where(p => !p.IsVoided && p.Amount > 0)
                .Select(p => new Funding(p, null, p.PaymentDate, Round(p.Amount)))
                .Concat(debtAdjustments
                    .Where(a => !a.IsVoided && a.Amount < 0)
                    .Select(a => new Funding(null, a, a.Date, Round(-a.Amount))))
                .OrderBy(c => c.Date)
                .ThenBy(c => c.Payment is null ? 1 : 0)
                .ThenBy(c => c.Payment?.Id ?? c.Credit!.Id)
                .ToList();
            this.allocations = allocations.ToList();
        }

        public Result Run(JalneVikDbContext context, Customer customer)
        {
            // A meglévő kiosztásokat a tételeikhez kötjük; ami már nem köthető, azt töröljük.
            var invoices = buckets.Where(b => b.Invoice is not null).ToDictionary(b => b.Invoice!.Id);
            var adjustments = buckets.Where(b => b.Adjustment is not null).ToDictionary(b => b.Adjustment!.Id);
            var taken = credits.Where(c => c.Payment is not null).ToDictionary(c => c.Payment!.Id);
            var refunds = credits.Where(c => c.Credit is not null).ToDictionary(c => c.Credit!.Id);

            var meets = new Dictionary<PaymentAllocation, Bucket>(ReferenceEqualityComparer.Instance);
            var against = new Dictionary<PaymentAllocation, Funding>(ReferenceEqualityComparer.Instance);
            // The loop runs over a copy, because Remove takes rows out of allocations during the
            // loop.
            foreach (var row in allocations.ToList())
            {
                Bucket? bucket = null;
                Funding? credit = null;
                // When InvoiceId is set, only the invoice is looked up. A row whose invoice is no
                // longer on account therefore has no bucket and gets deleted.
                if (row.InvoiceId is { } i) invoices.TryGetValue(i, out bucket);
                else if (row.DebtAdjustmentId is { } a) adjustments.TryGetValue(a, out bucket);
                if (row.DebtPaymentId is { } p) taken.TryGetValue(p, out credit);
                else if (row.CreditAdjustmentId is { } c) refunds.TryGetValue(c, out credit);
                if (bucket is null || credit is null || row.Amount <= 0)
                {
                    Remove(context, row);
                    continue;
                }
                meets[row] = bucket;
                against[row] = credit;
            }

            // Sem a forrás, sem a tartozás nem lehet túlosztva.
            foreach (var group in allocations.GroupBy(a => against[a]).ToList())
            {
                // Rows are first capped by their source amount. The second grouping below then
                // runs on what is left, and caps the rows again by each debt's due amount.
                Trim(context, group, group.Key.Amount);
            }
            foreach (var group in allocations.GroupBy(a => meets[a]).ToList())
            {
                Trim(context, group, group.Key.Due);
            }

            // Paid and Used start at zero, so after this loop they hold exactly the sums of the
            // stored rows that remain.
            foreach (var row in allocations)
            {
                meets[row].Paid += row.Amount;
                against[row].Used += row.Amount;
            }
            // One automatic row per source and debt pair is kept as a key. Later automatic shares
            // for that pair are added to this row, so no new row is created; chosen rows are never
            // added to.
            var automatic2 = allocations
                .Where(a => !a.IsChosen)
                .GroupBy(a => (against[a], meets[a]))
                .ToDictionary(g => g.Key, g => g.First());
            // A payment linked to an invoice goes to that invoice first, before the oldest-first
            // pass, if the invoice is still an open bucket.
            foreach (var credit in credits.Where(c => c.Payment?.InvoiceId is not null))
            {
                if (invoices.TryGetValue(credit.Payment!.InvoiceId!.Value, out var invoice))
                    Adjust(context, customer.Id, credit, invoice, automatic2);
            }
            // A szabad pénzt a legrégebbi nyitott tartozásokra osztjuk.
            var index = 0;
            // The index is shared by all sources and only moves forward. A debt that has been
            // filled only ever gains more paid, so it never needs to be visited again.
            foreach (var credit in credits)
            {
                // Each call to Adjust uses up either the source's free amount or the debt's open
                // amount, so this loop always moves forward.
                while (credit.Free > 0)
                {
                    while (index < buckets.Count && buckets[index].Left <= 0) index++;
                    if (index >= buckets.Count) break;
                    Adjust(context, customer.Id, credit, buckets[index], automatic2);
                }
                // Once every debt is filled, the remaining sources keep their free amounts, and
                // these count as credit below.
                if (index >= buckets.Count) break;
            }

            // A számlák és tételek fizetett összege és státusza
            var repaid = 0;
            foreach (var a in buckets)
            {
                var shown = Round(a.Paid);
                if (a.Invoice is { } invoice)
                {
                    var before = invoice.IsPaid;
                    if (invoice.PaidAmount != shown) invoice.PaidAmount = shown;
                    // An invoice counts as paid only when nothing is left open on it. Settled
                    // counts only invoices that change from unpaid to paid in this run.
                    var isNow = a.Left <= 0;
                    if (invoice.IsPaid != isNow) invoice.IsPaid = isNow;
                    if (isNow && !before) repaid++;
                }
                else if (a.Adjustment!.PaidAmount != shown)
                {
                    a.Adjustment.PaidAmount = shown;
                }
            }
            // A credit adjustment records how much of it has been spent. Payment entities are not
            // changed here.
            foreach (var c in credits.Where(c => c.Credit is not null))
            {
                if (c.Credit!.PaidAmount != Round(c.Used)) c.Credit.PaidAmount = Round(c.Used);
            }

            // Nyitott tartozás, szabad jóváírás és a kettő különbsége.
            var owed = Round(buckets.Sum(b => b.Left));
            var credit2 = Round(credits.Sum(c => c.Free));
            // The balance is open debt minus free credit, and it can be negative. For example,
            // owed 150 and free 40 gives 110, while owed 0 and free 40 gives -40.
            var balance = Round(owed - credit2);
            // UpdatedAt is changed only when the balance really changes.
            if (customer.TotalDebt != balance)
            {
                customer.TotalDebt = balance;
                customer.UpdatedAt = DateTime.UtcNow;
            }

            return new Result(balance, owed, credit2, repaid);
        }

        /// <summary>
        /// Adjust moves the largest amount that the source and the debt can both take, records it
        /// in an allocation row, and updates Used and Paid on both sides.
        /// </summary>
        private void Adjust(JalneVikDbContext context, int customerId, Funding credit, Bucket bucket,
            Dictionary<(Funding, Bucket), PaymentAllocation> automatic)
        {
            var part = Round(Math.Min(credit.Free, bucket.Left));
            if (part <= 0) return;
            // Adding to the existing automatic row for this pair keeps a single row for the pair,
            // however often money is added to it.
            if (automatic.TryGetValue((credit, bucket), out var existing))
            {
                existing.Amount = Round(existing.Amount + part);
            }
            else
            {
                var row = new PaymentAllocation
                {
                    CustomerId = customerId,
                    DebtPaymentId = credit.Payment?.Id,
                    CreditAdjustmentId = credit.Credit?.Id,
                    InvoiceId = bucket.Invoice?.Id,
                    DebtAdjustmentId = bucket.Adjustment?.Id,
                    Amount = part
                };
                allocations.Add(row);
                automatic[(credit, bucket)] = row;
                // The new row also goes into allocations, so a later Remove or Trim in the same
                // run can find it.
                context.PaymentAllocations.Add(row);
            }
            credit.Used += part;
            bucket.Paid += part;
        }

        /// <summary>
        /// A csoport összegét a megadott keretre vágja: előbb az automatikus, azon belül
        /// a legújabb sorokat csökkenti.
        /// </summary>
        private void Trim(JalneVikDbContext context, IEnumerable<PaymentAllocation> group, decimal keep)
        {
            var rows = group.ToList();
            // The excess is the group total minus the limit. If the excess is zero or less, the
            // loop returns on its first pass and nothing changes.
            var removed = Round(rows.Sum(a => a.Amount) - keep);
            // Automatic rows are cut before chosen ones, and newer rows before older ones. For
            // example, with a limit of 100, a chosen row of 70 and an automatic row of 50, the
            // automatic row is cut to 30.
            foreach (var row in rows.OrderBy(a => a.IsChosen).ThenByDescending(a => a.CreatedAt).ThenByDescending(a => a.Id))
            {
                if (removed <= 0) return;
                var cut = Math.Min(removed, row.Amount);
                row.Amount = Round(row.Amount - cut);
                removed = Round(removed - cut);
                // A row cut down to zero is taken out of the list and out of the context.
                if (row.Amount <= 0) Remove(context, row);
            }
        }

        private void Remove(JalneVikDbContext context, PaymentAllocation row)
        {
            allocations.Remove(row);
            // Azonos transakcióban létrehozott sor – soha nem volt mentve
            if (context.Entry(row).State == EntityState.Added)
                context.Entry(row).State = EntityState.Detached;
            else
                context.PaymentAllocations.Remove(row);
        }
    }

    /// <summary>
    /// Settled is the number of invoices that became paid in this run. Credit is the free amount
    /// the customer still has.
    /// </summary>
    public sealed record Result(decimal Balance, decimal Owed, decimal Credit, int Settled);
}
