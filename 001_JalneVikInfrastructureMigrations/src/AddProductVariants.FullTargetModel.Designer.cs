using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261020110628_AddProductVariants")]
    public partial class AddProductVariants : Migration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity("JalneVik.Core.Models.Invoice", b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<int?>(lc.ol.eP())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.IJ())
                        .HasColumnType(lc.ol.dP());
                    b.Property<int>(lc.ol.DU())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.eY())
                        .HasColumnType(lc.ol.dP());
                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.Ij())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.IK())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.Ik())
                        .HasColumnType(lc.ol.dP());
                    b.Property<int?>(lc.ol.Db())
                        .HasColumnType(lc.ol.dK());
                    b.Property<decimal>(lc.ol.EZ())
                        .HasColumnType(lc.ol.dS());
                    b.Property<int?>(lc.ol.Fe())
                        .HasColumnType(lc.ol.dK());
                    b.Property<decimal>(lc.ol.Ey())
                        .HasColumnType(lc.ol.dS());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.eP());

                    b.HasIndex(lc.ol.DU());

                    b.HasIndex(lc.ol.Db());

                    b.ToTable(lc.ol.cL());
                });

            modelBuilder.Entity(cn.gj(), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.IL())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.DV())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.Il())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.DV())
                        .IsUnique();

                    b.ToTable(lc.ol.cl());
                });

            modelBuilder.Entity("JalneVik.Core.Models.Customer", b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());
                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());
                    b.Property<bool>(lc.ol.eF())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(lc.ol.dP());
                    b.Property<int>(lc.ol.JN())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.ToTable(lc.ol.fg());
                });

            modelBuilder.Entity("JalneVik.Core.Models.Supplier", b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());
                    b.Property<int>(lc.ol.DU())
                        .HasColumnType(lc.ol.dK());
                    b.Property<bool>(lc.ol.Ja())
                        .HasColumnType(lc.ol.dK());
                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());
                    b.Property<bool>(lc.ol.eF())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType(lc.ol.dP());
                    b.Property<int>(lc.ol.JB())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.fC())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.Jb())
                        .HasMaxLength(100)
                        .HasColumnType(lc.ol.dP());
                    b.Property<int>(lc.ol.JC())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.Fw())
                        .HasColumnType(lc.ol.dP());
                    b.Property<bool>(lc.ol.FX())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.ToTable(lc.ol.Fn());
                });

            modelBuilder.Entity("JalneVik.Core.Models.SalesRep", b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<int>(lc.ol.eP())
                        .HasColumnType(lc.ol.dK());
                    b.Property<bool>(lc.ol.Jc())
                        .HasColumnType(lc.ol.dK());
                    b.Property<int>(lc.ol.FP())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.FP(), lc.ol.eP())
                        .IsUnique();

                    b.ToTable(lc.ol.FO());
                });

            modelBuilder.Entity("JalneVik.Core.Models.StockLevel", b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<decimal>(lc.ol.IM())
                        .HasColumnType(lc.ol.HZ());
                    b.Property<decimal>(lc.ol.Im())
                        .HasColumnType(lc.ol.HZ());
                    b.Property<DateTime>(lc.ol.DG())
                        .HasColumnType(lc.ol.dP());
                    b.Property<int?>(lc.ol.eD())
                        .HasColumnType(lc.ol.dK());
                    b.Property<int>(lc.ol.Db())
                        .HasColumnType(lc.ol.dK());
                    b.Property<int?>(lc.ol.Dc())
                        .HasColumnType(lc.ol.dK());
                    b.Property<int?>(lc.ol.fM())
                        .HasColumnType(lc.ol.dK());
                    b.Property<decimal>(lc.ol.Ib())
                        .HasColumnType(lc.ol.HZ());
                    b.Property<string>(lc.ol.IC())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.em())
                        .HasColumnType(lc.ol.dP());
                    b.Property<int>(lc.ol.DX())
                        .HasColumnType(lc.ol.dK());
                    b.Property<int?>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.DG());

                    b.HasIndex(lc.ol.Db());

                    b.HasIndex(lc.ol.fM());

                    b.HasIndex(lc.ol.DX());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.cQ());
                });

            modelBuilder.Entity("JalneVik.Core.Models.Supply", b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.eg())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.hW())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.eH())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.Ek())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.EL())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.El())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.EM())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.Em())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.EN())
                        .HasColumnType(lc.ol.dP());
                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.EO())
                        .HasColumnType(lc.ol.dP());
                    b.Property<int>(lc.ol.Eo())
                        .HasColumnType(lc.ol.dK());
                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.cv())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.eh())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.eI())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.cw())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.En())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.ei())
                        .HasColumnType(lc.ol.dP());
                    b.Property<decimal>(lc.ol.dr())
                        .HasColumnType(lc.ol.dS());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cv());

                    b.ToTable(lc.ol.cM());
                });

            modelBuilder.Entity("JalneVik.Core.Models.SupplyImport", b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<decimal>(lc.ol.hX())
                        .HasColumnType(lc.ol.dS());
                    b.Property<DateTime>(lc.ol.DG())
                        .HasColumnType(lc.ol.dP());
                    b.Property<bool>(lc.ol.EC())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.IC())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());
                    b.Property<int>(lc.ol.Ds())
                        .HasColumnType(lc.ol.dK());
                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.DG());

                    b.HasIndex(lc.ol.Ds());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.FA());
                });

            modelBuilder.Entity(k.z.w(-1429903355, -1429903378), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<bool>(lc.ol.Ej())
                        .HasColumnType(lc.ol.dK());
                    b.Property<decimal>(lc.ol.hX())
                        .HasColumnType(lc.ol.dS());
                    b.Property<bool>(lc.ol.EC())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());
                    b.Property<DateTime>(lc.ol.cz())
                        .HasColumnType(lc.ol.dP());
                    b.Property<int>(lc.ol.EK())
                        .HasColumnType(lc.ol.dK());
                    b.Property<int>(lc.ol.Ds())
                        .HasColumnType(lc.ol.dK());
                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cz());

                    b.HasIndex(lc.ol.Ds());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.dT());
                });

            modelBuilder.Entity(x.c(1955442472, 1955442451), b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.IN())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.FJ())
                        .HasColumnType(lc.ol.dP());
                    b.Property<DateTime>(lc.ol.In())
                        .HasColumnType(lc.ol.dP());
                    b.Property<int>(lc.ol.cu())
                        .HasColumnType(lc.ol.dK());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.cu());

                    b.ToTable(lc.ol.cq());
                });

            modelBuilder.Entity("JalneVik.Core.Models.User", b =>
                {
                    b.Property<int>(lc.ol.dM())
                        .ValueGeneratedOnAdd()
                        .HasColumnType(lc.ol.dK());
                    b.Property<DateTime>(lc.ol.Hl())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.eM())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());
                    b.Property<bool>(lc.ol.DL())
                        .HasColumnType(lc.ol.dK());
                    b.Property<bool>(lc.ol.Hk())
                        .HasColumnType(lc.ol.dK());
                    b.Property<string>(lc.ol.Hm())
                        .HasColumnType(lc.ol.dP());
                    b.Property<DateTime?>(lc.ol.IO())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.HM())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.HL())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.cw())
                        .HasColumnType(lc.ol.dP());
                    b.Property<string>(lc.ol.FF())
                        .IsRequired()
                        .HasColumnType(lc.ol.dP());

                    b.HasKey(lc.ol.dM());

                    b.HasIndex(lc.ol.eM())
                        .IsUnique();

                    b.ToTable(lc.ol.cm());
                });

            modelBuilder.Entity(o.x(-1001722421, -1001722448), b =>
                {
                    b.HasOne(lc.ol.es(), lc.ol.IL())
                        .WithMany()
                        .HasForeignKey(lc.ol.eP())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation(lc.ol.IL());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(ae.f(-357605801, -357605780), b =>
                {
                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany(lc.ol.co())
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(bo.cq(2110405043, 2110405003), b =>
                {
                    b.HasOne(lc.ol.dB(), lc.ol.Iv())
                        .WithMany(lc.ol.IW())
                        .HasForeignKey(lc.ol.dn())
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne(lc.ol.dC(), lc.ol.iM())
                        .WithMany()
                        .HasForeignKey(lc.ol.Ez());

                    b.HasOne(lc.ol.dc(), lc.ol.Ip())
                        .WithMany()
                        .HasForeignKey(lc.ol.cy());

                    b.HasOne(lc.ol.dG(), lc.ol.IU())
                        .WithMany()
                        .HasForeignKey(lc.ol.Dp())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne(lc.ol.dV(), lc.ol.id())
                        .WithMany()
                        .HasForeignKey(lc.ol.dz())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.Navigation(lc.ol.Iv());

                    b.Navigation(lc.ol.iM());

                    b.Navigation(lc.ol.Ip());

                    b.Navigation(lc.ol.IU());

                    b.Navigation(lc.ol.id());
                });

            modelBuilder.Entity(ag.p(-1505807224, -1505807217), b =>
                {
                    b.HasOne(lc.ol.ex(), lc.ol.iS())
                        .WithMany(lc.ol.@is())
                        .HasForeignKey(lc.ol.ew())
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne(lc.ol.fl(), null)
                        .WithMany()
                        .HasForeignKey(lc.ol.fF())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation(lc.ol.iS());
                });

            modelBuilder.Entity(bx.t(1439354316, 1439354272), b =>
                {
                    b.HasOne(lc.ol.db(), lc.ol.IP())
                        .WithMany(lc.ol.ez())
                        .HasForeignKey(lc.ol.cx())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.IP());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(v.oFvstf(273483464, 273483460), b =>
                {
                    b.HasOne(lc.ol.db(), lc.ol.IP())
                        .WithMany(lc.ol.cR())
                        .HasForeignKey(lc.ol.cx())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne(lc.ol.dc(), lc.ol.Ip())
                        .WithMany()
                        .HasForeignKey(lc.ol.cy());

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany()
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.IP());

                    b.Navigation(lc.ol.Ip());

                    b.Navigation(lc.ol.Io());
                });

            modelBuilder.Entity(q.M(1948512890, 1948512857), b =>
                {
                    b.HasOne(lc.ol.FW(), null)
                        .WithMany(lc.ol.Jg())
                        .HasForeignKey(lc.ol.FV())
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity(s.se(-807884462, -807884453), b =>
                {
                    b.HasOne(lc.ol.db(), lc.ol.IP())
                        .WithMany(lc.ol.cP())
                        .HasForeignKey(lc.ol.cx())
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne(lc.ol.dj(), lc.ol.Io())
                        .WithMany(lc.ol.cP())
                        .HasForeignKey(lc.ol.cu())
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation(lc.ol.IP());

                    b.Navigation(lc.ol.Io());
                });
        }
    }
}
