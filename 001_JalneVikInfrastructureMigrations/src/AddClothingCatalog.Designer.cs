#nullable disable

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261020105517_AddClothingCatalog")]
    public partial class AddClothingCatalog : Migration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.1");

            modelBuilder.Entity("JalneVik.Core.Entities.Core.Brand", b =>
                {
                    b.Property<int>("BrandId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("BrandName")
                        .IsRequired()
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("BrandNameArabic")
                        .HasColumnType("nvarchar(60)");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("datetime");

                    b.Property<bool>("DeletedYn")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SortOrder")
                        .HasColumnType("INTEGER");

                    b.HasKey("BrandId");

                    b.HasIndex("BrandName")
                        .IsUnique();

                    b.ToTable("Brands", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.ColorGroup", b =>
                {
                    b.Property<int>("ColorGroupId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ColorGroupCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("ColorGroupName")
                        .IsRequired()
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("ColorGroupNameArabic")
                        .HasColumnType("nvarchar(60)");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("datetime");

                    b.Property<string>("HexCode")
                        .HasColumnType("nvarchar(7)");

                    b.Property<string>("HexCodeSecondary")
                        .HasColumnType("nvarchar(7)");

                    b.Property<bool>("IsMultiColor")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SortOrder")
                        .HasColumnType("INTEGER");

                    b.HasKey("ColorGroupId");

                    b.HasIndex("ColorGroupCode")
                        .IsUnique();

                    b.ToTable("ColorGroups", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.Concept", b =>
                {
                    b.Property<int>("ConceptId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AppliesTo")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ConceptCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("ConceptName")
                        .IsRequired()
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("ConceptNameArabic")
                        .HasColumnType("nvarchar(60)");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("datetime");

                    b.HasKey("ConceptId");

                    b.HasIndex("ConceptCode")
                        .IsUnique();

                    b.ToTable("Concepts", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.Department", b =>
                {
                    b.Property<int>("DepartmentId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DepartmentCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("DepartmentName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("DepartmentNameArabic")
                        .HasColumnType("nvarchar(50)");

                    b.Property<int?>("DepartmentType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(200)");

                    b.Property<int?>("OutletId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SortOrder")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Umsonated")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("UmsonatedId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.HasKey("DepartmentId");

                    b.HasIndex("DepartmentCode")
                        .IsUnique();

                    b.HasIndex("OutletId");

                    b.ToTable("Department", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.GenderGroup", b =>
                {
                    b.Property<int>("GenderGroupId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("GenderGroupCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("GenderGroupName")
                        .IsRequired()
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("GenderGroupNameArabic")
                        .HasColumnType("nvarchar(60)");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("datetime");

                    b.Property<int>("SortOrder")
                        .HasColumnType("INTEGER");

                    b.HasKey("GenderGroupId");

                    b.HasIndex("GenderGroupCode")
                        .IsUnique();

                    b.ToTable("GenderGroups", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.MainGroup", b =>
                {
                    b.Property<int>("MainGroupId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(200)");

                    b.Property<int>("DiscountSlabId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MainGroupCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("MainGroupName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("MainGroupNameArabic")
                        .HasColumnType("nvarchar(50)");

                    b.Property<int>("MeasureTypeId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("MinimumMargin")
                        .HasColumnType("decimal(5,2)");

                    b.HasKey("MainGroupId");

                    b.HasIndex("MainGroupCode")
                        .IsUnique();

                    b.ToTable("MainGroups", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.SubGroup", b =>
                {
                    b.Property<int>("SubGroupId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("datetime");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(200)");

                    b.Property<string>("SubGroupCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("SubGroupName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("SubGroupNameArabic")
                        .HasColumnType("nvarchar(50)");

                    b.Property<int>("Umsonated")
                        .HasColumnType("INTEGER");

                    b.Property<int>("UmsonatedId")
                        .HasColumnType("INTEGER");

                    b.HasKey("SubGroupId");

                    b.HasIndex("CreatedAt");

                    b.HasIndex("UmsonatedId");

                    b.ToTable("SubGroup", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.Product", b =>
                {
                    b.Property<int>("ProductId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ArticleTypeId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ArticleTypeLocked")
                        .HasColumnType("INTEGER");

                    b.Property<int>("BrandId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("CatalogueId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ColorGroupId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ConceptId")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("datetime");

                    b.Property<int>("DepartmentId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(200)");

                    b.Property<decimal>("GstPercent")
                        .HasColumnType("decimal(5,2)");

                    b.Property<bool>("HsnCatalogueLocked")
                        .HasColumnType("INTEGER");

                    b.Property<string>("HsnCode")
                        .HasColumnType("nvarchar(10)");

                    b.Property<bool>("HsnRangeLocked")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsServiceItem")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MainGroupId")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("MinimumMargin")
                        .HasColumnType("decimal(5,2)");

                    b.Property<bool>("MinimumMarginLocked")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ModelNo")
                        .HasColumnType("nvarchar(60)");

                    b.Property<int>("OutletId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ProductCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("ProductName")
                        .HasColumnType("nvarchar(100)");

                    b.Property<int?>("SeasonId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SubGroupId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Umsonated")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ProductId");

                    b.HasIndex("CatalogueId");

                    b.HasIndex("CreatedAt");

                    b.HasIndex("OutletId");

                    b.HasIndex("SubGroupId");

                    b.ToTable("Product", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.ProductCatalogue", b =>
                {
                    b.Property<int>("CatalogueId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ArticleTypeId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("BrandId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ConceptId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CreatedAt")
                        .IsRequired()
                        .HasColumnType("datetime");

                    b.Property<int>("DepartmentId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(200)");

                    b.Property<string>("FabricDescription")
                        .HasColumnType("nvarchar(140)");

                    b.Property<int>("FabricGroupId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("GenderGroupId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("HsnRangeId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MainGroupId")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("MinimumMargin")
                        .HasColumnType("decimal(5,2)");

                    b.Property<string>("ModifiedAt")
                        .IsRequired()
                        .HasColumnType("datetime");

                    b.Property<int>("SeasonId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SubGroupId")
                        .HasColumnType("INTEGER");

                    b.HasKey("CatalogueId");

                    b.HasIndex("CreatedAt");

                    b.HasIndex("SubGroupId");

                    b.ToTable("ProductCatalogue", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.Season", b =>
                {
                    b.Property<int>("SeasonId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SeasonCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("SeasonName")
                        .IsRequired()
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("SeasonNameArabic")
                        .HasColumnType("nvarchar(30)");

                    b.Property<DateTime?>("StartDate")
                        .HasColumnType("datetime");

                    b.HasKey("SeasonId");

                    b.HasIndex("SeasonCode")
                        .IsUnique();

                    b.ToTable("Season", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Hsn.ArticleType", b =>
                {
                    b.Property<int>("ArticleTypeId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ArticleTypeCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("ArticleTypeName")
                        .IsRequired()
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("ArticleTypeNameArabic")
                        .HasColumnType("nvarchar(60)");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("datetime");

                    b.Property<int>("DepartmentId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(200)");

                    b.Property<int>("MainGroupId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SortOrder")
                        .HasColumnType("INTEGER");

                    b.HasKey("ArticleTypeId");

                    b.HasIndex("ArticleTypeCode")
                        .IsUnique();

                    b.ToTable("ArticleTypes", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Hsn.HsnCatalogue", b =>
                {
                    b.Property<int>("HsnCatalogueId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ArticleTypeId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(250)");

                    b.Property<int>("GenderGroupId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("HsnCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(10)");

                    b.Property<int>("HsnRangeId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("MinimumMargin")
                        .HasColumnType("decimal(5,2)");

                    b.Property<Guid?>("RetailHsnLinkId")
                        .HasColumnType("uniqueidentifier");

                    b.HasKey("HsnCatalogueId");

                    b.HasIndex("ArticleTypeId");

                    b.HasIndex("HsnCode");

                    b.HasIndex("HsnRangeId");

                    b.ToTable("HsnCatalogue", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Hsn.HsnRange", b =>
                {
                    b.Property<int>("HsnRangeId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(200)");

                    b.Property<string>("HsnRangeCode")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("HsnRangeName")
                        .IsRequired()
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("HsnRangeNameArabic")
                        .HasColumnType("nvarchar(60)");

                    b.Property<int>("SortOrder")
                        .HasColumnType("INTEGER");

                    b.HasKey("HsnRangeId");

                    b.HasIndex("HsnRangeCode")
                        .IsUnique();

                    b.ToTable("HsnRanges", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Hsn.ProductHsnChangeLog", b =>
                {
                    b.Property<int>("ProductHsnChangeId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("ChangeReason")
                        .IsRequired()
                        .HasColumnType("nvarchar(250)");

                    b.Property<DateTime>("ChangedAt")
                        .HasColumnType("datetime");

                    b.Property<int>("ChangedByEmpId")
                        .HasColumnType("INTEGER");

                    b.Property<decimal?>("GstPercent")
                        .HasColumnType("decimal(5,2)");

                    b.Property<int?>("GstSlabId")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("HsnCatalogueId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutletId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PrevHsnCatalogueId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ProductId")
                        .HasColumnType("INTEGER");

                    b.HasKey("ProductHsnChangeId");

                    b.HasIndex("HsnCatalogueId");

                    b.HasIndex("OutletId");

                    b.HasIndex("ProductId");

                    b.ToTable("ProductHsnChangeLog", (string)null);
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Auth.Employee", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("AllowableDiscountPercent")
                        .HasColumnType("decimal(5,2)");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<bool>("DeletedYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("EmployeeCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("JobRoleId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutletId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("CreatedAt");

                    b.HasIndex("JobRoleId");

                    b.HasIndex("OutletId");

                    b.ToTable("Employees");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Auth.RoleDiscountRule", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ActiveYn")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("AllowableDiscountPercent")
                        .HasColumnType("decimal(5,2)");

                    b.Property<bool>("DeletedYn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("EffectiveFrom")
                        .HasColumnType("TEXT");

                    b.Property<int>("HourlyLimit")
                        .HasColumnType("INTEGER");

                    b.Property<int>("JobRoleId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OutletId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("EffectiveFrom");

                    b.HasIndex("JobRoleId");

                    b.HasIndex("OutletId");

                    b.ToTable("RoleDiscountRules");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.Counter", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("CounterCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("LastOpenedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("OutletId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("OutletId");

                    b.ToTable("Counters");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Auth.User", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedUtc")
                        .HasColumnType("TEXT");

                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsLocked")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Language")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("LastLoginAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("PasswordHash")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PasswordSalt")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Phone")
                        .HasColumnType("TEXT");

                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Email")
                        .IsUnique();

                    b.ToTable("Users");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Audit.AuditLog", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Auth.User", "Account")
                        .WithMany()
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany()
                        .HasForeignKey("OutletId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Account");

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.Department", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany("Departments")
                        .HasForeignKey("OutletId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Inventory.StockMovement", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Inventory.StockBatch", "Batch")
                        .WithMany("Movements")
                        .HasForeignKey("BatchId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("JalneVik.Core.Entities.Inventory.StockAdjustment", "Adjustment")
                        .WithMany()
                        .HasForeignKey("AdjustmentId");

                    b.HasOne("JalneVik.Core.Entities.Sales.SalesInvoice", "Invoice")
                        .WithMany()
                        .HasForeignKey("InvoiceId");

                    b.HasOne("JalneVik.Core.Entities.Purchase.PurchaseOrder", "PurchaseOrder")
                        .WithMany()
                        .HasForeignKey("PurchaseOrderId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Entities.Inventory.Warehouse", "Warehouse")
                        .WithMany()
                        .HasForeignKey("WarehouseId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("Batch");

                    b.Navigation("Adjustment");

                    b.Navigation("Invoice");

                    b.Navigation("PurchaseOrder");

                    b.Navigation("Warehouse");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Finance.LedgerAccount", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Finance.LedgerAccount", "ParentAccount")
                        .WithMany("ChildAccounts")
                        .HasForeignKey("ParentAccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Entities.Finance.AccountGroup", null)
                        .WithMany()
                        .HasForeignKey("AccountGroupId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("ParentAccount");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Hsn.HsnGstRate", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Hsn.HsnCatalogue", "HsnCatalogue")
                        .WithMany("GstRates")
                        .HasForeignKey("HsnCatalogueId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany()
                        .HasForeignKey("OutletId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("HsnCatalogue");

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Hsn.InvoiceTaxLine", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Hsn.HsnCatalogue", "HsnCatalogue")
                        .WithMany("InvoiceTaxLines")
                        .HasForeignKey("HsnCatalogueId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Sales.SalesInvoice", "Invoice")
                        .WithMany()
                        .HasForeignKey("InvoiceId");

                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany()
                        .HasForeignKey("OutletId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("HsnCatalogue");

                    b.Navigation("Invoice");

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Inventory.StockTakeLine", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Inventory.StockTake", null)
                        .WithMany("Lines")
                        .HasForeignKey("StockTakeId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Hsn.ProductHsnChangeLog", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Hsn.HsnCatalogue", "HsnCatalogue")
                        .WithMany("ProductHsnChanges")
                        .HasForeignKey("HsnCatalogueId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany("ProductHsnChanges")
                        .HasForeignKey("OutletId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("HsnCatalogue");

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Sales.InvoiceDiscount", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Sales.SalesInvoice", null)
                        .WithMany("Discounts")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Sales.InvoiceItem", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Sales.SalesInvoice", "Invoice")
                        .WithMany("Items")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Core.ProductCatalogue", "Catalogue")
                        .WithMany("InvoiceItems")
                        .HasForeignKey("CatalogueId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Core.ColorGroup", "ColorGroup")
                        .WithMany()
                        .HasForeignKey("ColorGroupId");

                    b.Navigation("Invoice");

                    b.Navigation("Catalogue");

                    b.Navigation("ColorGroup");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Sales.InvoicePayment", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Sales.SalesInvoice", "Invoice")
                        .WithMany("Payments")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Sales.PaymentMode", "PaymentMode")
                        .WithMany()
                        .HasForeignKey("PaymentModeId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany()
                        .HasForeignKey("OutletId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Invoice");

                    b.Navigation("PaymentMode");

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Sales.PriceListEntry", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Sales.PriceList", null)
                        .WithMany("Entries")
                        .HasForeignKey("PriceListId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Sales.InvoiceHsnSummary", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Hsn.HsnCatalogue", "HsnCatalogue")
                        .WithMany()
                        .HasForeignKey("HsnCatalogueId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Sales.SalesInvoice", "Invoice")
                        .WithMany()
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("HsnCatalogue");

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.CatalogueLabelPrint", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Core.ProductCatalogue", "Catalogue")
                        .WithMany("LabelPrints")
                        .HasForeignKey("CatalogueId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Catalogue");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Finance.JournalLine", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Finance.CostCentre", null)
                        .WithMany()
                        .HasForeignKey("CostCentreId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("JalneVik.Core.Entities.Finance.LedgerAccount", "Account")
                        .WithMany("JournalLines")
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("Account");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.CatalogueBarcode", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Core.ProductCatalogue", "Catalogue")
                        .WithMany("Barcodes")
                        .HasForeignKey("CatalogueId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Core.ColorGroup", "ColorGroup")
                        .WithMany()
                        .HasForeignKey("ColorGroupId");

                    b.Navigation("Catalogue");

                    b.Navigation("ColorGroup");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Finance.AccountGroupBudget", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Finance.AccountGroup", null)
                        .WithMany("Budgets")
                        .HasForeignKey("AccountGroupId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.CatalogueSize", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Core.ProductCatalogue", "Catalogue")
                        .WithMany("Sizes")
                        .HasForeignKey("CatalogueId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Catalogue");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.CataloguePrice", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Core.ProductCatalogue", "Catalogue")
                        .WithMany("Prices")
                        .HasForeignKey("CatalogueId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Catalogue");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Auth.ApprovalLimit", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Auth.JobRole", "JobRole")
                        .WithMany("ApprovalLimits")
                        .HasForeignKey("JobRoleId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany()
                        .HasForeignKey("OutletId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("JobRole");

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Purchase.GoodsReceipt", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Purchase.PurchaseOrder", "PurchaseOrder")
                        .WithMany("GoodsReceipts")
                        .HasForeignKey("PurchaseOrderId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("PurchaseOrder");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Purchase.PurchaseOrderItem", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Core.ProductCatalogue", "Catalogue")
                        .WithMany()
                        .HasForeignKey("CatalogueId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Core.ColorGroup", "ColorGroup")
                        .WithMany()
                        .HasForeignKey("ColorGroupId");

                    b.HasOne("JalneVik.Core.Entities.Purchase.PurchaseOrder", "PurchaseOrder")
                        .WithMany("Items")
                        .HasForeignKey("PurchaseOrderId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Catalogue");

                    b.Navigation("ColorGroup");

                    b.Navigation("PurchaseOrder");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Finance.CatalogueAccountMapping", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Finance.LedgerAccount", "Account")
                        .WithMany()
                        .HasForeignKey("AccountId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("JalneVik.Core.Entities.Core.ProductCatalogue", "Catalogue")
                        .WithMany()
                        .HasForeignKey("CatalogueId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("Account");

                    b.Navigation("Catalogue");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Inventory.StockTransferItem", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Inventory.StockTransfer", null)
                        .WithMany("Items")
                        .HasForeignKey("StockTransferId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.Product", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Core.ProductCatalogue", "Catalogue")
                        .WithMany("Products")
                        .HasForeignKey("CatalogueId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany("Products")
                        .HasForeignKey("OutletId");

                    b.Navigation("Catalogue");

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Auth.Employee", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Auth.JobRole", "JobRole")
                        .WithMany("Employees")
                        .HasForeignKey("JobRoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany()
                        .HasForeignKey("OutletId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("JobRole");

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Auth.RoleDiscountRule", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Auth.JobRole", "JobRole")
                        .WithMany("RoleDiscountRules")
                        .HasForeignKey("JobRoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany()
                        .HasForeignKey("OutletId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("JobRole");

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.Counter", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Core.Outlet", "Outlet")
                        .WithMany()
                        .HasForeignKey("OutletId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Outlet");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Inventory.StockBatch", b =>
                {
                    b.Navigation("Movements");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Finance.LedgerAccount", b =>
                {
                    b.Navigation("ChildAccounts");

                    b.Navigation("JournalLines");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Hsn.HsnCatalogue", b =>
                {
                    b.Navigation("GstRates");

                    b.Navigation("InvoiceTaxLines");

                    b.Navigation("ProductHsnChanges");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Inventory.StockTake", b =>
                {
                    b.Navigation("Lines");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Sales.SalesInvoice", b =>
                {
                    b.Navigation("Discounts");

                    b.Navigation("Items");

                    b.Navigation("Payments");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Sales.PriceList", b =>
                {
                    b.Navigation("Entries");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.ProductCatalogue", b =>
                {
                    b.Navigation("Barcodes");

                    b.Navigation("InvoiceItems");

                    b.Navigation("LabelPrints");

                    b.Navigation("Prices");

                    b.Navigation("Products");

                    b.Navigation("Sizes");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Purchase.PurchaseOrder", b =>
                {
                    b.Navigation("GoodsReceipts");

                    b.Navigation("Items");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Finance.AccountGroup", b =>
                {
                    b.Navigation("Budgets");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Inventory.StockTransfer", b =>
                {
                    b.Navigation("Items");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Auth.JobRole", b =>
                {
                    b.Navigation("ApprovalLimits");

                    b.Navigation("Employees");

                    b.Navigation("RoleDiscountRules");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Core.Outlet", b =>
                {
                    b.Navigation("Departments");

                    b.Navigation("ProductHsnChanges");

                    b.Navigation("Products");
                });
#pragma warning restore 612, 618
        }
    }
}
