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
    [Migration("20261020134947_CategoryManySizeGroups")]
    partial class CategoryManySizeGroups
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "10.0.0-preview.3.25172.1");

            modelBuilder.Entity("Z.8.0.1", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.1")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int?>("CategoryId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.2")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Z.8.2.3")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.4")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("CategoryId");

                    b.HasIndex("Z.8.2.2");

                    b.HasIndex("Z.8.2.3");

                    b.HasIndex("IsActive");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.1");
                });

            modelBuilder.Entity("Z.8.0.2", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.6")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.7")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.8")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.9")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.10")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.11")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.12")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.4")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.13")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Z.8.2.14")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.15")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.6");

                    b.HasIndex("Z.8.2.8");

                    b.HasIndex("Z.8.2.9");

                    b.HasIndex("Z.8.2.14");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.2");
                });

            modelBuilder.Entity("Z.8.0.3", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.16")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Z.8.1.3");
                });

            modelBuilder.Entity("Z.8.0.4", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal?>("Z.8.2.18")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<DateTime?>("Z.8.2.19")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.20")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<string>("Z.8.2.4")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Z.8.2.21")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.22")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.Property<decimal?>("Z.8.2.23")
                        .HasColumnType("DECIMAL(18,2)");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.21");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.4");
                });

            modelBuilder.Entity("Z.8.0.5", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.1")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int?>("Z.8.2.24")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Z.8.2.3")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.25")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.26")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.27")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.28")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.29")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.30")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.31")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.5")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.15")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.24");

                    b.HasIndex("Z.8.2.3");

                    b.HasIndex("Z.8.2.25");

                    b.HasIndex("Z.8.2.26");

                    b.HasIndex("Z.8.2.28");

                    b.HasIndex("Z.8.2.30");

                    b.ToTable("Z.8.1.5");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Categories.Category", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.16")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.32")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("Z.8.2.33")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("IsActive");

                    b.HasIndex("Name");

                    b.HasIndex("Z.8.2.32");

                    b.ToTable("Z.2.1.2");
                });

            modelBuilder.Entity("Z.8.0.6", b =>
                {
                    b.Property<int>("CategoryId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SizeGroupId")
                        .HasColumnType("INTEGER");

                    b.HasKey("CategoryId", "SizeGroupId");

                    b.HasIndex("SizeGroupId");

                    b.ToTable("Z.1.0.3");
                });

            modelBuilder.Entity("Z.8.0.7", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.34")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.35")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.36")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.37")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Z.8.1.6");
                });

            modelBuilder.Entity("Z.8.0.8", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.38")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.39")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.40")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.41")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.42")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.43")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.44")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.45")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.46")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.47")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.48")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<DateTime?>("Z.8.2.33")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Name");

                    b.HasIndex("Z.8.2.45");

                    b.ToTable("Z.8.1.7");
                });

            modelBuilder.Entity("Z.8.0.9", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.1")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int>("Z.8.2.49")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Z.8.2.3")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.50")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.29")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.49");

                    b.HasIndex("Z.8.2.3");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.8");
                });

            modelBuilder.Entity("Z.8.0.10", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.51")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.1")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int>("Z.8.2.49")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.26")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.50")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.4")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Z.8.2.52")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.53")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.49");

                    b.HasIndex("Z.8.2.26");

                    b.HasIndex("Z.8.2.52");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.9");
                });

            modelBuilder.Entity("Z.8.0.11", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.54")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<double>("Z.8.2.55")
                        .HasColumnType("Z.8.3.1");

                    b.Property<double>("Z.8.2.56")
                        .HasColumnType("Z.8.3.1");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.54");

                    b.ToTable("Z.8.1.10");
                });

            modelBuilder.Entity("Z.8.0.12", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("IsActive");

                    b.HasIndex("Name");

                    b.ToTable("Z.8.1.11");
                });

            modelBuilder.Entity("Z.8.0.13", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.34")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("Z.8.2.57")
                        .HasColumnType("Z.8.3.1");

                    b.Property<double?>("Z.8.2.58")
                        .HasColumnType("Z.8.3.1");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Z.8.1.12");
                });

            modelBuilder.Entity("Z.8.0.14", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.51")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.49")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Z.8.2.3")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Z.8.2.59")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.60")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.61")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<decimal>("Z.8.2.62")
                        .HasColumnType("Z.8.3.2");

                    b.Property<int>("Z.8.2.63")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.64")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.65")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.66")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.67")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.68")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.69")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.70")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.4")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.71")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.72")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.53")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.73")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.74")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.75")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<string>("Z.8.2.76")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.77")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.49");

                    b.HasIndex("Z.8.2.3");

                    b.HasIndex("Z.8.2.68")
                        .IsUnique();

                    b.HasIndex("Z.8.2.74");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.13");
                });

            modelBuilder.Entity("Z.8.0.15", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.1")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.78")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.26")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.79")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.36")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.26");

                    b.ToTable("Z.8.1.14");
                });

            modelBuilder.Entity("Z.8.0.16", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.80")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasDefaultValue("Z.8.2.81");

                    b.Property<decimal>("Z.8.2.82")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.83")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.84")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.26")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.85")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.4")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.86")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.87")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.72")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.88")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.89")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.90")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.91")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.92")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.93")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.94")
                        .HasColumnType("Z.8.3.3");

                    b.Property<decimal>("Z.8.2.77")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<string>("Z.8.2.95")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.96")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int>("Z.8.2.97")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.98")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.99")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.26");

                    b.HasIndex("Z.8.2.90");

                    b.HasIndex("Z.8.2.92");

                    b.HasIndex("Z.8.2.93");

                    b.ToTable("Z.8.1.15");
                });

            modelBuilder.Entity("Z.8.0.17", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.1")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int>("Z.8.2.26")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.100")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.94")
                        .HasColumnType("Z.8.3.3");

                    b.Property<string>("Z.8.2.29")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Z.8.2.101")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.26");

                    b.HasIndex("Z.8.2.100");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.16");
                });

            modelBuilder.Entity("Z.8.0.18", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.102")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.34")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.103")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.104")
                        .HasPrecision(18, 2)
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.105")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Z.8.1.17");
                });

            modelBuilder.Entity("Z.8.0.19", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("CategoryId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.106")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.107")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.107", "CategoryId")
                        .IsUnique();

                    b.ToTable("Z.8.1.18");
                });

            modelBuilder.Entity("Z.8.0.20", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.49")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.108")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.109")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.26")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Z.8.2.110")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.49");

                    b.HasIndex("Z.8.2.26");

                    b.ToTable("Z.8.1.19");
                });

            modelBuilder.Entity("Z.8.0.21", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.61")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.62")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.111")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.112")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.113")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.114")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Z.8.2.33")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Z.8.1.20");
                });

            modelBuilder.Entity("Z.8.0.22", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.115")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<DateTime>("Z.8.2.21")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.90")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.116")
                        .HasColumnType("DECIMAL(18,2)");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.21");

                    b.HasIndex("Z.8.2.90");

                    b.ToTable("Z.8.1.21");
                });

            modelBuilder.Entity("Z.8.0.23", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.117")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Z.8.2.118")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.118");

                    b.ToTable("Z.8.1.22");
                });

            modelBuilder.Entity("Z.8.0.24", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.119")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.7")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.120")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.121")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.91")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.94")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.122")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.75")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Z.8.2.14")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.96")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Z.8.1.23");
                });

            modelBuilder.Entity("Z.8.0.25", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.80")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasDefaultValue("Z.8.2.81");

                    b.Property<int?>("Z.8.2.123")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("CategoryId")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.124")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.16")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.125")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.126")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.127")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.128")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.129")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.130")
                        .HasColumnType("Z.8.3.3");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("Z.8.2.131")
                        .HasColumnType("Z.8.3.4");

                    b.Property<decimal>("Z.8.2.132")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<decimal>("Z.8.2.94")
                        .HasColumnType("Z.8.3.3");

                    b.Property<string>("Z.8.2.133")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.134")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<bool>("Z.8.2.135")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("Z.8.2.136")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Z.8.2.33")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("Z.8.2.137")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<decimal?>("Z.8.2.138")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<decimal?>("Z.8.2.139")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.123");

                    b.HasIndex("CategoryId");

                    b.HasIndex("Z.8.2.17");

                    b.HasIndex("IsActive");

                    b.HasIndex("Name");

                    b.HasIndex("Z.8.2.133");

                    b.ToTable("Z.8.1.24");
                });

            modelBuilder.Entity("Z.8.0.26", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.140")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.141")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.142")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.90")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.92")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.140")
                        .IsUnique();

                    b.HasIndex("Z.8.2.90");

                    b.HasIndex("Z.8.2.92");

                    b.ToTable("Z.8.1.25");
                });

            modelBuilder.Entity("Z.8.0.27", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.143")
                        .IsRequired()
                        .HasMaxLength(9)
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.144")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Z.8.1.26");
                });

            modelBuilder.Entity("Z.8.0.28", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<int>("SizeGroupId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.144")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("SizeGroupId");

                    b.ToTable("Z.8.1.27");
                });

            modelBuilder.Entity("Z.8.0.29", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.140")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.82")
                        .HasColumnType("Z.8.3.4");

                    b.Property<decimal>("Z.8.2.145")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<bool>("Z.8.2.146")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.126")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.129")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.90")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.132")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("Z.8.2.134")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<string>("Z.8.2.95")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.147")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.148")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("Z.8.2.138")
                        .HasColumnType("DECIMAL(18,2)");

                    b.HasKey("Id");

                    b.HasIndex("IsActive");

                    b.HasIndex("Z.8.2.90");

                    b.ToTable("Z.8.1.28");
                });

            modelBuilder.Entity("Z.8.0.30", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.140")
                        .IsRequired()
                        .HasMaxLength(64)
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.149")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.130")
                        .HasColumnType("Z.8.3.3");

                    b.Property<int>("Z.8.2.90")
                        .HasColumnType("INTEGER");

                    b.Property<decimal?>("Z.8.2.132")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<decimal>("Z.8.2.94")
                        .HasColumnType("Z.8.3.3");

                    b.Property<decimal?>("Z.8.2.134")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int?>("Z.8.2.150")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("Z.8.2.33")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("Z.8.2.138")
                        .HasColumnType("DECIMAL(18,2)");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.140")
                        .IsUnique();

                    b.HasIndex("Z.8.2.149");

                    b.HasIndex("Z.8.2.90");

                    b.HasIndex("Z.8.2.150");

                    b.ToTable("Z.8.1.29");
                });

            modelBuilder.Entity("Z.8.0.31", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.151")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.63")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.84")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.152")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<DateTime?>("Z.8.2.153")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.154")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.90")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.93")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Z.8.2.155")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.90");

                    b.HasIndex("Z.8.2.93");

                    b.HasIndex("Z.8.2.155", "Z.8.2.153");

                    b.ToTable("Z.8.1.30");
                });

            modelBuilder.Entity("Z.8.0.32", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.51")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.4")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Z.8.2.156")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.71")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.157")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.53")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("Z.8.2.158")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.74")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.159")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.77")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.156");

                    b.HasIndex("Z.8.2.71")
                        .IsUnique();

                    b.HasIndex("Z.8.2.159");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.31");
                });

            modelBuilder.Entity("Z.8.0.33", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.51")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.1")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<string>("Z.8.2.160")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.161")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.28")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.28");

                    b.ToTable("Z.8.1.32");
                });

            modelBuilder.Entity("Z.8.0.34", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.80")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT")
                        .HasDefaultValue("Z.8.2.81");

                    b.Property<decimal>("Z.8.2.82")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.90")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.92")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.93")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.28")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.94")
                        .HasColumnType("Z.8.3.3");

                    b.Property<decimal>("Z.8.2.162")
                        .HasColumnType("Z.8.3.3");

                    b.Property<decimal>("Z.8.2.77")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<decimal>("Z.8.2.163")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<string>("Z.8.2.95")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.98")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.99")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.90");

                    b.HasIndex("Z.8.2.92");

                    b.HasIndex("Z.8.2.93");

                    b.HasIndex("Z.8.2.28");

                    b.ToTable("Z.8.1.33");
                });

            modelBuilder.Entity("Z.8.0.35", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int?>("CategoryId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.164")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.34")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.16")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.79")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.165")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.166")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.90")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.134")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<int?>("Z.8.2.167")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.138")
                        .HasColumnType("DECIMAL(18,2)");

                    b.HasKey("Id");

                    b.HasIndex("CategoryId");

                    b.HasIndex("Z.8.2.34");

                    b.HasIndex("Z.8.2.90");

                    b.ToTable("Z.8.1.34");
                });

            modelBuilder.Entity("Z.8.0.36", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.168")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.169")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.37")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.169")
                        .IsUnique();

                    b.ToTable("Z.8.1.35");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Sizes.SizeGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.144")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Z.5.2.2");
                });

            modelBuilder.Entity("Z.8.0.37", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.34")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.103")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsActive")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.170")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.171")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.172")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.173")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.174")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.175")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Z.8.1.36");
                });

            modelBuilder.Entity("Z.8.0.38", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("CategoryId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.106")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.176")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.176", "CategoryId")
                        .IsUnique();

                    b.ToTable("Z.8.1.37");
                });

            modelBuilder.Entity("Z.8.0.39", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.177")
                        .HasColumnType("Z.8.3.3");

                    b.Property<decimal>("Z.8.2.178")
                        .HasColumnType("Z.8.3.3");

                    b.Property<DateTime>("Z.8.2.3")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Z.8.2.179")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.90")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.92")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.93")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.94")
                        .HasColumnType("Z.8.3.3");

                    b.Property<string>("Z.8.2.29")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.133")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.31")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.3");

                    b.HasIndex("Z.8.2.90");

                    b.HasIndex("Z.8.2.93");

                    b.HasIndex("Z.8.2.31");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.38");
                });

            modelBuilder.Entity("Z.8.0.40", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.38")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.39")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.40")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.180")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.181")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.182")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.183")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.184")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.185")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.41")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.42")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.43")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.44")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.4")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.45")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.46")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.47")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Z.8.2.48")
                        .HasColumnType("DECIMAL(18,2)");

                    b.HasKey("Id");

                    b.HasIndex("Name");

                    b.ToTable("Z.8.1.39");
                });

            modelBuilder.Entity("Z.8.0.41", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.1")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<DateTime>("Z.8.2.3")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.50")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.29")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.159")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.3");

                    b.HasIndex("Z.8.2.159");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.40");
                });

            modelBuilder.Entity("Z.8.0.42", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.51")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Z.8.2.1")
                        .HasColumnType("DECIMAL(18,2)");

                    b.Property<bool>("Z.8.2.50")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.4")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Z.8.2.52")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.53")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.159")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.52");

                    b.HasIndex("Z.8.2.159");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.41");
                });

            modelBuilder.Entity("Z.8.0.43", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.186")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.4")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Z.8.2.187")
                        .HasColumnType("TEXT");

                    b.Property<int>("Z.8.2.5")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.5");

                    b.ToTable("Z.8.1.42");
                });

            modelBuilder.Entity("Z.8.0.44", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.188")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Z.8.2.17")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Z.8.2.189")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Z.8.2.190")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Z.8.2.191")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.192")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.193")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.45")
                        .HasColumnType("TEXT");

                    b.Property<string>("Z.8.2.194")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Z.8.2.188")
                        .IsUnique();

                    b.ToTable("Z.8.1.43");
                });

            modelBuilder.Entity("Z.8.0.1", b =>
                {
                    b.HasOne("Z.8.0.12", "Z.8.2.168")
                        .WithMany()
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany()
                        .HasForeignKey("Z.8.2.5")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Z.8.2.168");

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.4", b =>
                {
                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany("Z.8.1.4")
                        .HasForeignKey("Z.8.2.5")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.5", b =>
                {
                    b.HasOne("Z.8.0.4", "Z.8.2.196")
                        .WithMany("Z.8.2.197")
                        .HasForeignKey("Z.8.2.24")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("Z.8.0.10", "Z.8.2.198")
                        .WithMany()
                        .HasForeignKey("Z.8.2.25");

                    b.HasOne("Z.8.0.14", "Z.8.2.199")
                        .WithMany()
                        .HasForeignKey("Z.8.2.26");

                    b.HasOne("Z.8.0.32", "Z.8.2.200")
                        .WithMany()
                        .HasForeignKey("Z.8.2.28")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("Z.8.0.42", "Z.8.2.201")
                        .WithMany()
                        .HasForeignKey("Z.8.2.30")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("Z.8.2.196");

                    b.Navigation("Z.8.2.198");

                    b.Navigation("Z.8.2.199");

                    b.Navigation("Z.8.2.200");

                    b.Navigation("Z.8.2.201");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Categories.Category", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Categories.Category", "Z.8.2.202")
                        .WithMany("Z.8.2.203")
                        .HasForeignKey("Z.8.2.32")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("Z.8.2.202");
                });

            modelBuilder.Entity("Z.8.0.6", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Categories.Category", null)
                        .WithMany()
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("JalneVik.Core.Entities.Sizes.SizeGroup", null)
                        .WithMany()
                        .HasForeignKey("SizeGroupId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Z.8.0.9", b =>
                {
                    b.HasOne("Z.8.0.8", "Z.8.2.204")
                        .WithMany("Z.8.1.8")
                        .HasForeignKey("Z.8.2.49")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany()
                        .HasForeignKey("Z.8.2.5")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Z.8.2.204");

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.10", b =>
                {
                    b.HasOne("Z.8.0.8", "Z.8.2.204")
                        .WithMany("Z.8.1.9")
                        .HasForeignKey("Z.8.2.49")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.14", "Z.8.2.199")
                        .WithMany()
                        .HasForeignKey("Z.8.2.26");

                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany()
                        .HasForeignKey("Z.8.2.5")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Z.8.2.204");

                    b.Navigation("Z.8.2.199");

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.11", b =>
                {
                    b.HasOne("Z.8.0.13", null)
                        .WithMany("Z.8.2.205")
                        .HasForeignKey("Z.8.2.54")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Z.8.0.14", b =>
                {
                    b.HasOne("Z.8.0.8", "Z.8.2.204")
                        .WithMany("Z.8.1.13")
                        .HasForeignKey("Z.8.2.49")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany("Z.8.1.13")
                        .HasForeignKey("Z.8.2.5")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Z.8.2.204");

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.15", b =>
                {
                    b.HasOne("Z.8.0.14", null)
                        .WithMany("Z.8.2.206")
                        .HasForeignKey("Z.8.2.26")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Z.8.0.16", b =>
                {
                    b.HasOne("Z.8.0.14", "Z.8.2.199")
                        .WithMany("Z.8.2.207")
                        .HasForeignKey("Z.8.2.26")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.25", "Z.8.2.208")
                        .WithMany("Z.8.1.15")
                        .HasForeignKey("Z.8.2.90")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("Z.8.0.29", "Z.8.2.209")
                        .WithMany()
                        .HasForeignKey("Z.8.2.92");

                    b.HasOne("Z.8.0.30", "Z.8.2.210")
                        .WithMany()
                        .HasForeignKey("Z.8.2.93")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("Z.8.2.199");

                    b.Navigation("Z.8.2.208");

                    b.Navigation("Z.8.2.209");

                    b.Navigation("Z.8.2.210");
                });

            modelBuilder.Entity("Z.8.0.17", b =>
                {
                    b.HasOne("Z.8.0.14", "Z.8.2.199")
                        .WithMany("Z.8.2.211")
                        .HasForeignKey("Z.8.2.26")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.16", "Z.8.2.212")
                        .WithMany()
                        .HasForeignKey("Z.8.2.100")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany()
                        .HasForeignKey("Z.8.2.5")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Z.8.2.199");

                    b.Navigation("Z.8.2.212");

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.19", b =>
                {
                    b.HasOne("Z.8.0.18", null)
                        .WithMany("Z.8.2.213")
                        .HasForeignKey("Z.8.2.107")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Z.8.0.20", b =>
                {
                    b.HasOne("Z.8.0.8", "Z.8.2.204")
                        .WithMany()
                        .HasForeignKey("Z.8.2.49")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.14", "Z.8.2.199")
                        .WithMany()
                        .HasForeignKey("Z.8.2.26")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Z.8.2.204");

                    b.Navigation("Z.8.2.199");
                });

            modelBuilder.Entity("Z.8.0.22", b =>
                {
                    b.HasOne("Z.8.0.25", "Z.8.2.208")
                        .WithMany("Z.8.2.214")
                        .HasForeignKey("Z.8.2.90")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Z.8.2.208");
                });

            modelBuilder.Entity("Z.8.0.25", b =>
                {
                    b.HasOne("Z.8.0.3", null)
                        .WithMany()
                        .HasForeignKey("Z.8.2.123")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("JalneVik.Core.Entities.Categories.Category", "Z.8.2.168")
                        .WithMany("Z.8.1.24")
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("Z.8.2.168");
                });

            modelBuilder.Entity("Z.8.0.26", b =>
                {
                    b.HasOne("Z.8.0.25", "Z.8.2.208")
                        .WithMany("Z.8.2.215")
                        .HasForeignKey("Z.8.2.90")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.29", "Z.8.2.209")
                        .WithMany()
                        .HasForeignKey("Z.8.2.92");

                    b.Navigation("Z.8.2.208");

                    b.Navigation("Z.8.2.209");
                });

            modelBuilder.Entity("Z.8.0.28", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Sizes.SizeGroup", null)
                        .WithMany("Z.8.2.216")
                        .HasForeignKey("SizeGroupId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Z.8.0.29", b =>
                {
                    b.HasOne("Z.8.0.25", "Z.8.2.208")
                        .WithMany("Z.8.2.217")
                        .HasForeignKey("Z.8.2.90")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Z.8.2.208");
                });

            modelBuilder.Entity("Z.8.0.30", b =>
                {
                    b.HasOne("Z.8.0.27", "Z.8.2.164")
                        .WithMany()
                        .HasForeignKey("Z.8.2.149")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("Z.8.0.25", "Z.8.2.208")
                        .WithMany("Z.8.2.218")
                        .HasForeignKey("Z.8.2.90")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.28", "Z.8.2.219")
                        .WithMany()
                        .HasForeignKey("Z.8.2.150")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("Z.8.2.164");

                    b.Navigation("Z.8.2.208");

                    b.Navigation("Z.8.2.219");
                });

            modelBuilder.Entity("Z.8.0.31", b =>
                {
                    b.HasOne("Z.8.0.25", "Z.8.2.208")
                        .WithMany("Z.8.1.30")
                        .HasForeignKey("Z.8.2.90")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.30", null)
                        .WithMany()
                        .HasForeignKey("Z.8.2.93")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Z.8.2.208");
                });

            modelBuilder.Entity("Z.8.0.32", b =>
                {
                    b.HasOne("Z.8.0.40", "Z.8.2.220")
                        .WithMany("Z.8.1.31")
                        .HasForeignKey("Z.8.2.159")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany()
                        .HasForeignKey("Z.8.2.5")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Z.8.2.220");

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.33", b =>
                {
                    b.HasOne("Z.8.0.32", "Z.8.2.200")
                        .WithMany("Z.8.2.221")
                        .HasForeignKey("Z.8.2.28")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Z.8.2.200");
                });

            modelBuilder.Entity("Z.8.0.34", b =>
                {
                    b.HasOne("Z.8.0.25", "Z.8.2.208")
                        .WithMany()
                        .HasForeignKey("Z.8.2.90")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.29", "Z.8.2.209")
                        .WithMany()
                        .HasForeignKey("Z.8.2.92");

                    b.HasOne("Z.8.0.30", "Z.8.2.210")
                        .WithMany()
                        .HasForeignKey("Z.8.2.93")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("Z.8.0.32", "Z.8.2.200")
                        .WithMany("Z.8.2.207")
                        .HasForeignKey("Z.8.2.28")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Z.8.2.208");

                    b.Navigation("Z.8.2.209");

                    b.Navigation("Z.8.2.210");

                    b.Navigation("Z.8.2.200");
                });

            modelBuilder.Entity("Z.8.0.35", b =>
                {
                    b.HasOne("JalneVik.Core.Entities.Categories.Category", "Z.8.2.168")
                        .WithMany()
                        .HasForeignKey("CategoryId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("Z.8.0.25", "Z.8.2.208")
                        .WithMany()
                        .HasForeignKey("Z.8.2.90")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation("Z.8.2.168");

                    b.Navigation("Z.8.2.208");
                });

            modelBuilder.Entity("Z.8.0.38", b =>
                {
                    b.HasOne("Z.8.0.37", null)
                        .WithMany("Z.8.2.207")
                        .HasForeignKey("Z.8.2.176")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Z.8.0.39", b =>
                {
                    b.HasOne("Z.8.0.25", "Z.8.2.208")
                        .WithMany("Z.8.1.38")
                        .HasForeignKey("Z.8.2.90")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.30", null)
                        .WithMany()
                        .HasForeignKey("Z.8.2.93")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany("Z.8.1.38")
                        .HasForeignKey("Z.8.2.5");

                    b.Navigation("Z.8.2.208");

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.41", b =>
                {
                    b.HasOne("Z.8.0.40", "Z.8.2.220")
                        .WithMany("Z.8.1.40")
                        .HasForeignKey("Z.8.2.159")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany()
                        .HasForeignKey("Z.8.2.5")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Z.8.2.220");

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.42", b =>
                {
                    b.HasOne("Z.8.0.40", "Z.8.2.220")
                        .WithMany("Z.8.1.41")
                        .HasForeignKey("Z.8.2.159")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany()
                        .HasForeignKey("Z.8.2.5")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Z.8.2.220");

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.43", b =>
                {
                    b.HasOne("Z.8.0.44", "Z.8.2.195")
                        .WithMany()
                        .HasForeignKey("Z.8.2.5")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Z.8.2.195");
                });

            modelBuilder.Entity("Z.8.0.4", b =>
                {
                    b.Navigation("Z.8.2.197");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Categories.Category", b =>
                {
                    b.Navigation("Z.8.2.203");

                    b.Navigation("Z.8.1.24");
                });

            modelBuilder.Entity("Z.8.0.8", b =>
                {
                    b.Navigation("Z.8.1.8");

                    b.Navigation("Z.8.1.9");

                    b.Navigation("Z.8.1.13");
                });

            modelBuilder.Entity("Z.8.0.13", b =>
                {
                    b.Navigation("Z.8.2.205");
                });

            modelBuilder.Entity("Z.8.0.14", b =>
                {
                    b.Navigation("Z.8.2.206");

                    b.Navigation("Z.8.2.207");

                    b.Navigation("Z.8.2.211");
                });

            modelBuilder.Entity("Z.8.0.18", b =>
                {
                    b.Navigation("Z.8.2.213");
                });

            modelBuilder.Entity("Z.8.0.25", b =>
                {
                    b.Navigation("Z.8.2.215");

                    b.Navigation("Z.8.1.15");

                    b.Navigation("Z.8.2.214");

                    b.Navigation("Z.8.1.30");

                    b.Navigation("Z.8.1.38");

                    b.Navigation("Z.8.2.217");

                    b.Navigation("Z.8.2.218");
                });

            modelBuilder.Entity("Z.8.0.32", b =>
                {
                    b.Navigation("Z.8.2.221");

                    b.Navigation("Z.8.2.207");
                });

            modelBuilder.Entity("JalneVik.Core.Entities.Sizes.SizeGroup", b =>
                {
                    b.Navigation("Z.8.2.216");
                });

            modelBuilder.Entity("Z.8.0.37", b =>
                {
                    b.Navigation("Z.8.2.207");
                });

            modelBuilder.Entity("Z.8.0.40", b =>
                {
                    b.Navigation("Z.8.1.31");

                    b.Navigation("Z.8.1.40");

                    b.Navigation("Z.8.1.41");
                });

            modelBuilder.Entity("Z.8.0.44", b =>
                {
                    b.Navigation("Z.8.1.4");

                    b.Navigation("Z.8.1.13");

                    b.Navigation("Z.8.1.38");
                });
#pragma warning restore 612, 618
        }
    }
}
