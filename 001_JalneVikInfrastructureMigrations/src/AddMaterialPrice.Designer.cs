using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261107111241_AddMaterialPrice")]
    public partial class AddMaterialPrice : Migration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {

            modelBuilder.Entity("Barang", b =>
            {
                b.Property<int>("id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("created_by")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("deleted_by")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("deleted_date")
                    .HasColumnType("TEXT");

                b.Property<int>("kategori")
                    .HasColumnType("INTEGER");

                b.HasKey("id");

                b.HasIndex("kategori");

                b.ToTable("barang");
            });

            modelBuilder.Entity("Employee", b =>
            {
                b.Property<int>("id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("created_date")
                    .HasColumnType("TEXT");

                b.Property<string>("email")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<bool>("is_active")
                    .HasColumnType("INTEGER");

                b.Property<bool>("is_deleted")
                    .HasColumnType("INTEGER");

                b.Property<string>("phone")
                    .HasColumnType("TEXT");

                b.Property<DateTime?>("updated_date")
                    .HasColumnType("TEXT");

                b.Property<string>("username")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("password_hash")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.Property<string>("kode")
                    .HasColumnType("TEXT");

                b.Property<string>("jabatan")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.HasKey("id");

                b.HasIndex("email")
                    .IsUnique();

                b.ToTable("employees");
            });

            modelBuilder.Entity("Harga", b =>
            {
                b.Property<int>("id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("barang_id")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("harga_per_kg")
                    .HasColumnType("decimal(18,2)");

                b.Property<DateTime>("tanggal_input")
                    .HasColumnType("TEXT");

                b.Property<string>("keterangan")
                    .HasMaxLength(500)
                    .HasColumnType("TEXT");

                b.Property<int?>("kategori")
                    .HasColumnType("INTEGER");

                b.Property<string>("satuan")
                    .HasMaxLength(100)
                    .HasColumnType("TEXT");

                b.HasKey("id");

                b.HasIndex("barang_id");

                b.ToTable("harga");
            });

            modelBuilder.Entity("Kategori", b =>
            {
                b.Property<int>("id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("urutan")
                    .HasColumnType("INTEGER");

                b.Property<decimal>("harga_dasar")
                    .HasColumnType("decimal(18,2)");

                b.Property<DateTime>("created_date")
                    .HasColumnType("TEXT");

                b.Property<bool>("is_active")
                    .HasColumnType("INTEGER");

                b.Property<bool>("is_default")
                    .HasColumnType("INTEGER");

                b.Property<string>("kategori_name")
                    .IsRequired()
                    .HasMaxLength(100)
                    .HasColumnType("TEXT");

                b.Property<string>("kode")
                    .HasMaxLength(30)
                    .HasColumnType("TEXT");

                b.Property<int?>("kategori")
                    .HasColumnType("INTEGER");

                b.HasKey("id");

                b.ToTable("kategori");
            });

            modelBuilder.Entity("Manifest", b =>
            {
                b.Property<int>("manifest_id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("integer");

                b.Property<decimal>("fee_ritase")
                    .HasColumnType("decimal(12,2)");

                b.Property<int>("kategori")
                    .HasColumnType("integer");

                b.Property<int?>("approved_by")
                    .HasColumnType("integer");

                b.HasKey("manifest_id");

                b.ToTable("manifest");
            });

            modelBuilder.Entity("Mitra", b =>
            {
                b.Property<int>("mitra_id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("integer");

                b.Property<string>("IdDriver")
                    .HasColumnType("TEXT");

                b.Property<int>("Kategori")
                    .HasColumnType("integer");

                b.Property<string>("Predikat")
                    .HasColumnType("TEXT");

                b.Property<int>("created_by")
                    .HasColumnType("integer");

                b.Property<int>("mitra_type")
                    .HasColumnType("integer");

                b.HasKey("mitra_id");

                b.HasIndex("Kategori");

                b.ToTable("mitra");
            });

            modelBuilder.Entity("Anggaran", b =>
            {
                b.HasOne("Pengguna", "Pengguna")
                    .WithMany()
                    .HasForeignKey("pengguna_id")
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne("Kategori", "Kategori")
                    .WithMany()
                    .HasForeignKey("kategori")
                    .OnDelete(DeleteBehavior.SetNull);

                b.Navigation("Pengguna");

                b.Navigation("Kategori");
            });

            modelBuilder.Entity("Stok", b =>
            {
                b.HasOne("Gudang", null)
                    .WithMany("Stoks")
                    .HasForeignKey("gudang_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("Barang", b =>
            {
                b.HasOne("Kategori", "Kategori")
                    .WithMany("Barangs")
                    .HasForeignKey("kategori")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Kategori");
            });

            modelBuilder.Entity("ManifestDetail", b =>
            {
                b.HasOne("Manifest", "Manifest")
                    .WithMany("Details")
                    .HasForeignKey("manifest_id")
                    .OnDelete(DeleteBehavior.Cascade);

                b.HasOne("Kendaraan", "Kendaraan")
                    .WithMany()
                    .HasForeignKey("kendaraan_id");

                b.HasOne("Mitra", "Mitra")
                    .WithMany()
                    .HasForeignKey("mitra_id");

                b.HasOne("Transaksi", "Transaksi")
                    .WithMany()
                    .HasForeignKey("transaksi_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("Rute", "Rute")
                    .WithMany()
                    .HasForeignKey("rute_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Manifest");

                b.Navigation("Kendaraan");

                b.Navigation("Mitra");

                b.Navigation("Transaksi");

                b.Navigation("Rute");
            });

            modelBuilder.Entity("Absensi", b =>
            {
                b.HasOne("Employee", "Employee")
                    .WithMany("Absensis")
                    .HasForeignKey("employee_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Employee");
            });

            modelBuilder.Entity("EmployeeRole", b =>
            {
                b.HasOne("Employee", null)
                    .WithMany()
                    .HasForeignKey("pengguna_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Role", null)
                    .WithMany()
                    .HasForeignKey("role_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("Penempatan", b =>
            {
                b.HasOne("Lokasi", "Lokasi")
                    .WithMany("Penempatans")
                    .HasForeignKey("lokasi_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Kategori", "Kategori")
                    .WithMany()
                    .HasForeignKey("kategori")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Lokasi");

                b.Navigation("Kategori");
            });

            modelBuilder.Entity("Penerimaan", b =>
            {
                b.HasOne("Lokasi", "Lokasi")
                    .WithMany("Penerimaans")
                    .HasForeignKey("lokasi_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Mitra", "Mitra")
                    .WithMany()
                    .HasForeignKey("mitra_id");

                b.HasOne("Kategori", "Kategori")
                    .WithMany()
                    .HasForeignKey("kategori")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Lokasi");

                b.Navigation("Mitra");

                b.Navigation("Kategori");
            });

            modelBuilder.Entity("RolePermission", b =>
            {
                b.HasOne("Permission", null)
                    .WithMany("RolePermissions")
                    .HasForeignKey("permission_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("Pengiriman", b =>
            {
                b.HasOne("Lokasi", "Lokasi")
                    .WithMany("Pengirimans")
                    .HasForeignKey("lokasi_id")
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne("Kategori", "Kategori")
                    .WithMany("Pengirimans")
                    .HasForeignKey("kategori")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("Lokasi");

                b.Navigation("Kategori");
            });

            modelBuilder.Entity("Kontak", b =>
            {
                b.HasOne("Mitra", null)
                    .WithMany("Kontaks")
                    .HasForeignKey("mitra_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("TransaksiMitra", b =>
            {
                b.HasOne("Mitra", "Mitra")
                    .WithMany("Items")
                    .HasForeignKey("mitra_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Invoice", "Invoice")
                    .WithMany("TransaksiMitras")
                    .HasForeignKey("invoice_id")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne("Pembayaran", "Pembayaran")
                    .WithMany()
                    .HasForeignKey("pembayaran_id");

                b.HasOne("Rekening", "Rekening")
                    .WithMany()
                    .HasForeignKey("rekening_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Mitra");

                b.Navigation("Invoice");

                b.Navigation("Pembayaran");

                b.Navigation("Rekening");
            });

            modelBuilder.Entity("ProdukMitra", b =>
            {
                b.HasOne("Mitra", "Mitra")
                    .WithMany("ProdukMitras")
                    .HasForeignKey("mitra_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Produk", "Produk")
                    .WithMany()
                    .HasForeignKey("produk_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Kategori", "Kategori")
                    .WithMany()
                    .HasForeignKey("kategori")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Mitra");

                b.Navigation("Produk");

                b.Navigation("Kategori");
            });

            modelBuilder.Entity("RoleMenu", b =>
            {
                b.HasOne("Menu", null)
                    .WithMany("RoleMenus")
                    .HasForeignKey("menu_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("LokasiMitra", b =>
            {
                b.HasOne("Lokasi", "Lokasi")
                    .WithMany()
                    .HasForeignKey("lokasi_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Mitra", "Mitra")
                    .WithMany()
                    .HasForeignKey("mitra_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Lokasi");

                b.Navigation("Mitra");
            });

            modelBuilder.Entity("InvoiceDetail", b =>
            {
                b.HasOne("Invoice", "Invoice")
                    .WithMany("InvoiceDetails")
                    .HasForeignKey("invoice_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Invoice");
            });

            modelBuilder.Entity("LogAktivitas", b =>
            {
                b.HasOne("Departemen", null)
                    .WithMany()
                    .HasForeignKey("departemen_id")
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne("Employee", "Pengguna")
                    .WithMany("Logs")
                    .HasForeignKey("pengguna_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Pengguna");
            });

            modelBuilder.Entity("PembayaranInvoice", b =>
            {
                b.HasOne("Invoice", "Invoice")
                    .WithMany("PembayaranInvoices")
                    .HasForeignKey("invoice_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Pembayaran", "Pembayaran")
                    .WithMany()
                    .HasForeignKey("pembayaran_id");

                b.Navigation("Invoice");

                b.Navigation("Pembayaran");
            });

            modelBuilder.Entity("UserRole", b =>
            {
                b.HasOne("Role", null)
                    .WithMany("UserRoles")
                    .HasForeignKey("role_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("Pajak", b =>
            {
                b.HasOne("Invoice", "Invoice")
                    .WithMany("Pajaks")
                    .HasForeignKey("invoice_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Invoice");
            });

            modelBuilder.Entity("Shipment", b =>
            {
                b.HasOne("Customer", "Customer")
                    .WithMany()
                    .HasForeignKey("customer_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("Invoice", "Invoice")
                    .WithMany("Shipments")
                    .HasForeignKey("invoice_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Alamat", "AlamatKirim")
                    .WithMany()
                    .HasForeignKey("alamat_kirim_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("Alamat", "AlamatTagih")
                    .WithMany()
                    .HasForeignKey("alamat_tagih_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("Alamat", "AlamatAsal")
                    .WithMany()
                    .HasForeignKey("alamat_asal_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Customer");

                b.Navigation("Invoice");

                b.Navigation("AlamatAsal");

                b.Navigation("AlamatKirim");

                b.Navigation("AlamatTagih");
            });

            modelBuilder.Entity("Potongan", b =>
            {
                b.HasOne("Invoice", "Invoice")
                    .WithMany("Potongans")
                    .HasForeignKey("invoice_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Rekening", null)
                    .WithMany()
                    .HasForeignKey("rekening_id")
                    .OnDelete(DeleteBehavior.Cascade);

                b.Navigation("Invoice");
            });

            modelBuilder.Entity("Pembelian", b =>
            {
                b.HasOne("Supplier", "Supplier")
                    .WithMany("Pembelians")
                    .HasForeignKey("supplier_id")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne("Kategori", "Kategori")
                    .WithMany()
                    .HasForeignKey("kategori")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Supplier");

                b.Navigation("Kategori");
            });

            modelBuilder.Entity("Lampiran", b =>
            {
                b.HasOne("Transaksi", "Transaksi")
                    .WithMany("Lampirans")
                    .HasForeignKey("transaksi_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Transaksi");
            });

            modelBuilder.Entity("TransaksiItem", b =>
            {
                b.HasOne("Invoice", "Invoice")
                    .WithMany()
                    .HasForeignKey("invoice_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Pembayaran", "Pembayaran")
                    .WithMany()
                    .HasForeignKey("pembayaran_id");

                b.HasOne("Rekening", "Rekening")
                    .WithMany()
                    .HasForeignKey("rekening_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("Transaksi", "Transaksi")
                    .WithMany("Items")
                    .HasForeignKey("transaksi_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("Invoice");

                b.Navigation("Pembayaran");

                b.Navigation("Rekening");

                b.Navigation("Transaksi");
            });

            modelBuilder.Entity("Catatan", b =>
            {
                b.HasOne("Employee", "Pengguna")
                    .WithMany()
                    .HasForeignKey("pengguna_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.HasOne("Invoice", "Invoice")
                    .WithMany()
                    .HasForeignKey("invoice_id")
                    .OnDelete(DeleteBehavior.Restrict);

                b.Navigation("Pengguna");

                b.Navigation("Invoice");
            });

            modelBuilder.Entity("Notifikasi", b =>
            {
                b.HasOne("Employee", null)
                    .WithMany()
                    .HasForeignKey("pengguna_id")
                    .OnDelete(DeleteBehavior.SetNull);
            });

            modelBuilder.Entity("HargaMaterial", b =>
            {
                b.HasOne("Material", null)
                    .WithMany("Hargas")
                    .HasForeignKey("material_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("Revisi", b =>
            {
                b.HasOne("Invoice", null)
                    .WithMany()
                    .HasForeignKey("invoice_id")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne("Dokumen", null)
                    .WithMany("Revisis")
                    .HasForeignKey("dokumen_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("Mutasi", b =>
            {
                b.HasOne("Gudang", null)
                    .WithMany()
                    .HasForeignKey("gudang_id")
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne("Lokasi", null)
                    .WithMany()
                    .HasForeignKey("lokasi_id")
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne("Mitra", null)
                    .WithMany()
                    .HasForeignKey("mitra_id")
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne("Satuan", null)
                    .WithMany()
                    .HasForeignKey("satuan_id")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.HasOne("Barang", null)
                    .WithMany()
                    .HasForeignKey("barang_id")
                    .OnDelete(DeleteBehavior.SetNull);
            });

            modelBuilder.Entity("PenawaranItem", b =>
            {
                b.HasOne("Periode", null)
                    .WithMany()
                    .HasForeignKey("periode_id")
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne("Penawaran", null)
                    .WithMany("PenawaranItems")
                    .HasForeignKey("penawaran_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });

            modelBuilder.Entity("Syarat", b =>
            {
                b.HasOne("Penawaran", null)
                    .WithMany("Syarats")
                    .HasForeignKey("penawaran_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Satuan", null)
                    .WithMany()
                    .HasForeignKey("satuan_id")
                    .OnDelete(DeleteBehavior.SetNull);
            });

            modelBuilder.Entity("Approval", b =>
            {
                b.HasOne("Invoice", null)
                    .WithMany()
                    .HasForeignKey("invoice_id")
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne("Material", null)
                    .WithMany()
                    .HasForeignKey("material_id")
                    .OnDelete(DeleteBehavior.SetNull);

                b.HasOne("Penawaran", null)
                    .WithMany("Approvals")
                    .HasForeignKey("penawaran_id")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("Barang", null)
                    .WithMany()
                    .HasForeignKey("barang_id")
                    .OnDelete(DeleteBehavior.SetNull);
            });

            modelBuilder.Entity("Mitra", b =>
            {
                b.HasOne("Kategori", "KategoriDetail")
                    .WithMany()
                    .HasForeignKey("Kategori")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                b.Navigation("KategoriDetail");
            });
#pragma warning restore 612, 618
        }
    }
}
