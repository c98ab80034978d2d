using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20260503191952_InitialMigration")]
    partial class InitialMigration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "8.0.0");

            modelBuilder.Entity("JalneVik.Core.Models.Log", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    b.Property<string>("exception")
                        .HasColumnType("text");

                    b.Property<string>("level")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("message")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("source")
                        .HasColumnType("text");

                    b.Property<DateTime>("timestamp")
                        .HasColumnType("datetime");

                    b.HasKey("Id");

                    b.ToTable("logs");
                });

            modelBuilder.Entity("JalneVik.Core.Models.ТащутВыдача", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    b.Property<string>("Комментарий")
                        .HasColumnType("text");

                    b.Property<int>("КоличествоВыдано")
                        .HasColumnType("integer");

                    b.Property<DateTime>("ДатаВыдачи")
                        .HasColumnType("datetime");

                    b.Property<bool>("Исправленный")
                        .HasColumnType("INTEGER");

                    b.Property<int>("НомерВыдачи")
                        .HasColumnType("integer");

                    b.Property<int>("СотрудникОтдавшийId")
                        .HasColumnType("integer");

                    b.Property<int>("ТащутийId")
                        .HasColumnType("integer");

                    b.Property<bool>("Черновик")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("СотрудникОтдавшийId");

                    b.HasIndex("ТащутийId");

                    b.ToTable("тащутивыдавали");
                });
#pragma warning restore 612, 618
        }
    }
}
