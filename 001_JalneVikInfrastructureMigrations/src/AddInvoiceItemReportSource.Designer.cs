using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using JalneVik.Core.Models.Accounting;
using JalneVik.Core.Models.Security;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    public partial class AddInvoiceItemReportSource : Migration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "10.0.3");

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.Account", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.Account", "ParentAccount")
                        .WithMany()
                        .HasForeignKey("ParentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.AccountingEvent", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.Account", "Account")
                        .WithMany()
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Models.Accounting.AccountingEvent", "ParentEvent")
                        .WithMany("ChildEvents")
                        .HasForeignKey("ParentEventId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Models.Security.User", "User")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.SetNull);
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.BuildingAccount", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.BuildingCharge", "BuildingCharge")
                        .WithMany()
                        .HasForeignKey("BuildingChargeId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Models.Accounting.Payment", "Payment")
                        .WithMany()
                        .HasForeignKey("PaymentId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Models.Accounting.ServiceCharge", "ServiceCharge")
                        .WithMany()
                        .HasForeignKey("ServiceChargeId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Models.Accounting.TenantAccount", "TenantAccount")
                        .WithMany()
                        .HasForeignKey("TenantAccountId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.BuildingMonthlyBalance", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.UnitMonthlyBalance", "UnitMonthlyBalance")
                        .WithMany()
                        .HasForeignKey("UnitMonthlyBalanceId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.DailyBalance", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.Account", "Account")
                        .WithMany()
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.FinancialTransaction", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.FinancialFile", "FinancialFile")
                        .WithMany()
                        .HasForeignKey("FinancialFileId")
                        .OnDelete(DeleteBehavior.SetNull);
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.GeneralJournal", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.Account", "Account")
                        .WithMany()
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Models.Security.User", "User")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.Invoice", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.AccountingEvent", "AccountingEvent")
                        .WithMany()
                        .HasForeignKey("AccountingEventId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Models.Accounting.BuildingCharge", "BuildingCharge")
                        .WithMany()
                        .HasForeignKey("BuildingChargeId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("JalneVik.Core.Models.Accounting.BuildingFinancialRecord", "BuildingMonthlyFile")
                        .WithMany()
                        .HasForeignKey("BuildingMonthlyFileId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Models.Accounting.FinancialFile", "FinancialFile")
                        .WithMany()
                        .HasForeignKey("FinancialFileId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("JalneVik.Core.Models.Security.User", "User")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.SetNull);
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.InvoiceItem", b =>
                {
                    b.Property<int>("ReportSource")
                        .HasColumnType("INTEGER");
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.MonthlyTenantInformation", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.UnitMonthlyBalance", "UnitMonthlyBalance")
                        .WithMany()
                        .HasForeignKey("UnitMonthlyBalanceId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.PaymentRequest", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Payment.LedgerEntry", "LedgerEntry")
                        .WithMany()
                        .HasForeignKey("LedgerEntryId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("JalneVik.Core.Models.Security.User", "User")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.SetNull);
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.TenantFile", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.Building", "Building")
                        .WithMany()
                        .HasForeignKey("BuildingId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Models.Accounting.FinancialFile", "Tenant")
                        .WithMany()
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.UnitMonthlyBalance", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.BuildingFinancialRecord", "BuildingMonthlyFile")
                        .WithMany()
                        .HasForeignKey("BuildingMonthlyFileId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Models.Accounting.TenantAccount", "TenantAccount")
                        .WithMany("UnitMonthlyBalances")
                        .HasForeignKey("TenantAccountId")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.Document", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Blob", "Blob")
                        .WithMany("Documents")
                        .HasForeignKey("BlobId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            modelBuilder.Entity("JalneVik.Core.Models.Accounting.FinancialFile", b =>
                {
                    b.HasOne("JalneVik.Core.Models.Accounting.BuildingAsset", "BuildingAsset")
                        .WithMany()
                        .HasForeignKey("BuildingAssetId");

                    b.HasOne("JalneVik.Core.Models.Accounting.BuildingCharge", "BuildingCharge")
                        .WithMany()
                        .HasForeignKey("BuildingChargeId");

                    b.HasOne("JalneVik.Core.Models.Accounting.FinancialFile", "FinancialFileBundleOwner")
                        .WithMany()
                        .HasForeignKey("FinancialFileBundleOwnerId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Models.Accounting.FinancialFile", "FinancialFileOwner")
                        .WithMany()
                        .HasForeignKey("FinancialFileOwnerId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Models.Accounting.FinancialAttachment", "FirstLetterAttachment")
                        .WithMany()
                        .HasForeignKey("FirstLetterAttachmentId");

                    b.HasOne("JalneVik.Core.Models.Accounting.FinancialAttachment", "ThirdLetterAttachment")
                        .WithMany()
                        .HasForeignKey("ThirdLetterAttachmentId");
                });
        }
    }
}
