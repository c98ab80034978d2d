/*
 * Records a cash supplier payment in the signed-in user's open drawer session by looking up the
 * user, then the session, then writing the transaction; every failure is written to the console
 * and never reaches the caller.
 */
using JalneVik.Core.Entities;
using JalneVik.Application.Interfaces;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
    // ── Cash drawer integration ───────────────────────────────

    private async Task RecordSupplierPaymentAsync(
        decimal? amount, string note, int referenceId)
    {
        try
        {
            var user = authService.CurrentUser;
            // With no user or no open session, the method returns without recording anything.
            if (user is null) return;
            var session = await cashDrawerService.GetCurrentSessionAsync(
                user.Id);
            if (session is null) return;
            // A null amount is recorded as 0 through GetValueOrDefault.
            await cashDrawerService.RecordTransactionAsync(
                session.Id, amount.GetValueOrDefault(),
                CashDrawerTransactionType.SupplierPayment,
                note,
                referenceId);
        }
        catch (Exception ex)
        {
            Console.WriteLine(
                Localization.Messages.Mg() + ex.Message);
        }
    }
}
