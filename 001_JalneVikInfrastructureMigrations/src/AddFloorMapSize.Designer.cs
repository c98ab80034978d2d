using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261017123743_AddFloorMapSize")]
    public class AddFloorMapSize : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<double>(
                name: "MapWidth",
                table: "Floor",
                type: "REAL",
                nullable: true);

            migrationBuilder.AddColumn<double>(
                name: "MapHeight",
                table: "Floor",
                type: "REAL",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "MapWidth",
                table: "Floor");

            migrationBuilder.DropColumn(
                name: "MapHeight",
                table: "Floor");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "9.0.9");

            modelBuilder.Entity(ha.jf.ed(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());

                    b.Property<int?>(ha.jf.ea())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.eb())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.ea());

                    b.HasIndex(ha.jf.eb());

                    b.HasIndex(ha.jf.cr());

                    b.HasIndex(ha.jf.Eq());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.Ez());
                });

            modelBuilder.Entity(ha.jf.du(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.dq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.gd())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dr())
                        .HasMaxLength(50)
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.ds())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.gE())
                        .HasMaxLength(50)
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.ge())
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.gF())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.gf())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.dt())
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.dO())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.dq());

                    b.HasIndex(ha.jf.dr());

                    b.HasIndex(ha.jf.ds());

                    b.HasIndex(ha.jf.dt());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.dp());
                });

            modelBuilder.Entity(ha.jf.Dm(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal?>(ha.jf.fP())
                        .HasColumnType(ha.jf.dd());

                    b.Property<DateTime?>(ha.jf.fp())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.fQ())
                        .HasColumnType(ha.jf.dd());

                    b.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.cF())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.fq())
                        .HasColumnType(ha.jf.dd());

                    b.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal?>(ha.jf.fR())
                        .HasColumnType(ha.jf.dd());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cF());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.cA());
                });

            modelBuilder.Entity(ha.jf.dA(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());

                    b.Property<int?>(ha.jf.DZ())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.EL())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int?>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int?>(ha.jf.El())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int?>(ha.jf.DB())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.fy())
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.dL())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.Di())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cG())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dO())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.DZ());

                    b.HasIndex(ha.jf.cr());

                    b.HasIndex(ha.jf.EL());

                    b.HasIndex(ha.jf.cK());

                    b.HasIndex(ha.jf.DB());

                    b.HasIndex(ha.jf.dL());

                    b.ToTable(ha.jf.DY());
                });

            modelBuilder.Entity(ha.jf.eJ(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.ej())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.eI())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime?>(ha.jf.fs())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.Eq());

                    b.HasIndex(ha.jf.cH());

                    b.HasIndex(ha.jf.eI());

                    b.ToTable(ha.jf.ef());
                });

            modelBuilder.Entity(ha.jf.eX(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.Df())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.gv())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.gW())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.Gi())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.ToTable(ha.jf.ew());
                });

            modelBuilder.Entity(ha.jf.DN(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.ES())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.fr())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Es())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dz())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.EA())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.ET())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Et())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.cI())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dZ())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.EU())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.dD())
                        .HasColumnType(ha.jf.dd());

                    b.Property<DateTime?>(ha.jf.fs())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cH());

                    b.HasIndex(ha.jf.cI());

                    b.ToTable(ha.jf.Cv());
                });

            modelBuilder.Entity(ha.jf.eP(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());

                    b.Property<int>(ha.jf.cJ())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.dn())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.fy())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cJ());

                    b.HasIndex(ha.jf.cr());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.eL());
                });

            modelBuilder.Entity(ha.jf.Dn(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.dV())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());

                    b.Property<int>(ha.jf.cJ())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int?>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.dn())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.cL())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.dv())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cJ());

                    b.HasIndex(ha.jf.cK());

                    b.HasIndex(ha.jf.cL());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.cc());
                });

            modelBuilder.Entity(ha.jf.FH(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.Fg())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType(ha.jf.da());

                    b.Property<double>(ha.jf.HF())
                        .HasColumnType("REAL");

                    b.Property<double>(ha.jf.Hf())
                        .HasColumnType("REAL");

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.Fg());

                    b.ToTable(ha.jf.Ff());
                });

            modelBuilder.Entity(ha.jf.eE(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.Eq());

                    b.HasIndex(ha.jf.cH());

                    b.ToTable(ha.jf.EZ());
                });

            modelBuilder.Entity(ha.jf.Fh(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.Df())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<double?>("MapWidth")
                        .HasColumnType("REAL");

                    b.Property<double?>("MapHeight")
                        .HasColumnType("REAL");

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.ToTable("Floor");
                });

            modelBuilder.Entity(ha.jf.DO(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.dV())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.cJ())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime?>(ha.jf.EV())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Ev())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.ft())
                        .HasColumnType(ha.jf.dd());

                    b.Property<decimal>(ha.jf.fU())
                        .HasColumnType(ha.jf.fC());

                    b.Property<int>(ha.jf.dB())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.es())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.eT())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.ev())
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.eW())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cs())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.fu())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.dK())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.DD())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.et())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.dv())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.fV())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.ct())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fv())
                        .HasColumnType(ha.jf.dd());

                    b.Property<string>(ha.jf.eU())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.fW())
                        .HasColumnType(ha.jf.dd());

                    b.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cJ());

                    b.HasIndex(ha.jf.cr());

                    b.HasIndex(ha.jf.cs())
                        .IsUnique();

                    b.HasIndex(ha.jf.ct());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.ca());
                });

            modelBuilder.Entity(ha.jf.ey(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.gx())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.Gg())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.gW())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cK());

                    b.ToTable(ha.jf.ex());
                });

            modelBuilder.Entity(ha.jf.Do(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.EQ())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.da())
                        .HasDefaultValue(ha.jf.Eu());

                    b.Property<decimal>(ha.jf.Ed())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.dk())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.db())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.FO())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.FN())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.FM())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.et())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.dc())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.fw())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.fX())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.cO())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.Fu());

                    b.Property<decimal>(ha.jf.fW())
                        .HasColumnType(ha.jf.dd());

                    b.Property<string>(ha.jf.EE())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.fY())
                        .HasColumnType(ha.jf.dd());

                    b.Property<int>(ha.jf.DW())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cK());

                    b.HasIndex(ha.jf.cN());

                    b.HasIndex(ha.jf.cO());

                    b.ToTable(ha.jf.cD());
                });

            modelBuilder.Entity(ha.jf.DP(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());

                    b.Property<int>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cp())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.Fu());

                    b.Property<string>(ha.jf.fy())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.fZ())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cK());

                    b.HasIndex(ha.jf.cp());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.cE());
                });

            modelBuilder.Entity(ha.jf.FL(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.Fm())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.Df())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.HA())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.HI())
                        .HasPrecision(18, 2)
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Hi())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.ToTable(ha.jf.FJ());
                });

            modelBuilder.Entity(ha.jf.Fl(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.ea())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.HC())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.Fk())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.Fk(), ha.jf.ea())
                        .IsUnique();

                    b.ToTable(ha.jf.Fj());
                });

            modelBuilder.Entity(ha.jf.dJ(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cJ())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.GZ())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.Gz())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cK())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.gA())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cJ());

                    b.HasIndex(ha.jf.cK());

                    b.ToTable(ha.jf.dH());
                });

            modelBuilder.Entity(ha.jf.dj(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.ft())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.fU())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.ga())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.gB())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.gb())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.gC())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fs())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.ToTable(ha.jf.dh());
                });

            modelBuilder.Entity(ha.jf.EJ(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.gj())
                        .HasColumnType(ha.jf.dd());

                    b.Property<DateTime>(ha.jf.cF())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.gK())
                        .HasColumnType(ha.jf.dd());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cF());

                    b.HasIndex(ha.jf.cN());

                    b.ToTable(ha.jf.Eh());
                });

            modelBuilder.Entity(ha.jf.Fe(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.HD())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.FE())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.FE());

                    b.ToTable(ha.jf.FD());
                });

            modelBuilder.Entity(ha.jf.Ew(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.gM())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.gd())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.gm())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.gN())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.fX())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.gn())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.fv())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.dt())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.fY())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.ToTable(ha.jf.EW());
                });

            modelBuilder.Entity(ha.jf.Dp(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.EQ())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.da())
                        .HasDefaultValue(ha.jf.Eu());

                    b.Property<int?>(ha.jf.ea())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.ej())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.EH())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.EP())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.fz())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.er())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.Ep())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.GA())
                        .HasColumnType(ha.jf.Fu());

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal?>(ha.jf.Ga())
                        .HasColumnType(ha.jf.FV());

                    b.Property<decimal>(ha.jf.Ee())
                        .HasColumnType(ha.jf.dd());

                    b.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.Fu());

                    b.Property<string>(ha.jf.EY())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.Ek())
                        .HasColumnType(ha.jf.dd());

                    b.Property<bool>(ha.jf.eS())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime?>(ha.jf.eV())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime?>(ha.jf.fs())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal?>(ha.jf.GB())
                        .HasColumnType(ha.jf.dd());

                    b.Property<decimal?>(ha.jf.EK())
                        .HasColumnType(ha.jf.dd());

                    b.Property<decimal?>(ha.jf.Ej())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.ea());

                    b.HasIndex(ha.jf.cw());

                    b.HasIndex(ha.jf.Eq());

                    b.HasIndex(ha.jf.cH());

                    b.HasIndex(ha.jf.EY());

                    b.ToTable(ha.jf.CW());
                });

            modelBuilder.Entity(ha.jf.DQ(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cV())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.Gb())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.GC())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int?>(ha.jf.cO())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cV())
                        .IsUnique();

                    b.HasIndex(ha.jf.cN());

                    b.HasIndex(ha.jf.cO());

                    b.ToTable(ha.jf.Cy());
                });

            modelBuilder.Entity(ha.jf.Dq(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cV())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.Ed())
                        .HasColumnType(ha.jf.FV());

                    b.Property<decimal>(ha.jf.EO())
                        .HasColumnType(ha.jf.dd());

                    b.Property<bool>(ha.jf.Gc())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.EP())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.Ep())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.Ee())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal?>(ha.jf.Ek())
                        .HasColumnType(ha.jf.dd());

                    b.Property<string>(ha.jf.EE())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.GD())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Gd())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal?>(ha.jf.EK())
                        .HasColumnType(ha.jf.dd());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.Eq());

                    b.HasIndex(ha.jf.cN());

                    b.ToTable(ha.jf.CZ());
                });

            modelBuilder.Entity(ha.jf.DR(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.dC())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.dB())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.db())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.GE())
                        .HasColumnType(ha.jf.dd());

                    b.Property<DateTime?>(ha.jf.cz())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.eR())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.cZ())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cN());

                    b.HasIndex(ha.jf.cZ(), ha.jf.cz());

                    b.ToTable(ha.jf.Cz());
                });

            modelBuilder.Entity(ha.jf.Dr(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.dV())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.DC())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.DD())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.dE())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.dv())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime?>(ha.jf.Ge())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.ct())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.DE())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fW())
                        .HasColumnType(ha.jf.dd());

                    b.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.DC());

                    b.HasIndex(ha.jf.DD())
                        .IsUnique();

                    b.HasIndex(ha.jf.DE());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.cB());
                });

            modelBuilder.Entity(ha.jf.Eb(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.dV())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());

                    b.Property<string>(ha.jf.gH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.gh())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.DB())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.DB());

                    b.ToTable(ha.jf.Ea());
                });

            modelBuilder.Entity(ha.jf.DS(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.EQ())
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.da())
                        .HasDefaultValue(ha.jf.Eu());

                    b.Property<decimal>(ha.jf.Ed())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int?>(ha.jf.cO())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.DB())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.Fu());

                    b.Property<decimal>(ha.jf.GF())
                        .HasColumnType(ha.jf.Fu());

                    b.Property<decimal>(ha.jf.fW())
                        .HasColumnType(ha.jf.dd());

                    b.Property<decimal>(ha.jf.Gf())
                        .HasColumnType(ha.jf.dd());

                    b.Property<string>(ha.jf.EE())
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cN());

                    b.HasIndex(ha.jf.cO());

                    b.HasIndex(ha.jf.DB());

                    b.ToTable(ha.jf.cd());
                });

            modelBuilder.Entity(ha.jf.Ds(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int?>(ha.jf.ea())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.GG())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.Df())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.ej())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.Gg())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.GH())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Gh())
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.Ek())
                        .HasColumnType(ha.jf.dd());

                    b.Property<int?>(ha.jf.eQ())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.EK())
                        .HasColumnType(ha.jf.dd());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.ea());

                    b.HasIndex(ha.jf.Df());

                    b.HasIndex(ha.jf.cN());

                    b.ToTable(ha.jf.Cw());
                });

            modelBuilder.Entity(ha.jf.DT(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.GI())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Dg())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Gi())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.Dg())
                        .IsUnique();

                    b.ToTable(ha.jf.CX());
                });

            modelBuilder.Entity(ha.jf.FB(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.Df())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.HA())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.Eq())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.Ha())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.Fn())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.HB())
                        .HasMaxLength(100)
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.Hb())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.FI())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.Fi())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.ToTable(ha.jf.eZ());
                });

            modelBuilder.Entity(ha.jf.Fb(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.ea())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.HC())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.Fa())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.Fa(), ha.jf.ea())
                        .IsUnique();

                    b.ToTable(ha.jf.ez());
                });

            modelBuilder.Entity(ha.jf.Dt(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.GJ())
                        .HasColumnType(ha.jf.Fu());

                    b.Property<decimal>(ha.jf.Gj())
                        .HasColumnType(ha.jf.Fu());

                    b.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());

                    b.Property<int?>(ha.jf.Eo())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cN())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int?>(ha.jf.cO())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fx())
                        .HasColumnType(ha.jf.Fu());

                    b.Property<string>(ha.jf.fy())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.EY())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.Di())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int?>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cr());

                    b.HasIndex(ha.jf.cN());

                    b.HasIndex(ha.jf.Di());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.cb());
                });

            modelBuilder.Entity(ha.jf.DU(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.ES())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.fr())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Es())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dW())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dw())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dX())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dx())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dY())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dy())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dz())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.EA())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.cH())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.ET())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Et())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.cI())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.dZ())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.EU())
                        .HasColumnType(ha.jf.da());

                    b.Property<decimal>(ha.jf.dD())
                        .HasColumnType(ha.jf.dd());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cH());

                    b.ToTable(ha.jf.Cx());
                });

            modelBuilder.Entity(ha.jf.ep(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());

                    b.Property<DateTime>(ha.jf.cr())
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.dn())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.fy())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.DE())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cr());

                    b.HasIndex(ha.jf.DE());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.el());
                });

            modelBuilder.Entity(ha.jf.dg(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.dV())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<decimal>(ha.jf.fT())
                        .HasColumnType(ha.jf.dd());

                    b.Property<bool>(ha.jf.dn())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.cL())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.dv())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.DE())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cL());

                    b.HasIndex(ha.jf.DE());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.de());
                });

            modelBuilder.Entity(ha.jf.Du(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.GK())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.eu())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime>(ha.jf.Gk())
                        .HasColumnType(ha.jf.da());

                    b.Property<int>(ha.jf.cG())
                        .HasColumnType(ha.jf.Dv());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.cG());

                    b.ToTable(ha.jf.cC());
                });

            modelBuilder.Entity(ha.jf.DV(), b =>
                {
                    b.Property<int>(ha.jf.Dx())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(ha.jf.Dv());

                    b.Property<DateTime>(ha.jf.fS())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Ex())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<bool>(ha.jf.cw())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<bool>(ha.jf.GL())
                        .HasColumnType(ha.jf.Dv());

                    b.Property<string>(ha.jf.Gl())
                        .HasColumnType(ha.jf.da());

                    b.Property<DateTime?>(ha.jf.GM())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.Gm())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.GN())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.cI())
                        .HasColumnType(ha.jf.da());

                    b.Property<string>(ha.jf.eq())
                        .IsRequired()
                        .HasColumnType(ha.jf.da());

                    b.HasKey(ha.jf.Dx());

                    b.HasIndex(ha.jf.Ex())
                        .IsUnique();

                    b.ToTable(ha.jf.CY());
                });

            modelBuilder.Entity(ha.jf.ed(), b =>
                {
                    b.HasOne(ha.jf.eE(), ha.jf.GI())
                        .WithMany()
                        .HasForeignKey(ha.jf.ea())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation(ha.jf.GI());

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Dm(), b =>
                {
                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany(ha.jf.cA())
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.dA(), b =>
                {
                    b.HasOne(ha.jf.Dm(), ha.jf.Gu())
                        .WithMany(ha.jf.GV())
                        .HasForeignKey(ha.jf.DZ())
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne(ha.jf.Dn(), ha.jf.gL())
                        .WithMany()
                        .HasForeignKey(ha.jf.EL());

                    b.HasOne(ha.jf.DO(), ha.jf.Go())
                        .WithMany()
                        .HasForeignKey(ha.jf.cK());

                    b.HasOne(ha.jf.Dr(), ha.jf.GT())
                        .WithMany()
                        .HasForeignKey(ha.jf.DB())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne(ha.jf.dg(), ha.jf.gc())
                        .WithMany()
                        .HasForeignKey(ha.jf.dL())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(ha.jf.Gu());

                    b.Navigation(ha.jf.gL());

                    b.Navigation(ha.jf.Go());

                    b.Navigation(ha.jf.GT());

                    b.Navigation(ha.jf.gc());
                });

            modelBuilder.Entity(ha.jf.eJ(), b =>
                {
                    b.HasOne(ha.jf.eJ(), ha.jf.gR())
                        .WithMany(ha.jf.gr())
                        .HasForeignKey(ha.jf.eI())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(ha.jf.gR());
                });

            modelBuilder.Entity(ha.jf.eP(), b =>
                {
                    b.HasOne(ha.jf.DN(), ha.jf.GO())
                        .WithMany(ha.jf.eL())
                        .HasForeignKey(ha.jf.cJ())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(ha.jf.GO());

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Dn(), b =>
                {
                    b.HasOne(ha.jf.DN(), ha.jf.GO())
                        .WithMany(ha.jf.cc())
                        .HasForeignKey(ha.jf.cJ())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.DO(), ha.jf.Go())
                        .WithMany()
                        .HasForeignKey(ha.jf.cK());

                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(ha.jf.GO());

                    b.Navigation(ha.jf.Go());

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.FH(), b =>
                {
                    b.HasOne(ha.jf.Fh(), null)
                        .WithMany(ha.jf.HG())
                        .HasForeignKey(ha.jf.Fg())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity(ha.jf.DO(), b =>
                {
                    b.HasOne(ha.jf.DN(), ha.jf.GO())
                        .WithMany(ha.jf.ca())
                        .HasForeignKey(ha.jf.cJ())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany(ha.jf.ca())
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(ha.jf.GO());

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.ey(), b =>
                {
                    b.HasOne(ha.jf.DO(), null)
                        .WithMany(ha.jf.gY())
                        .HasForeignKey(ha.jf.cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity(ha.jf.Do(), b =>
                {
                    b.HasOne(ha.jf.DO(), ha.jf.Go())
                        .WithMany(ha.jf.GP())
                        .HasForeignKey(ha.jf.cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.cD())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne(ha.jf.Dq(), ha.jf.GQ())
                        .WithMany()
                        .HasForeignKey(ha.jf.cO());

                    b.Navigation(ha.jf.Go());

                    b.Navigation(ha.jf.Gp());

                    b.Navigation(ha.jf.GQ());
                });

            modelBuilder.Entity(ha.jf.DP(), b =>
                {
                    b.HasOne(ha.jf.DO(), ha.jf.Go())
                        .WithMany(ha.jf.Gq())
                        .HasForeignKey(ha.jf.cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.Do(), ha.jf.GR())
                        .WithMany()
                        .HasForeignKey(ha.jf.cp())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(ha.jf.Go());

                    b.Navigation(ha.jf.GR());

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Fl(), b =>
                {
                    b.HasOne(ha.jf.FL(), null)
                        .WithMany(ha.jf.HJ())
                        .HasForeignKey(ha.jf.Fk())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity(ha.jf.dJ(), b =>
                {
                    b.HasOne(ha.jf.DN(), ha.jf.GO())
                        .WithMany()
                        .HasForeignKey(ha.jf.cJ())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.DO(), ha.jf.Go())
                        .WithMany()
                        .HasForeignKey(ha.jf.cK())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(ha.jf.GO());

                    b.Navigation(ha.jf.Go());
                });

            modelBuilder.Entity(ha.jf.EJ(), b =>
                {
                    b.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.gk())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(ha.jf.Gp());
                });

            modelBuilder.Entity(ha.jf.Dp(), b =>
                {
                    b.HasOne(ha.jf.eJ(), ha.jf.GI())
                        .WithMany(ha.jf.CW())
                        .HasForeignKey(ha.jf.ea())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(ha.jf.GI());
                });

            modelBuilder.Entity(ha.jf.DQ(), b =>
                {
                    b.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.Gr())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.Dq(), ha.jf.GQ())
                        .WithMany()
                        .HasForeignKey(ha.jf.cO());

                    b.Navigation(ha.jf.Gp());

                    b.Navigation(ha.jf.GQ());
                });

            modelBuilder.Entity(ha.jf.Dq(), b =>
                {
                    b.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.GS())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(ha.jf.Gp());
                });

            modelBuilder.Entity(ha.jf.DR(), b =>
                {
                    b.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.Cz())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(ha.jf.Gp());
                });

            modelBuilder.Entity(ha.jf.Dr(), b =>
                {
                    b.HasOne(ha.jf.DU(), ha.jf.Gs())
                        .WithMany(ha.jf.cB())
                        .HasForeignKey(ha.jf.DE())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(ha.jf.Gs());

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Eb(), b =>
                {
                    b.HasOne(ha.jf.Dr(), ha.jf.GT())
                        .WithMany(ha.jf.gI())
                        .HasForeignKey(ha.jf.DB())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(ha.jf.GT());
                });

            modelBuilder.Entity(ha.jf.DS(), b =>
                {
                    b.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany()
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.Dq(), ha.jf.GQ())
                        .WithMany()
                        .HasForeignKey(ha.jf.cO());

                    b.HasOne(ha.jf.Dr(), ha.jf.GT())
                        .WithMany(ha.jf.GP())
                        .HasForeignKey(ha.jf.DB())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation(ha.jf.Gp());

                    b.Navigation(ha.jf.GQ());

                    b.Navigation(ha.jf.GT());
                });

            modelBuilder.Entity(ha.jf.Ds(), b =>
                {
                    b.HasOne(ha.jf.eJ(), ha.jf.GI())
                        .WithMany()
                        .HasForeignKey(ha.jf.ea())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany()
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(ha.jf.GI());

                    b.Navigation(ha.jf.Gp());
                });

            modelBuilder.Entity(ha.jf.Fb(), b =>
                {
                    b.HasOne(ha.jf.FB(), null)
                        .WithMany(ha.jf.GP())
                        .HasForeignKey(ha.jf.Fa())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity(ha.jf.Dt(), b =>
                {
                    b.HasOne(ha.jf.Dp(), ha.jf.Gp())
                        .WithMany(ha.jf.cb())
                        .HasForeignKey(ha.jf.cN())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany(ha.jf.cb())
                        .HasForeignKey(ha.jf.cG());

                    b.Navigation(ha.jf.Gp());

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.ep(), b =>
                {
                    b.HasOne(ha.jf.DU(), ha.jf.Gs())
                        .WithMany(ha.jf.el())
                        .HasForeignKey(ha.jf.DE())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(ha.jf.Gs());

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.dg(), b =>
                {
                    b.HasOne(ha.jf.DU(), ha.jf.Gs())
                        .WithMany(ha.jf.de())
                        .HasForeignKey(ha.jf.DE())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(ha.jf.Gs());

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Du(), b =>
                {
                    b.HasOne(ha.jf.DV(), ha.jf.Gn())
                        .WithMany()
                        .HasForeignKey(ha.jf.cG())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(ha.jf.Gn());
                });

            modelBuilder.Entity(ha.jf.Dm(), b =>
                {
                    b.Navigation(ha.jf.GV());
                });

            modelBuilder.Entity(ha.jf.eJ(), b =>
                {
                    b.Navigation(ha.jf.gr());

                    b.Navigation(ha.jf.CW());
                });

            modelBuilder.Entity(ha.jf.DN(), b =>
                {
                    b.Navigation(ha.jf.eL());

                    b.Navigation(ha.jf.cc());

                    b.Navigation(ha.jf.ca());
                });

            modelBuilder.Entity(ha.jf.Fh(), b =>
                {
                    b.Navigation(ha.jf.HG());
                });

            modelBuilder.Entity(ha.jf.DO(), b =>
                {
                    b.Navigation(ha.jf.gY());

                    b.Navigation(ha.jf.GP());

                    b.Navigation(ha.jf.Gq());
                });

            modelBuilder.Entity(ha.jf.FL(), b =>
                {
                    b.Navigation(ha.jf.HJ());
                });

            modelBuilder.Entity(ha.jf.Dp(), b =>
                {
                    b.Navigation(ha.jf.Gr());

                    b.Navigation(ha.jf.cD());

                    b.Navigation(ha.jf.gk());

                    b.Navigation(ha.jf.Cz());

                    b.Navigation(ha.jf.cb());

                    b.Navigation(ha.jf.GS());
                });

            modelBuilder.Entity(ha.jf.Dr(), b =>
                {
                    b.Navigation(ha.jf.gI());

                    b.Navigation(ha.jf.GP());
                });

            modelBuilder.Entity(ha.jf.FB(), b =>
                {
                    b.Navigation(ha.jf.GP());
                });

            modelBuilder.Entity(ha.jf.DU(), b =>
                {
                    b.Navigation(ha.jf.cB());

                    b.Navigation(ha.jf.el());

                    b.Navigation(ha.jf.de());
                });

            modelBuilder.Entity(ha.jf.DV(), b =>
                {
                    b.Navigation(ha.jf.cA());

                    b.Navigation(ha.jf.ca());

                    b.Navigation(ha.jf.cb());
                });
#pragma warning restore 612, 618
        }
    }
}
