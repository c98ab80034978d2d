#pragma warning disable 219, 612, 618
#nullable disable

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261102192251_AddServiceCommissions")]
    partial class AddServiceCommissions
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity("JalneVik.Core.Entities.Cashbox.Cashbox", b => {
                var id = b.Property<int>("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var currencyId = b.Property<int>("CurrencyId").HasColumnType("int");
                var balance = b.Property<decimal>("Balance").HasColumnType("decimal(18,2)");
                var branchId = b.Property<int>("BranchId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "CurrencyId" });
                b.HasIndex(new[] { "BranchId" });
                b.ToTable("Cashboxes", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Cashbox.CashboxSession", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var closedOn = b.Property("ClosedOn").HasColumnType("TEXT");
                var isBalanced = b.Property("IsBalanced").HasColumnType("INTEGER");
                var isOpen = b.Property("IsOpen").HasColumnType("INTEGER");
                var openedByEmployee = b.Property("OpenedByEmployee").IsRequired().HasColumnType("TEXT");
                var openedOn = b.Property("OpenedOn").HasColumnType("TEXT");
                var openingBalance = b.Property("OpeningBalance").HasColumnType("decimal(18,2)");
                var cashboxId = b.Property("CashboxId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "CashboxId" });
                b.ToTable("CashboxSessions", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Cashbox.SessionAdjustment", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var amount = b.Property("Amount").HasColumnType("decimal(18,2)");
                var description = b.Property("Description").IsRequired().HasColumnType("TEXT");
				var timestamp = b.Property("Timestamp").HasColumnType("TEXT");
                var type = b.Property("Type").HasColumnType("int");
                var sessionId = b.Property("SessionId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "SessionId" });
                b.ToTable("SessionAdjustments", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.Currency", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var code = b.Property("Code").IsRequired().HasColumnType("TEXT");
                var name = b.Property("Name").IsRequired().HasColumnType("TEXT");
                var symbol = b.Property("Symbol").IsRequired().HasColumnType("TEXT");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "Code" })
                    .IsUnique();
                b.ToTable("Currencies", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.ExchangeRate", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var date = b.Property("Date").IsRequired().HasColumnType("TEXT");
                var isActive = b.Property("IsActive").HasColumnType("INTEGER");
                var isDeleted = b.Property("IsDeleted").HasColumnType("INTEGER");
                var modifiedAt = b.Property("ModifiedAt").IsRequired().HasColumnType("TEXT");
                var value = b.Property("Value").HasColumnType("decimal(18,2)");
                var currencyToId = b.Property("CurrencyToId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.ToTable("ExchangeRates", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.Partner", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var address = b.Property("Address").HasColumnType("TEXT");
                var birthDate = b.Property("BirthDate").HasColumnType("TEXT");
                var createdAt = b.Property("CreatedAt").IsRequired().HasColumnType("TEXT");
                var email = b.Property("Email").IsRequired();
                var iDtargetNationality = b.Property("IDtargetNationality").IsRequired().HasColumnType("TEXT");
                var iSforeigner = b.Property("ISforeigner").HasColumnType("INTEGER");
                var isActive = b.Property("IsActive").HasColumnType("INTEGER");
                var isDeleted = b.Property("IsDeleted").HasColumnType("INTEGER");
                var modifiedAt = b.Property("ModifiedAt").IsRequired().HasColumnType("TEXT");
                var name = b.Property("Name").IsRequired();
                var partnerTypeId = b.Property("PartnerTypeId").HasColumnType("int");
                var phone = b.Property("Phone").HasColumnType("TEXT");
                var pincode = b.Property("Pincode").HasColumnType("TEXT");
                var regenumber = b.Property("Regenumber").HasColumnType("TEXT");
                var remainUp = b.Property("RemainUp").HasColumnType("TEXT");
                var remark = b.Property("Remark").HasColumnType("TEXT");
                var taxNumber = b.Property("TaxNumber").IsRequired().HasColumnType("TEXT");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "Email" });
                b.ToTable("Partners", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.PartnerType", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var createdAt = b.Property("CreatedAt").IsRequired().HasColumnType("TEXT");
                var isActive = b.Property("IsActive").HasColumnType("INTEGER");
                var isDeleted = b.Property("IsDeleted").HasColumnType("INTEGER");
                var isSystem = b.Property("IsSystem").HasColumnType("INTEGER");
                var modifiedAt = b.Property("ModifiedAt").IsRequired().HasColumnType("TEXT");
                var name = b.Property("Name").IsRequired().HasColumnType("TEXT");
                var remark = b.Property("Remark").HasColumnType("TEXT");
                b.HasKey(new[] { "Id" });
                b.ToTable("PartnerTypes", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.PartnerTypesAccess", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var isAllowed = b.Property("IsAllowed").HasColumnType("INTEGER");
                var reasonId = b.Property("ReasonId").HasColumnType("int");
                var typeId = b.Property("TypeId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "TypeId", "ReasonId" })
                    .IsUnique();
                b.ToTable("PartnerTypesAccesses", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.PartnerWallet", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var balance = b.Property("Balance").HasColumnType("decimal(18,2)");
                var limit = b.Property("Limit").HasColumnType("decimal(18,2)");
                var partnerId = b.Property("PartnerId").HasColumnType("int");
                var currencyId = b.Property("CurrencyId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "PartnerId" });
                b.HasIndex(new[] { "CurrencyId" });
                b.HasIndex(new[] { "PartnerId", "CurrencyId" })
                    .IsUnique();
                b.ToTable("PartnerWallets", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.Product", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var barcode = b.Property("Barcode").HasColumnType("TEXT");
                var createdAt = b.Property("CreatedAt").IsRequired().HasColumnType("TEXT");
                var default_price = b.Property("default_price").HasColumnType("decimal(18,2)");
                var isActive = b.Property("IsActive").HasColumnType("INTEGER");
                var isDeleted = b.Property("IsDeleted").HasColumnType("INTEGER");
                var isService = b.Property("IsService").HasColumnType("INTEGER");
                var modifiedAt = b.Property("ModifiedAt").IsRequired().HasColumnType("TEXT");
                var name = b.Property("Name").IsRequired().HasColumnType("TEXT");
                var remark = b.Property("Remark").HasColumnType("TEXT");
                var sku = b.Property("SKU").IsRequired().HasColumnType("TEXT");
                var stockLimit = b.Property("StockLimit").HasColumnType("decimal(18,2)");
                var unit = b.Property("Unit").HasColumnType("TEXT");
                var categoryId = b.Property("CategoryId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "Barcode" });
                b.HasIndex(new[] { "CategoryId" });
                b.HasIndex(new[] { "SKU" });
                b.ToTable("Products", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.ProductBarcode", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var barcode = b.Property("Barcode").IsRequired().HasColumnType("TEXT");
                var format = b.Property("Format").IsRequired().HasColumnType("TEXT");
                var isPrimary = b.Property("IsPrimary").HasColumnType("INTEGER");
                var type = b.Property("Type").IsRequired().HasColumnType("TEXT");
                var productId = b.Property("ProductId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "Barcode" })
                    .IsUnique();
                b.HasIndex(new[] { "ProductId" });
                b.ToTable("ProductBarcodes", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.ProductCategory", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var createdAt = b.Property("CreatedAt").IsRequired().HasColumnType("TEXT");
                var description = b.Property("Description").HasColumnType("TEXT");
                var isActive = b.Property("IsActive").HasColumnType("INTEGER");
                var isDeleted = b.Property("IsDeleted").HasColumnType("INTEGER");
                var modifiedAt = b.Property("ModifiedAt").IsRequired().HasColumnType("TEXT");
                var name = b.Property("Name").IsRequired().HasMaxLength(100).HasColumnType("TEXT");
                var parentCategoryId = b.Property("ParentCategoryId").HasColumnType("int");
                var slug = b.Property("Slug").IsRequired().HasMaxLength(100).HasColumnType("TEXT");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "Slug" })
                    .IsUnique();
                b.ToTable("ProductCategories", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.ProductUnits", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var createdAt = b.Property("CreatedAt").IsRequired().HasColumnType("TEXT");
                var default_price = b.Property("default_price").HasColumnType("decimal(18,2)");
                var isActive = b.Property("IsActive").HasColumnType("INTEGER");
                var isDeleted = b.Property("IsDeleted").HasColumnType("INTEGER");
                var modifiedAt = b.Property("ModifiedAt").IsRequired().HasColumnType("TEXT");
                var productId = b.Property("ProductId").HasColumnType("int");
                var quantity = b.Property("Quantity").HasColumnType("INTEGER");
                var remark = b.Property("Remark").HasMaxLength(30).HasColumnType("TEXT");
                var unitsId = b.Property("UnitsId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.ToTable("ProductUnits", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.Service_Product", b => {
                var id = b.Property<int>("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var cost_price = b.Property<decimal>("cost_price").HasColumnType("decimal(18,2)");
                var createdAt = b.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                var notes = b.Property<string>("Notes").HasMaxLength(500).HasColumnType("TEXT");
                var unitId = b.Property<int?>("UnitId").HasColumnType("int");
                var userId = b.Property<string>("UserId").HasMaxLength(100).HasColumnType("TEXT");
                var productId = b.Property<int>("ProductId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "ProductId" });
                b.ToTable("ServicesProducts", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.Units", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var createdAt = b.Property("CreatedAt").IsRequired().HasColumnType("TEXT");
                var description = b.Property("Description").HasColumnType("TEXT");
                var isActive = b.Property("IsActive").HasColumnType("INTEGER");
                var isDeleted = b.Property("IsDeleted").HasColumnType("INTEGER");
                var modifiedAt = b.Property("ModifiedAt").IsRequired().HasColumnType("TEXT");
                var name = b.Property("Name").IsRequired().HasMaxLength(100).HasColumnType("TEXT");
                var symbol = b.Property("Symbol").IsRequired().HasMaxLength(20).HasColumnType("TEXT");
                b.HasKey(new[] { "Id" });
                b.ToTable("Units", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.Warehouse", b => {
                var id = b.Property("Id").HasColumnType("int").ValueGeneratedOnAdd();
                var address = b.Property("Address").HasColumnType("TEXT");
                var availableForSale = b.Property("AvailableForSale").HasColumnType("INTEGER");
                var createdAt = b.Property("CreatedAt").IsRequired().HasColumnType("TEXT");
                var isActive = b.Property("IsActive").HasColumnType("INTEGER");
                var isDeleted = b.Property("IsDeleted").HasColumnType("INTEGER");
                var isMain = b.Property("IsMain").HasColumnType("INTEGER");
                var modifiedAt = b.Property("ModifiedAt").IsRequired().HasColumnType("TEXT");
                var name = b.Property("Name").IsRequired().HasColumnType("TEXT");
                var remark = b.Property("Remark").HasColumnType("TEXT");
                var warehouseGroupId = b.Property("WarehouseGroupId").HasColumnType("int");
                b.HasKey(new[] { "Id" });
                b.HasIndex(new[] { "WarehouseGroupId" });
                b.ToTable("Warehouses", (string)null);
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Cashbox.Cashbox", b => {
                b.HasOne("JalneVik.Core.Entities.Catalogs.Currency", "Currency")
                    .WithMany()
                    .HasForeignKey("CurrencyId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne("JalneVik.Core.Entities.Catalogs.Warehouse", "Branch")
                    .WithMany()
                    .HasForeignKey("BranchId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Branch");

                b.Navigation("Currency");
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Cashbox.CashboxSession", b => {
                b.HasOne("JalneVik.Core.Entities.Cashbox.Cashbox", "Cashbox")
                    .WithMany("Sessions")
                    .HasForeignKey("CashboxId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Cashbox");
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Cashbox.SessionAdjustment", b => {
                b.HasOne("JalneVik.Core.Entities.Cashbox.CashboxSession", "Session")
                    .WithMany("Adjustments")
                    .HasForeignKey("SessionId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Session");
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.PartnerTypesAccess", b => {
                b.HasOne("JalneVik.Core.Entities.Catalogs.Partner", "Partner")
                    .WithMany()
                    .HasForeignKey("ReasonId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne("JalneVik.Core.Entities.Catalogs.PartnerType", "Type")
                    .WithMany()
                    .HasForeignKey("TypeId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Partner");

                b.Navigation("Type");
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.Product", b => {
                b.HasOne("JalneVik.Core.Entities.Catalogs.ProductCategory", "Category")
                    .WithMany("Products")
                    .HasForeignKey("CategoryId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Category");
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.ProductBarcode", b => {
                b.HasOne("JalneVik.Core.Entities.Catalogs.Product", null)
                    .WithMany("Barcodes")
                    .HasForeignKey("ProductId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.ProductUnits", b => {
                b.HasOne("JalneVik.Core.Entities.Catalogs.Product", "Product")
                    .WithMany("ProductUnits")
                    .HasForeignKey("ProductId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne("JalneVik.Core.Entities.Catalogs.Units", "Unit")
                    .WithMany("Productunits")
                    .HasForeignKey("UnitsId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Product");

                b.Navigation("Unit");
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.Service_Product", b => {
                b.HasOne("JalneVik.Core.Entities.Catalogs.Product", "Product")
                    .WithMany()
                    .HasForeignKey("ProductId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Product");
            });
            modelBuilder.Entity("JalneVik.Core.Entities.Catalogs.Warehouse", b => {
                b.HasOne("JalneVik.Core.Entities.Catalogs.WarehouseGroup", "WarehouseGroup")
                    .WithMany("Warehouses")
                    .HasForeignKey("WarehouseGroupId")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("WarehouseGroup");
            });
        }
    }
}
