/*
 * Describes how entity types relate in the model for the AddInvoiceItemReportSource migration.
 * Each private static helper takes an EntityTypeBuilder and either declares foreign-key
 * relationships by string name, with a delete behavior and whether the key is required, or
 * references navigations by name. The helpers share no state and return nothing; their only effect
 * is the configuration they apply to the builder passed in. Where a helper does both, the
 * relationship lines come first, because a navigation can only be referenced once the relationship
 * has created it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261126000404_AddInvoiceItemReportSource")]
    public partial class AddInvoiceItemReportSource : Migration
    {
        /// <summary>
        /// A ledger entry needs both a customer and an account, but deletes treat them differently:
        /// removing an account cascades to its entries, while Restrict blocks deleting a customer
        /// that still has entries.
        /// </summary>
        private static void ConfigureLedgerEntryRelationships(EntityTypeBuilder b)
        {
            b.HasOne("Customer", null).WithMany().HasForeignKey("CustomerId").OnDelete(DeleteBehavior.Restrict).IsRequired();
            b.HasOne("Account", null).WithMany("LedgerEntries").HasForeignKey("AccountId").OnDelete(DeleteBehavior.Cascade).IsRequired();
        }

        private static void ConfigureConversionUnitRelationships(EntityTypeBuilder b)
        {
            b.HasOne("Product", null).WithMany("ConversionUnits").HasForeignKey("ProductId").OnDelete(DeleteBehavior.Cascade).IsRequired();
        }

        private static void ConfigureNotepadItemRelationships(EntityTypeBuilder b)
        {
            // Same split as for ledger entries: deleting a notepad deletes its items, while a
            // customer an item points to is protected from deletion.
            b.HasOne("Customer", null).WithMany().HasForeignKey("CustomerId").OnDelete(DeleteBehavior.Restrict).IsRequired();
            b.HasOne("Notepad", null).WithMany("Items").HasForeignKey("NotepadId").OnDelete(DeleteBehavior.Cascade).IsRequired();
        }

        private static void ConfigureNotepadRelationship(EntityTypeBuilder b)
        {
            b.HasOne("Notepad", null).WithMany("NotepadItems").HasForeignKey("NotepadId").OnDelete(DeleteBehavior.Cascade).IsRequired();
        }

        private static void ConfigureInvoiceRelationships(EntityTypeBuilder b)
        {
            // Deleting a customer cascades to these rows, unlike the Restrict used for the
            // Customer links elsewhere in this class.
            b.HasOne("Customer", "Customer").WithMany("ConvertedInvoices").HasForeignKey("CustomerId").OnDelete(DeleteBehavior.Cascade).IsRequired();
            // CancelledByUserId is not marked required, so the link is optional, but Restrict
            // still blocks deleting a user referenced here.
            b.HasOne("CancelledByUser", null).WithMany().HasForeignKey("CancelledByUserId").OnDelete(DeleteBehavior.Restrict);
            // With neither IsRequired nor OnDelete, UserId is an optional key and its delete
            // behavior comes from EF Core's convention for optional relationships.
            b.HasOne("User", "User").WithMany("ConvertedInvoices").HasForeignKey("UserId");
            // These calls name the navigations created by the HasOne lines above, so they must
            // stay after them.
            b.Navigation("Customer");
            b.Navigation("User");
        }

        private static void ConfigurePaymentRelationships(EntityTypeBuilder b)
        {
            // A payment is deleted along with its invoice, while a user who is referenced by
            // payments cannot be deleted.
            b.HasOne("Invoice", "Invoice").WithMany("Payments").HasForeignKey("InvoiceId").OnDelete(DeleteBehavior.Cascade).IsRequired();
            b.HasOne("User", "User").WithMany().HasForeignKey("UserId").OnDelete(DeleteBehavior.Restrict).IsRequired();
            b.Navigation("Invoice");
            b.Navigation("User");
        }

        private static void ConfigureSiteReportRelationships(EntityTypeBuilder b)
        {
            b.HasOne("Invoice", "Invoice").WithMany("SiteReports").HasForeignKey("InvoiceId").OnDelete(DeleteBehavior.Cascade).IsRequired();
            b.HasOne("User", "User").WithMany().HasForeignKey("UserId").OnDelete(DeleteBehavior.Restrict).IsRequired();
            b.Navigation("Invoice");
            b.Navigation("User");
        }

        private static void ConfigureUserRelationship(EntityTypeBuilder b)
        {
            b.HasOne("User", "User").WithMany().HasForeignKey("UserId").OnDelete(DeleteBehavior.Restrict).IsRequired();
            b.Navigation("User");
        }

        private static void ConfigureFiscalYearRelationship(EntityTypeBuilder b)
        {
            // A null navigation name and WithMany() without arguments leave no navigation property
            // on either side, so only the FiscalYearId column links the rows.
            b.HasOne("FiscalYear", null).WithMany().HasForeignKey("FiscalYearId").OnDelete(DeleteBehavior.Restrict).IsRequired();
        }

        /// <summary>
        /// Navigation-only helpers like this one add no relationships. Each name must already be a
        /// navigation on the entity type this builder describes.
        /// </summary>
        private static void ConfigureLinesNavigation(EntityTypeBuilder b)
        {
            b.Navigation("Lines");
        }

        private static void ConfigureNotepadItemsNavigation(EntityTypeBuilder b)
        {
            b.Navigation("NotepadItems");
        }

        private static void ConfigureAccountUserNavigations(EntityTypeBuilder b)
        {
            b.Navigation("Account");
            b.Navigation("User");
        }

        private static void ConfigureItemsQuotesInvoicesNavigations(EntityTypeBuilder b)
        {
            b.Navigation("Items");
            b.Navigation("Quotes");
            b.Navigation("Invoices");
        }

        private static void ConfigureCustomerNavigation(EntityTypeBuilder b)
        {
            b.Navigation("Customer");
        }

        private static void ConfigurePaymentsNavigations(EntityTypeBuilder b)
        {
            b.Navigation("Payments");
            b.Navigation("NotepadItems");
            b.Navigation("SourceQuote");
        }

        private static void ConfigureOrderNavigation(EntityTypeBuilder b)
        {
            b.Navigation("Order");
        }

        private static void ConfigureInvoiceNavigations(EntityTypeBuilder b)
        {
            b.Navigation("Invoice");
            b.Navigation("SiteReports");
            b.Navigation("Payments");
            b.Navigation("Quotes");
            b.Navigation("ConvertedInvoices");
            b.Navigation("NotepadItems");
            b.Navigation("Items");
        }

        private static void ConfigureUnitNavigations(EntityTypeBuilder b)
        {
            b.Navigation("Unit");
            b.Navigation("NotepadItems");
        }

        private static void ConfigureDocumentNavigations(EntityTypeBuilder b)
        {
            b.Navigation("Document");
            b.Navigation("Items");
        }

        private static void ConfigureAttendancesNavigation(EntityTypeBuilder b)
        {
            b.Navigation("Attendances");
        }

        private static void ConfigureEmployeeNavigations(EntityTypeBuilder b)
        {
            b.Navigation("Employee");
            b.Navigation("Payments");
            b.Navigation("Attendances");
            b.Navigation("ConversionUnits");
        }

        private static void ConfigureLedgerEntriesNavigation(EntityTypeBuilder b)
        {
            b.Navigation("LedgerEntries");
        }

        private static void ConfigureEmployeeNavigation(EntityTypeBuilder b)
        {
            b.Navigation("Employee");
        }

        private static void ConfigureRelatedNotepadItemsNavigation(EntityTypeBuilder b)
        {
            b.Navigation("NotepadItems");
        }

        private static void ConfigureCustomersNavigations(EntityTypeBuilder b)
        {
            b.Navigation("Customers");
            b.Navigation("Payments");
            b.Navigation("SiteReports");
        }

        /// <summary>
        /// These names are only referenced here; the relationships behind them come from
        /// relationship configuration, not from this method.
        /// </summary>
        private static void ConfigureJournalLinesNavigations(EntityTypeBuilder b)
        {
            b.Navigation("JournalLines");
            b.Navigation("Invoices");
            b.Navigation("ConvertedInvoices");
        }
    }
}
