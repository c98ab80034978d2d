using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261206171830_ReturnProfitEffect")]
    public partial class ReturnProfitEffect : Migration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity(Constants.DamageRecordsTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.CartonsLost).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<int?>(Constants.CartonsLostUnitId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.TotalLoss).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<bool>(Constants.InventoryAdjusted).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Name).IsRequired().HasMaxLength(200).HasColumnType(Constants.TextColumnType);
                b.Property<int?>(Constants.ProductId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.Quantity).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<int?>(Constants.CartonUnitId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int>(Constants.SupplierId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.BuyingPriceSnapshot).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<decimal>(Constants.SellingPriceSnapshot).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<int?>(Constants.ReceiptItemId).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.CartonsLostUnitId);
                b.HasIndex(Constants.ProductId);
                b.HasIndex(Constants.CartonUnitId);
                b.HasIndex(Constants.SupplierId);
                b.HasIndex(Constants.ReceiptItemId);
                b.ToTable(Constants.DamageRecordsTable);
            });
            modelBuilder.Entity(Constants.DeletionAuditsTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<DateTime>(Constants.DeletedAt).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Remarks).HasMaxLength(500).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.SupplierId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int?>(Constants.WholesalerId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.EntityType).IsRequired().HasMaxLength(100).HasColumnType(Constants.TextColumnType);
                b.Property<int?>(Constants.UnitId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Reason).HasMaxLength(100).HasColumnType(Constants.TextColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.SupplierId);
                b.HasIndex(Constants.WholesalerId);
                b.ToTable(Constants.DeletionAuditsName);
            });
            modelBuilder.Entity(Constants.InventoryTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.LoosePacks).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<int?>(Constants.BaseUnitId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.CurrentStock).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<bool>(Constants.Healthy).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.StorageLocation).IsRequired().HasMaxLength(200).HasColumnType(Constants.TextColumnType);
                b.Property<int?>(Constants.RetailOutletId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.BuyingPriceSnapshot).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<int?>(Constants.SupplierId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int>(Constants.ProductId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.RetailPriceSnapshot).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<decimal>(Constants.TotalPackStock).HasColumnType(Constants.NumberDecimalColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.BaseUnitId);
                b.HasIndex(Constants.RetailOutletId);
                b.HasIndex(Constants.ProductId);
                b.HasIndex(Constants.SupplierId);
                b.HasIndex(Constants.StorageLocation);
                b.ToTable(Constants.InventoryName);
            });
            modelBuilder.Entity(Constants.IssuesTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.Amount).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<DateTime>(Constants.IssueDate).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.UnitsPerPackQty).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Remarks).HasMaxLength(500).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.SupplierId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int?>(Constants.UnitId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Reason).HasMaxLength(100).HasColumnType(Constants.TextColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.SupplierId);
                b.ToTable(Constants.IssuesName);
            });
            modelBuilder.Entity(Constants.PostingStationsTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.PortalCode).IsRequired().HasMaxLength(9).HasColumnType(Constants.TextColumnType);
                b.Property<DateTime>(Constants.CreatedAt).HasColumnType(Constants.TextColumnType);
                b.Property<bool>(Constants.LoggedIn).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.IsEnabled).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.IsPrimaryPortal).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.IsPrimary).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Name).IsRequired().HasMaxLength(100).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.RetailOutletId).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.ToTable(Constants.PostingStationName);
            });
            modelBuilder.Entity(Constants.PostingStemsTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int>(Constants.PostingStationId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.Assigned).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int>(Constants.ItemId).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.ItemId, Constants.PostingStationId).IsUnique();
                b.ToTable(Constants.PostingStemsName);
            });
            modelBuilder.Entity(Constants.ProductReturnsTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.Amount).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<DateTime>(Constants.IssueDate).HasColumnType(Constants.TextColumnType);
                b.Property<bool>(Constants.IsFinancialRecord).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Note).IsRequired().HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.SourceNameId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int>(Constants.UnitId).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.IssueDate);
                b.HasIndex(Constants.SourceNameId);
                b.HasIndex(Constants.UnitId);
                b.ToTable(Constants.ProductReturnsName);
            });
            modelBuilder.Entity(Constants.ProductsTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.StemDistributable).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.Amount).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<bool>(Constants.IsFinancialRecord).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Description).HasColumnType(Constants.TextColumnType);
                b.Property<DateTime>(Constants.SubmittedAt).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.SuppliedQuantity).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int>(Constants.SourceNameId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int>(Constants.UnitId).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.SubmittedAt);
                b.HasIndex(Constants.SourceNameId);
                b.HasIndex(Constants.UnitId);
                b.ToTable(Constants.ProductsTableName);
            });
            modelBuilder.Entity(Constants.ReceiptItemsTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int>(Constants.ProductId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.Quantity).HasColumnType(Constants.PreciseDecimalColumnType);
                b.Property<int>(Constants.ReceiptSaleId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.BuyingPriceSnapshot).HasColumnType(Constants.NumberDecimalColumnType);
                b.Property<decimal>(Constants.SellingPriceSnapshot).HasColumnType(Constants.NumberDecimalColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.ProductId);
                b.HasIndex(Constants.ReceiptSaleId);
                b.ToTable(Constants.ReceiptItemsName);
            });
            modelBuilder.Entity(Constants.ReceiptSalesTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Crv).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.TireCrate).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Iac).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.BulkCase).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.NQF).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.TireSeriesCode).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.BrakeFluidCode).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Vehicle).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Customer).HasColumnType(Constants.TextColumnType);
                b.Property<DateTime>(Constants.CreatedAt).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Address).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.ReceiptProduct).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.IsEnabled).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Name).IsRequired().HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Email).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.City).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Description).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Region).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Country).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Website).HasColumnType(Constants.TextColumnType);
                b.Property<decimal>(Constants.TotalBulkPrice).HasColumnType(Constants.NumberDecimalColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.Name);
                b.ToTable(Constants.ReceiptSalesName);
            });
            modelBuilder.Entity(Constants.RetailOutletsTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.PointOfSalePassword).IsRequired().HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.OutletName).IsRequired().HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.ManagerPhoneNumber).IsRequired().HasColumnType(Constants.TextColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.OutletName)
                    .IsUnique();
                b.ToTable(Constants.RetailOutletsTableName);
            });
            modelBuilder.Entity(Constants.RetailPackSellingHistoriesTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.ApplyingPackSellingPrice).HasColumnType(Constants.PreciseDecimalColumnType);
                b.Property<decimal>(Constants.CurrentPackBuyingPrice).HasColumnType(Constants.PreciseDecimalColumnType);
                b.Property<DateTime>(Constants.IssueDate).HasColumnType(Constants.TextColumnType);
                b.Property<int?>(Constants.DeltUnitNum).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int>(Constants.ProductId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int?>(Constants.RemainingQuantity).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int?>(Constants.BaseUnitId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.Quantity).HasColumnType(Constants.PreciseDecimalColumnType);
                b.Property<string>(Constants.Note).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.SourceTable).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.EffectBy).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int?>(Constants.UnitId).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.IssueDate);
                b.HasIndex(Constants.ProductId);
                b.HasIndex(Constants.BaseUnitId);
                b.HasIndex(Constants.EffectBy);
                b.HasIndex(Constants.UnitId);
                b.ToTable(Constants.RetailPackSellingHistoriesTableName);
            });
            modelBuilder.Entity(Constants.StockReceiveHistoriesTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.ChangedField).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.EditorEmail).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.EditorName).IsRequired().HasMaxLength(200).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.EditorPhoneNumber).IsRequired().HasMaxLength(30).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.NewValue).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.Note).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.OldValue).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.SourceTable).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.SourceNameId).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.ToTable(Constants.StockReceiveHistoriesName);
            });
            modelBuilder.Entity(Constants.StockReceiveStatusTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.ConfirmationPhoneNumber).IsRequired().HasMaxLength(30).HasColumnType(Constants.TextColumnType);
                b.Property<bool>(Constants.Edited).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.IsPrimary).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.Rejected).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.Ready).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.ReceivableId).IsRequired().HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.ReviewedBy).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.ReceivableId)
                    .IsUnique();
                b.ToTable(Constants.StockReceiveStatusTableName);
            });
            modelBuilder.Entity(Constants.SuppliersTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<DateTime>(Constants.CreatedAt).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.Reviewed).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.GenerationSellingToggle).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.IsEnabled).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.IsPrimary).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Name).IsRequired().HasMaxLength(100).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.ReviewedBy).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.PhoneNumber).HasColumnType(Constants.TextColumnType);
                b.Property<string>(Constants.PersonName).HasMaxLength(100).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.SalesPerUnit).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Password).HasColumnType(Constants.TextColumnType);
                b.Property<bool>(Constants.IsPrimaryContact).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.ToTable(Constants.SuppliersProfileName);
            });
            modelBuilder.Entity(Constants.SupplyHistoriesTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<int>(Constants.ProductId).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<decimal>(Constants.Quantity).HasColumnType(Constants.PreciseDecimalColumnType);
                b.Property<int>(Constants.CartonUnitId).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.HasIndex(Constants.ProductId);
                b.HasIndex(Constants.CartonUnitId);
                b.ToTable(Constants.SupplyHistoriesName);
            });
            modelBuilder.Entity(Constants.SystemUnitsTable, b =>
            {
                b.Property<int>(Constants.Id).ValueGeneratedOnAdd().HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<DateTime>(Constants.CreatedAt).HasColumnType(Constants.TextColumnType);
                b.Property<bool>(Constants.IsEnabled).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<bool>(Constants.IsPrimary).HasColumnType(Constants.NumberIntegerColumnType);
                b.Property<string>(Constants.Name).IsRequired().HasMaxLength(100).HasColumnType(Constants.TextColumnType);
                b.Property<int>(Constants.RetailOutletId).HasColumnType(Constants.NumberIntegerColumnType);
                b.HasKey(Constants.Id);
                b.ToTable(Constants.SystemUnitsName);
            });
        }
    }
}
