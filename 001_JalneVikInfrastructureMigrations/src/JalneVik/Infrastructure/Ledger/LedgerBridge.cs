/*
 * Runs a one-time, transactional reconciliation of each customer's and supplier's stored debt
 * against the documents behind it. RunAsync reads two settings flags, opens one transaction, and
 * runs only the halves not yet marked done: the customer half here, the supplier half in
 * SupplierLedger. It then writes the done flags and a JSON report and commits.
 * BridgeCustomersAsync clears earlier ledger rows and adds an opening adjustment for any gap
 * between stored and recomputed debt. It replays each customer through CustomerLedger.Settlement,
 * fails on any balance that does not match, and writes the results through RewriteAsync with raw
 * SQL before saving per-customer bridge entries.
 */
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Infrastructure.Ledger;

/// <summary>
/// One-time bridging pass to the per-customer ledger:
///
/// 1. Compute an opening adjustment for every customer whose debt no
///    longer equals what their documents add up to.
///
/// 2. Replay each customer's documents through the ledger and persist
///    the allocations and any paid figures the replay changed.
///
/// 3. Record a per-customer bridge entry, mark the pass done and store
///    its report. Suppliers are bridged in the same transaction.
/// </summary>
public static class LedgerBridge
{
    /// <summary>
    /// Settings keys. The two done keys are checked separately, so a later run bridges only the
    /// half whose key is missing; ReportKey holds the serialized Report.
    /// </summary>
    public const string DoneKey = "Ledger_BridgeDone";
    public const string SupplierDoneKey = "Ledger_SupplierBridgeDone";
    public const string ReportKey = "Ledger_BridgeReport";
    public const string Category = "Ledger";

    /// <summary>
    /// Returns null when both halves are already done; otherwise returns the report, where a
    /// skipped half contributes zeros.
    /// </summary>
    public static async Task<Report> RunAsync(JalneVikDbContext context)
    {
        bool customerDone = await context.Settings.AnyAsync(
            Setting => Setting.Key == DoneKey);
        bool supplierDone = await context.Settings.AnyAsync(
            Setting => Setting.Key == SupplierDoneKey);

        // The caller gets null here, not an empty report, so null means no work was done.
        if (customerDone && supplierDone)
            return null;

        // A single transaction, committed at the end; disposing it
        // uncommitted rolls everything back.
        await using IDbContextTransaction transaction = await context.Database.BeginTransactionAsync();

        // Zero tuples keep the report's shape when a half was finished by an earlier run, e.g.
        // customers done and suppliers not gives Customers 0 with real supplier counts.
        var customerCounts = customerDone
            ? (0, 0, 0, 0m)
            : await BridgeCustomersAsync(context);
        var supplierCounts = supplierDone
            ? (0, 0, 0)
            : await SupplierLedger.BridgeAsync(context);

        var report = new Report(customerCounts.Item1, customerCounts.Item2,
            customerCounts.Item3, customerCounts.Item4,
            supplierCounts.Item1, supplierCounts.Item2, supplierCounts.Item3);

        // One round-trip ("O") UTC timestamp is shared by both flags, so flags written in the same
        // run carry the same value.
        string donePayload = DateTime.UtcNow.ToString("O");
        if (!customerDone)
        {
            context.Settings.Add(new Setting
            {
                Key = DoneKey,
                Value = donePayload,
                Category = Category,
            });
        }
        if (!supplierDone)
        {
            context.Settings.Add(new Setting
            {
                Key = SupplierDoneKey,
                Value = donePayload,
                Category = Category,
            });
        }

        // The report key can already exist from an earlier run that bridged only one half, so it
        // is overwritten rather than added a second time.
        Setting existing = await context.Settings.FirstOrDefaultAsync(Setting => Setting.Key == ReportKey);

        if (existing == null)
        {
            context.Settings.Add(new Setting
            {
                Key = ReportKey,
                Value = JsonSerializer.Serialize(report),
                Category = Category,
            });
        }
        else
        {
            existing.Value = JsonSerializer.Serialize(report);
        }

        // Flags and report are saved inside the transaction, so they persist only if the commit
        // succeeds; a failure before commit leaves no done flag and the pass runs again.
        await context.SaveChangesAsync();
        await transaction.CommitAsync();
        // Clearing detaches every entity loaded or added during the pass, so later use of the same
        // context does not carry them.
        context.ChangeTracker.Clear();

        Serilog.Log.Information(
            Strings.Ledger_BridgeSummary,
            report.Customers, report.InvoicesSettled, report.OpeningLines, report.OpeningTotal,
            report.Suppliers, report.OrdersSettled, report.SupplierOpeningLines);
        return report;
    }

    /// <summary>
    /// Returns the customer count, the settled count the replays report, the number of opening
    /// lines added and their signed sum.
    /// </summary>
    static async Task<(int Customers, int InvoicesSettled, int OpeningLines, decimal OpeningTotal)> BridgeCustomersAsync(
        JalneVikDbContext context)
    {
        // These deletes run at once against the database but inside the open transaction. Removing
        // allocations, ManualKind adjustments (the kind opening lines use) and customer bridge
        // entries means a rerun starts from the documents alone.
        await context.PaymentAllocations.ExecuteDeleteAsync();
        await context.DebtAdjustments
            .Where(Row => Row.Kind == DebtAdjustment.ManualKind)
            .ExecuteDeleteAsync();
        await context.LedgerBridgeEntries
            .Where(Row => Row.PartyType == BridgeParties.Customer)
            .ExecuteDeleteAsync();

        // With no customers the method returns zeros, but the deletes above still stand in the
        // transaction.
        var customers = await context.Customers.AsNoTracking().ToListAsync();
        if (customers.Count == 0)
            return (0, 0, 0, 0m);

        // TotalDebt is stored; the ledger exists to prove it rather than
        // to trust it, so it is recomputed from the documents here.
        var storedDebt = customers.ToDictionary(Row => Row.Id, Row => Row.TotalDebt);

        // Only credit invoices that have a customer and are neither deleted nor cancelled count
        // towards debt, so CustomerId.Value below is never read on null.
        var invoices = await context.Invoices.AsNoTracking()
            .Where(Row => Row.CustomerId != null
                && Row.PaymentType == PaymentType.Credit
                && !Row.IsDeleted
                && Row.Status != InvoiceStatus.Cancelled)
            .ToListAsync();
        // All adjustments and payments are loaded, voided ones included; voided rows are dropped
        // only when summing, and the full lists go to the replay.
        var adjustments = await context.DebtAdjustments.AsNoTracking().ToListAsync();
        var payments = await context.DebtPayments.AsNoTracking().ToListAsync();

        var invoicesByCustomer = invoices.ToLookup(Row => Row.CustomerId.Value);
        var adjustmentsByCustomer = adjustments.ToLookup(Row => Row.CustomerId);
        var paymentsByCustomer = payments.ToLookup(Row => Row.CustomerId);

        // ------------------------------------------------------------
        // Step 1 — opening adjustments.
        // ------------------------------------------------------------
        var paidFigures = invoices.ToDictionary(Row => Row.Id, Row => (Row.PaidAmount, Row.IsPaid));
        // These paid-figure snapshots are compared after the replay, so only invoices and
        // adjustments whose figures changed are written back.
        var adjustmentFigures = adjustments.ToDictionary(Row => Row.Id, Row => Row.PaidAmount);

        // Corrections are attributed to an administrator first, then to
        // the oldest user.
        var user = await context.Users
            .OrderByDescending(Row => Row.IsAdmin)
            .ThenBy(Row => Row.Id)
            .Select(Row => (int?)Row.Id)
            .FirstOrDefaultAsync();

        int settled = 0;
        int lines = 0;
        decimal balanceAdded = 0m;
        var mismatches = new List<string>();

        // Each customer's adjustments, including the opening line added
        // below.
        var timelines = new Dictionary<int, List<DebtAdjustment>>();
        // Keeps each customer's recomputed balance and opening difference for the bridge entry
        // built in the second loop.
        var openingAmounts = new Dictionary<int, (decimal Documents, decimal Opening)>();

        foreach (var customer in customers)
        {
            decimal oldBalance = storedDebt[customer.Id];
            var customerAdjustments = adjustmentsByCustomer[customer.Id].ToList();

            // Rounded to cents: a line of 0.00 is noise.
            decimal documents = Math.Round(
                invoicesByCustomer[customer.Id].Sum(Row => Math.Max(0m, Row.Total - Row.ReturnedAmount))
                + customerAdjustments.Where(Row => !Row.IsVoided).Sum(Row => Row.Amount)
                - paymentsByCustomer[customer.Id].Where(
                    Row => !Row.IsVoided && Row.Amount > 0).Sum(Row => Row.Amount),
                2);
            // Documents are non-negative invoice remainders, plus non-voided adjustments, minus
            // non-voided positive payments. Example: invoices 100 (20 returned) and 50, an
            // adjustment of 10 and a payment of 30 give 80+50+10-30 = 110. A stored debt of 125
            // then gives an opening of 15.00, and an invoice of 40 with 60 returned counts 0, not
            // -20.
            decimal opening = Math.Round(oldBalance - documents, 2);

            // A zero difference adds no line, and the customer's timeline is just its existing
            // adjustments.
            if (opening != 0m)
            {
                // No user can be named from the data, so there is nobody
                // to attribute the correction to.
                if (user == null)
                    throw new BridgeException(string.Format(
                        Strings.Ledger_BridgeNoUserForCorrection, customer.Id));

                // The date comes from EarliestHistory: one second before the customer's earliest
                // invoice or adjustment, or the creation date if that is earlier.
                var adjustment = new DebtAdjustment
                {
                    CustomerId = customer.Id,
                    Amount = opening,
                    Kind = DebtAdjustment.ManualKind,
                    Reason = Strings.Ledger_BridgeOpeningReason,
                    Date = EarliestHistory(customer.CreatedAt,
                        invoicesByCustomer[customer.Id].Select(Row => Row.Date),
                        customerAdjustments.Select(Row => Row.Date)),
                    UserId = user.Value,
                };

                context.DebtAdjustments.Add(adjustment);
                // Added to the customer's own list as well, so the replay below sees the opening
                // line with the existing adjustments.
                customerAdjustments.Add(adjustment);
                lines++;
                // Positive and negative openings net out, e.g. +15 and -5 add 10.
                balanceAdded += opening;
            }

            timelines[customer.Id] = customerAdjustments;
            openingAmounts[customer.Id] = (documents, opening);
        }
        // Single save, and rolled back with the rest if it fails.
        await context.SaveChangesAsync();

        // Only the opening lines are tracked, since everything else was loaded without tracking.
        // After the save they have database ids, and recording them keeps the later
        // adjustmentFigures[Row.Id] lookup from failing for new lines.
        foreach (var entry in context.ChangeTracker
            .Entries<DebtAdjustment>().Select(Row => Row.Entity))
            adjustmentFigures[entry.Id] = entry.PaidAmount;

        // ------------------------------------------------------------
        // The bridged ledger is recorded in its own table, as a
        // per-customer verification report.
        // ------------------------------------------------------------
        var bridgedEntries = new List<LedgerBridgeEntry>();
        // Change detection stays off through the ledger pass and is
        // restored afterwards.
        var originalAutoDetectChanges = context.ChangeTracker.AutoDetectChangesEnabled;
        context.ChangeTracker.AutoDetectChangesEnabled = false;

        try
        {
            foreach (var customer in customers)
            {
                decimal oldBalance = storedDebt[customer.Id];

                // Existing allocations are passed empty because every allocation was deleted
                // above. customer.TotalDebt is read after Run, so a gap from the stored figure
                // means the replay did not reproduce it.
                int settledLines = new CustomerLedger.Settlement(
                    invoicesByCustomer[customer.Id], timelines[customer.Id],
                    paymentsByCustomer[customer.Id], Array.Empty<PaymentAllocation>())
                    .Run(context, customer).Settled;

                // Every mismatch is collected and reported together.
                if (Math.Round(customer.TotalDebt, 2) != Math.Round(oldBalance, 2))
                    mismatches.Add(string.Format(
                        Strings.Ledger_BridgeDebtMismatch,
                        customer.Id, oldBalance, customer.TotalDebt));

                settled += settledLines;
                var (documents, opening) = openingAmounts[customer.Id];

                bridgedEntries.Add(new LedgerBridgeEntry
                {
                    PartyType = BridgeParties.Customer,
                    PartyId = customer.Id,
                    PartyName = customer.Name,
                    BalanceBefore = oldBalance,
                    DocumentsBalance = documents,
                    OpeningDifference = opening,
                    DocumentsSettled = settledLines,
                });
            }

            // Only the first ten mismatches go into the message. The throw still passes through
            // finally and leaves RunAsync with the transaction uncommitted, so the deletes and
            // opening lines roll back.
            if (mismatches.Count > 0)
                throw new BridgeException(
                    "Ledger bridge found balances that do not reconcile: "
                    + string.Join("; ", mismatches.Take(10)));

            // Allocations are taken from the tracker in the Added state before it is cleared in
            // finally.
            var allocations = context.ChangeTracker.Entries<PaymentAllocation>()
                .Where(Row => Row.State == EntityState.Added)
                .Select(Row => Row.Entity)
                .ToList();

            // Rows are written through raw SQL, and the tracker is cleared in finally. This keeps
            // the save at 275 from also inserting these allocations through EF.
            await WriteLedgerAsync(context, allocations,
                invoices.Where(Row => paidFigures[Row.Id] != (Row.PaidAmount, Row.IsPaid)).ToList(),
                timelines.Values.SelectMany(Row => Row)
                    .Where(Row => adjustmentFigures[Row.Id] != Row.PaidAmount).ToList());
        }
        finally
        {
            // Runs even when a mismatch or a failed write throws, so the context is not left with
            // change detection off.
            context.ChangeTracker.AutoDetectChangesEnabled = originalAutoDetectChanges;
            context.ChangeTracker.Clear();
        }

        // Added after the clear, so the following save inserts only the bridge entries.
        context.LedgerBridgeEntries.AddRange(bridgedEntries);
        await context.SaveChangesAsync();

        return (customers.Count, settled, lines, balanceAdded);
    }

    /// <summary>
    /// Writes the replayed allocations and the changed paid figures
    /// through the context's own connection and transaction.
    /// </summary>
    static async Task WriteLedgerAsync(
        JalneVikDbContext context, List<PaymentAllocation> Allocations,
        List<Invoice> Invoices, List<DebtAdjustment> Adjustments)
    {
        DbConnection connection = context.Database.GetDbConnection();
        // The current EF transaction is unwrapped so the raw commands run inside the transaction
        // RunAsync opened; without one it is null.
        DbTransaction transaction = context.Database.CurrentTransaction?.GetDbTransaction();

        // All new allocations go through one prepared command, one execution per row.
        await RewriteAsync(connection, transaction,
            "INSERT INTO PaymentAllocations (CustomerId, DebtPaymentId, CreditAdjustmentId, InvoiceId, DebtAdjustmentId, Amount, IsChosen, CreatedAt) "
            + "VALUES ($CustomerId, $DebtPaymentId, $CreditAdjustmentId, $InvoiceId, $DebtAdjustmentId, $Amount, $IsChosen, $CreatedAt)",
            Allocations,
            Row => new object[] { Row.CustomerId, Row.DebtPaymentId, Row.CreditAdjustmentId, Row.InvoiceId, Row.DebtAdjustmentId, Row.Amount, Row.IsChosen, Row.CreatedAt },
            new[] { "$CustomerId", "$DebtPaymentId", "$CreditAdjustmentId", "$InvoiceId", "$DebtAdjustmentId", "$Amount", "$IsChosen", "$CreatedAt" });

        // Only invoices whose PaidAmount or IsPaid differs from the snapshot reach this list.
        await RewriteAsync(connection, transaction,
            "UPDATE Invoices SET PaidAmount = $PaidAmount, IsPaid = $IsPaid WHERE Id = $Id",
            Invoices,
            Row => new object[] { Row.PaidAmount, Row.IsPaid, Row.Id },
            new[] { "$PaidAmount", "$IsPaid", "$Id" });

        await RewriteAsync(connection, transaction,
            "UPDATE DebtAdjustments SET PaidAmount = $PaidAmount WHERE Id = $Id",
            Adjustments,
            Row => new object[] { Row.PaidAmount, Row.Id },
            new[] { "$PaidAmount", "$Id" });
    }

    /// <summary>
    /// One second before the earliest linked document, or the entry
    /// date when that is earlier still.
    /// </summary>
    internal static DateTime EarliestHistory(
        DateTime EntryDate, IEnumerable<DateTime> InvoiceDates,
        IEnumerable<DateTime> AdjustmentDates)
    {
        // Example: an entry date of 10:00:00 and an invoice at 09:30:00 give 09:29:59, while an
        // invoice at 11:00:00 leaves 10:00:00. With no dates the entry date is returned.
        var linked = InvoiceDates.Concat(AdjustmentDates);
        var earliest = EntryDate;
        foreach (var date in linked)
            if (date.AddSeconds(-1) < earliest) earliest = date.AddSeconds(-1);
        return earliest;
    }

    static async Task RewriteAsync<TEntity>(
        DbConnection connection, DbTransaction transaction,
        string UpdateSql, List<TEntity> Rows, Func<TEntity, object[]> Parameters,
        string[] Columns)
    {
        // An empty list returns before any command is created.
        if (Rows.Count == 0) return;

        await using DbCommand command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = UpdateSql;

        // Parameters are created once, in Columns order, so the Parameters delegate must return
        // its values in that same order.
        var parameters = Columns.Select(Column =>
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = Column;
            command.Parameters.Add(parameter);
            return parameter;
        }).ToArray();

        // Prepared once and reused for every row with only the values changed.
        command.Prepare();

        foreach (var Row in Rows)
        {
            object[] values = Parameters(Row);
            for (int index = 0; index < parameters.Length; index++)
                parameters[index].Value = values[index] ?? DBNull.Value;

            // Each execution must affect exactly one row. An UPDATE whose row is gone aborts the
            // pass with BridgeException, and the open transaction then rolls back.
            if (await command.ExecuteNonQueryAsync() != 1)
                throw new BridgeException(Strings.Ledger_BridgeInvoiceGone);
        }
    }

    /// <summary>
    /// Writes rows of one table through RewriteAsync: a column list ending in "Id" updates the
    /// other columns of that row, any other list inserts a new row.
    /// </summary>
    internal static Task BulkInsertAsync<TEntity>(
        DbConnection connection, DbTransaction transaction, string table,
        List<TEntity> Rows, Func<TEntity, object[]> Parameters, string[] Columns)
    {
        var names = Columns.Select(Column => "$" + Column).ToArray();
        // Example: table X with columns [A, B, Id] gives "UPDATE X SET A = $A, B = $B WHERE Id =
        // $Id", and [A, B] gives "INSERT INTO X (A, B) VALUES ($A, $B)".
        string sql = Columns[^1] == "Id"
            ? $"UPDATE {table} SET {string.Join(", ", Columns[..^1].Select(Column => $"{Column} = ${Column}"))} WHERE Id = $Id"
            : $"INSERT INTO {table} ({string.Join(", ", Columns)}) VALUES ({string.Join(", ", names)})";
        return RewriteAsync(connection, transaction, sql, Rows, Parameters, names);
    }

    /// <summary>
    /// Serialized to JSON under ReportKey; the supplier counts default to zero.
    /// </summary>
    public sealed record Report(
        int Customers,
        int InvoicesSettled,
        int OpeningLines,
        decimal OpeningTotal,
        int Suppliers = 0,
        int OrdersSettled = 0,
        int SupplierOpeningLines = 0);

    /// <summary>
    /// Raised for a missing user to attribute a correction to, unreconciled balances and a write
    /// that did not affect exactly one row.
    /// </summary>
    public sealed class BridgeException : Exception
    {
        public BridgeException(string message) : base(message) { }
    }
}
