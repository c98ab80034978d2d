using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using JalneVik.Infrastructure.Data;
using ol = lc.ol;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20260413122112_AddRootStructuralLinks")]
    partial class AddRootStructuralLinks
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation(ol.dA(), ol.da());

            modelBuilder.Entity(ol.EJ(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<int>(ol.EF()).HasColumnType(ol.dK());
                    b.Property<string>(ol.ie()).HasColumnType(ol.dP());
                    b.Property<string>(ol.EG()).HasMaxLength(50).HasColumnType(ol.dP());
                    b.Property<string>(ol.EH()).IsRequired().HasMaxLength(100).HasColumnType(ol.dP());
                    b.Property<string>(ol.iF()).HasMaxLength(50).HasColumnType(ol.dP());
                    b.Property<string>(ol.@if()).HasMaxLength(100).HasColumnType(ol.dP());
                    b.Property<string>(ol.iG()).HasColumnType(ol.dP());
                    b.Property<string>(ol.FJ()).HasColumnType(ol.dP());
                    b.Property<string>(ol.ig()).HasColumnType(ol.dP());
                    b.Property<DateTime>(ol.EI()).HasColumnType(ol.dP());
                    b.Property<int?>(ol.cu()).HasColumnType(ol.dK());
                    b.Property<string>(ol.Ec()).IsRequired().HasMaxLength(100).HasColumnType(ol.dP());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.EF());
                    b.HasIndex(ol.EG());
                    b.HasIndex(ol.EH());
                    b.HasIndex(ol.EI());
                    b.HasIndex(ol.cu());
                    b.ToTable(ol.EE());
                });

            modelBuilder.Entity(ol.dB(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<decimal?>(ol.ht()).HasColumnType(ol.dS());
                    b.Property<DateTime?>(ol.hU()).HasColumnType(ol.dP());
                    b.Property<decimal>(ol.hu()).HasColumnType(ol.dS());
                    b.Property<string>(ol.FJ()).HasColumnType(ol.dP());
                    b.Property<DateTime>(ol.ct()).HasColumnType(ol.dP());
                    b.Property<decimal>(ol.hV()).HasColumnType(ol.dS());
                    b.Property<int>(ol.cu()).HasColumnType(ol.dK());
                    b.Property<decimal?>(ol.hv()).HasColumnType(ol.dS());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.ct());
                    b.HasIndex(ol.cu());
                    b.ToTable(ol.co());
                });

            modelBuilder.Entity(ol.@do(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<decimal>(ol.hX()).HasColumnType(ol.dS());
                    b.Property<int>(ol.dn()).HasColumnType(ol.dK());
                    b.Property<DateTime>(ol.DG()).HasColumnType(ol.dP());
                    b.Property<int?>(ol.Ez()).HasColumnType(ol.dK());
                    b.Property<int?>(ol.cy()).HasColumnType(ol.dK());
                    b.Property<int?>(ol.eA()).HasColumnType(ol.dK());
                    b.Property<int?>(ol.Dp()).HasColumnType(ol.dK());
                    b.Property<string>(ol.IC()).HasColumnType(ol.dP());
                    b.Property<int?>(ol.dz()).HasColumnType(ol.dK());
                    b.Property<int>(ol.DX()).HasColumnType(ol.dK());
                    b.Property<string>(ol.cu()).HasColumnType(ol.dP());
                    b.Property<string>(ol.Ec()).HasColumnType(ol.dP());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.dn());
                    b.HasIndex(ol.DG());
                    b.HasIndex(ol.Ez());
                    b.HasIndex(ol.cy());
                    b.HasIndex(ol.Dp());
                    b.HasIndex(ol.dz());
                    b.ToTable(ol.dm());
                });

            modelBuilder.Entity(ol.db(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<string>(ol.hW()).HasColumnType(ol.dP());
                    b.Property<DateTime>(ol.Hl()).HasColumnType(ol.dP());
                    b.Property<string>(ol.EO()).HasColumnType(ol.dP());
                    b.Property<int>(ol.Eo()).HasColumnType(ol.dK());
                    b.Property<bool>(ol.DL()).HasColumnType(ol.dK());
                    b.Property<string>(ol.cv()).IsRequired().HasColumnType(ol.dP());
                    b.Property<string>(ol.cw()).HasColumnType(ol.dP());
                    b.Property<string>(ol.En()).HasColumnType(ol.dP());
                    b.Property<decimal>(ol.dr()).HasColumnType(ol.dS());
                    b.Property<DateTime?>(ol.hw()).HasColumnType(ol.dP());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.cv());
                    b.HasIndex(ol.cw());
                    b.ToTable(ol.cK());
                });

            modelBuilder.Entity(ol.dC(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<bool>(ol.Ej()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.hX()).HasColumnType(ol.dS());
                    b.Property<int>(ol.cx()).HasColumnType(ol.dK());
                    b.Property<int?>(ol.cy()).HasColumnType(ol.dK());
                    b.Property<bool>(ol.EC()).HasColumnType(ol.dK());
                    b.Property<string>(ol.FJ()).HasColumnType(ol.dP());
                    b.Property<DateTime>(ol.cz()).HasColumnType(ol.dP());
                    b.Property<int>(ol.EK()).HasColumnType(ol.dK());
                    b.Property<int>(ol.cu()).HasColumnType(ol.dK());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.cx());
                    b.HasIndex(ol.cy());
                    b.HasIndex(ol.cz());
                    b.HasIndex(ol.cu());
                    b.ToTable(ol.cR());
                });

            modelBuilder.Entity(ol.dc(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<bool>(ol.Ej()).HasColumnType(ol.dK());
                    b.Property<DateTime>(ol.Hl()).HasColumnType(ol.dP());
                    b.Property<int?>(ol.cx()).HasColumnType(ol.dK());
                    b.Property<DateTime>(ol.DG()).HasColumnType(ol.dP());
                    b.Property<decimal>(ol.hx()).HasColumnType(ol.dS());
                    b.Property<decimal>(ol.hY()).HasColumnType(ol.hg());
                    b.Property<int>(ol.dp()).HasColumnType(ol.dK());
                    b.Property<string>(ol.DH()).IsRequired().HasColumnType(ol.dP());
                    b.Property<bool>(ol.hy()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.dy()).HasColumnType(ol.dP());
                    b.Property<string>(ol.FJ()).HasColumnType(ol.dP());
                    b.Property<int>(ol.EK()).HasColumnType(ol.dK());
                    b.Property<int>(ol.hZ()).HasColumnType(ol.dK());
                    b.Property<int>(ol.DI()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.hz()).HasColumnType(ol.dS());
                    b.Property<decimal>(ol.IA()).HasColumnType(ol.dS());
                    b.Property<int>(ol.cu()).HasColumnType(ol.dK());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.cx());
                    b.HasIndex(ol.DG());
                    b.HasIndex(ol.DH()).IsUnique();
                    b.HasIndex(ol.DI());
                    b.HasIndex(ol.cu());
                    b.ToTable(ol.cP());
                });

            modelBuilder.Entity(ol.dD(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<decimal>(ol.ES()).HasColumnType(ol.dP());
                    b.Property<decimal>(ol.dZ()).HasColumnType(ol.dP());
                    b.Property<decimal>(ol.dQ()).HasColumnType(ol.dP());
                    b.Property<int>(ol.cy()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.dR()).HasColumnType(ol.dP());
                    b.Property<int>(ol.Ia()).HasColumnType(ol.dK());
                    b.Property<int>(ol.Db()).HasColumnType(ol.dK());
                    b.Property<string>(ol.IB()).IsRequired().HasColumnType(ol.dP());
                    b.Property<int?>(ol.Dc()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.Ib()).HasColumnType(ol.HZ());
                    b.Property<decimal>(ol.IA()).HasColumnType(ol.dS());
                    b.Property<string>(ol.Es()).IsRequired().HasColumnType(ol.dP());
                    b.Property<decimal>(ol.gO()).HasColumnType(ol.dS());
                    b.Property<int>(ol.dk()).HasColumnType(ol.dK());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.cy());
                    b.HasIndex(ol.Db());
                    b.HasIndex(ol.Dc());
                    b.ToTable(ol.cr());
                });

            modelBuilder.Entity(ol.dd(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<decimal>(ol.hX()).HasColumnType(ol.dS());
                    b.Property<int>(ol.cy()).HasColumnType(ol.dK());
                    b.Property<int>(ol.DE()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.Ib()).HasColumnType(ol.HZ());
                    b.Property<string>(ol.IC()).HasColumnType(ol.dP());
                    b.Property<DateTime>(ol.Ic()).HasColumnType(ol.dP());
                    b.Property<int>(ol.cu()).HasColumnType(ol.dK());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.cy());
                    b.HasIndex(ol.DE());
                    b.HasIndex(ol.cu());
                    b.ToTable(ol.cs());
                });

            modelBuilder.Entity(ol.dx(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<int>(ol.cx()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.iA()).HasColumnType(ol.dP());
                    b.Property<int>(ol.ia()).HasColumnType(ol.dK());
                    b.Property<int>(ol.cy()).HasColumnType(ol.dK());
                    b.Property<DateTime>(ol.iB()).HasColumnType(ol.dP());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.cx());
                    b.HasIndex(ol.cy());
                    b.ToTable(ol.dv());
                });

            modelBuilder.Entity(ol.dY(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<decimal>(ol.hx()).HasColumnType(ol.dP());
                    b.Property<decimal>(ol.hY()).HasColumnType(ol.dP());
                    b.Property<bool>(ol.ib()).HasColumnType(ol.dK());
                    b.Property<bool>(ol.iC()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.ic()).HasColumnType(ol.dP());
                    b.Property<int>(ol.iD()).HasColumnType(ol.dK());
                    b.Property<DateTime>(ol.hw()).HasColumnType(ol.dP());
                    b.HasKey(ol.dM());
                    b.ToTable(ol.dW());
                });

            modelBuilder.Entity(ol.Ex(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<decimal>(ol.ik()).HasColumnType(ol.dS());
                    b.Property<DateTime>(ol.ct()).HasColumnType(ol.dP());
                    b.Property<int>(ol.Db()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.iL()).HasColumnType(ol.dS());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.ct());
                    b.HasIndex(ol.Db());
                    b.ToTable(ol.EW());
                });

            modelBuilder.Entity(ol.dE(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<DateTime>(ol.Hl()).HasColumnType(ol.dP());
                    b.Property<string>(ol.eY()).HasColumnType(ol.dP());
                    b.Property<bool>(ol.DL()).HasColumnType(ol.dK());
                    b.Property<bool>(ol.Ev()).HasColumnType(ol.dK());
                    b.Property<bool>(ol.ID()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.Id()).HasColumnType(ol.HZ());
                    b.Property<string>(ol.cv()).IsRequired().HasColumnType(ol.dP());
                    b.Property<decimal?>(ol.IE()).HasColumnType(ol.Hz());
                    b.Property<decimal>(ol.ET()).HasColumnType(ol.dS());
                    b.Property<decimal>(ol.Ib()).HasColumnType(ol.HZ());
                    b.Property<decimal>(ol.EZ()).HasColumnType(ol.dS());
                    b.Property<DateTime?>(ol.hw()).HasColumnType(ol.dP());
                    b.Property<decimal?>(ol.Ie()).HasColumnType(ol.dS());
                    b.Property<decimal?>(ol.Ey()).HasColumnType(ol.dS());
                    b.Property<decimal?>(ol.EY()).HasColumnType(ol.dP());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.DL());
                    b.HasIndex(ol.cv());
                    b.ToTable(ol.ck());
                });

            modelBuilder.Entity(ol.de(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<string>(ol.Dj()).IsRequired().HasColumnType(ol.dP());
                    b.Property<DateTime>(ol.Hl()).HasColumnType(ol.dP());
                    b.Property<bool>(ol.IF()).HasColumnType(ol.dK());
                    b.Property<bool>(ol.If()).HasColumnType(ol.dK());
                    b.Property<int>(ol.Db()).HasColumnType(ol.dK());
                    b.Property<int?>(ol.Dc()).HasColumnType(ol.dK());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.Dj()).IsUnique();
                    b.HasIndex(ol.Db());
                    b.HasIndex(ol.Dc());
                    b.ToTable(ol.cN());
                });

            modelBuilder.Entity(ol.dF(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<string>(ol.Dj()).HasColumnType(ol.dP());
                    b.Property<decimal>(ol.ES()).HasColumnType(ol.Hz());
                    b.Property<bool>(ol.IG()).HasColumnType(ol.dK());
                    b.Property<int>(ol.Db()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.ET()).HasColumnType(ol.dP());
                    b.Property<decimal?>(ol.EZ()).HasColumnType(ol.dS());
                    b.Property<string>(ol.Es()).IsRequired().HasColumnType(ol.dP());
                    b.Property<string>(ol.Ig()).HasColumnType(ol.dP());
                    b.Property<string>(ol.IH()).HasColumnType(ol.dP());
                    b.Property<decimal?>(ol.Ey()).HasColumnType(ol.dS());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.Db());
                    b.ToTable(ol.cn());
                });

            modelBuilder.Entity(ol.df(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<int>(ol.dq()).HasColumnType(ol.dK());
                    b.Property<DateTime>(ol.Hl()).HasColumnType(ol.dP());
                    b.Property<int>(ol.dp()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.dQ()).HasColumnType(ol.dP());
                    b.Property<decimal>(ol.Ih()).HasColumnType(ol.dS());
                    b.Property<DateTime?>(ol.DO()).HasColumnType(ol.dP());
                    b.Property<bool>(ol.DL()).HasColumnType(ol.dK());
                    b.Property<string>(ol.cv()).IsRequired().HasColumnType(ol.dP());
                    b.Property<int>(ol.Db()).HasColumnType(ol.dK());
                    b.Property<DateTime>(ol.Dn()).HasColumnType(ol.dP());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.Db());
                    b.HasIndex(ol.Dn(), ol.DO());
                    b.ToTable(ol.cO());
                });

            modelBuilder.Entity(ol.dG(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<bool>(ol.Ej()).HasColumnType(ol.dK());
                    b.Property<string>(ol.FJ()).HasColumnType(ol.dP());
                    b.Property<DateTime>(ol.Dq()).HasColumnType(ol.dP());
                    b.Property<string>(ol.Dr()).IsRequired().HasColumnType(ol.dP());
                    b.Property<decimal>(ol.ds()).HasColumnType(ol.dP());
                    b.Property<int>(ol.EK()).HasColumnType(ol.dK());
                    b.Property<DateTime?>(ol.II()).HasColumnType(ol.dP());
                    b.Property<int>(ol.DI()).HasColumnType(ol.dK());
                    b.Property<int>(ol.Ds()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.IA()).HasColumnType(ol.dS());
                    b.Property<int>(ol.cu()).HasColumnType(ol.dK());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.Dq());
                    b.HasIndex(ol.Dr()).IsUnique();
                    b.HasIndex(ol.Ds());
                    b.HasIndex(ol.cu());
                    b.ToTable(ol.cp());
                });

            modelBuilder.Entity(ol.EQ(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<bool>(ol.Ej()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.hX()).HasColumnType(ol.dS());
                    b.Property<string>(ol.iI()).IsRequired().HasColumnType(ol.dP());
                    b.Property<bool>(ol.ii()).HasColumnType(ol.dK());
                    b.Property<int>(ol.Dp()).HasColumnType(ol.dK());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.Dp());
                    b.ToTable(ol.EP());
                });

            modelBuilder.Entity(ol.dg(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<decimal>(ol.ES()).HasColumnType(ol.dP());
                    b.Property<int>(ol.Db()).HasColumnType(ol.dK());
                    b.Property<int?>(ol.Dc()).HasColumnType(ol.dK());
                    b.Property<int>(ol.Dp()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.Ib()).HasColumnType(ol.HZ());
                    b.Property<decimal>(ol.Ii()).HasColumnType(ol.HZ());
                    b.Property<decimal>(ol.IA()).HasColumnType(ol.dS());
                    b.Property<decimal>(ol.gF()).HasColumnType(ol.dS());
                    b.Property<string>(ol.Es()).HasColumnType(ol.dP());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.Db());
                    b.HasIndex(ol.Dc());
                    b.HasIndex(ol.Dp());
                    b.ToTable(ol.cS());
                });

            modelBuilder.Entity(ol.dH(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<string>(ol.IJ()).HasColumnType(ol.dP());
                    b.Property<int>(ol.DU()).HasColumnType(ol.dK());
                    b.Property<string>(ol.eY()).HasColumnType(ol.dP());
                    b.Property<bool>(ol.DL()).HasColumnType(ol.dK());
                    b.Property<string>(ol.Ij()).IsRequired().HasColumnType(ol.dP());
                    b.Property<string>(ol.cv()).IsRequired().HasColumnType(ol.dP());
                    b.Property<string>(ol.IK()).HasColumnType(ol.dP());
                    b.Property<string>(ol.Ik()).HasColumnType(ol.dP());
                    b.Property<int>(ol.Db()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.EZ()).HasColumnType(ol.dS());
                    b.Property<decimal>(ol.Ey()).HasColumnType(ol.dS());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.DU());
                    b.HasIndex(ol.Db());
                    b.ToTable(ol.cL());
                });

            modelBuilder.Entity(ol.dh(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<string>(ol.IL()).IsRequired().HasColumnType(ol.dP());
                    b.Property<string>(ol.DV()).IsRequired().HasColumnType(ol.dP());
                    b.Property<string>(ol.Il()).IsRequired().HasColumnType(ol.dP());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.DV()).IsUnique();
                    b.ToTable(ol.cl());
                });

            modelBuilder.Entity(ol.dI(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<decimal>(ol.IM()).HasColumnType(ol.HZ());
                    b.Property<decimal>(ol.Im()).HasColumnType(ol.HZ());
                    b.Property<DateTime>(ol.DG()).HasColumnType(ol.dP());
                    b.Property<int>(ol.Db()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.Ib()).HasColumnType(ol.HZ());
                    b.Property<string>(ol.IC()).HasColumnType(ol.dP());
                    b.Property<string>(ol.em()).HasColumnType(ol.dP());
                    b.Property<int>(ol.DX()).HasColumnType(ol.dK());
                    b.Property<int?>(ol.cu()).HasColumnType(ol.dK());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.DG());
                    b.HasIndex(ol.Db());
                    b.HasIndex(ol.DX());
                    b.HasIndex(ol.cu());
                    b.ToTable(ol.cQ());
                });

            modelBuilder.Entity(ol.di(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<string>(ol.hW()).HasColumnType(ol.dP());
                    b.Property<string>(ol.Ek()).HasColumnType(ol.dP());
                    b.Property<string>(ol.EL()).HasColumnType(ol.dP());
                    b.Property<string>(ol.El()).HasColumnType(ol.dP());
                    b.Property<string>(ol.EM()).HasColumnType(ol.dP());
                    b.Property<string>(ol.Em()).HasColumnType(ol.dP());
                    b.Property<string>(ol.EN()).HasColumnType(ol.dP());
                    b.Property<DateTime>(ol.Hl()).HasColumnType(ol.dP());
                    b.Property<string>(ol.EO()).HasColumnType(ol.dP());
                    b.Property<int>(ol.Eo()).HasColumnType(ol.dK());
                    b.Property<bool>(ol.DL()).HasColumnType(ol.dK());
                    b.Property<string>(ol.cv()).IsRequired().HasColumnType(ol.dP());
                    b.Property<string>(ol.FJ()).HasColumnType(ol.dP());
                    b.Property<string>(ol.cw()).HasColumnType(ol.dP());
                    b.Property<string>(ol.En()).HasColumnType(ol.dP());
                    b.Property<decimal>(ol.dr()).HasColumnType(ol.dS());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.cv());
                    b.ToTable(ol.cM());
                });

            modelBuilder.Entity(ol.dV(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<bool>(ol.Ej()).HasColumnType(ol.dK());
                    b.Property<decimal>(ol.hX()).HasColumnType(ol.dS());
                    b.Property<bool>(ol.EC()).HasColumnType(ol.dK());
                    b.Property<string>(ol.FJ()).HasColumnType(ol.dP());
                    b.Property<DateTime>(ol.cz()).HasColumnType(ol.dP());
                    b.Property<int>(ol.EK()).HasColumnType(ol.dK());
                    b.Property<int>(ol.Ds()).HasColumnType(ol.dK());
                    b.Property<int>(ol.cu()).HasColumnType(ol.dK());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.cz());
                    b.HasIndex(ol.Ds());
                    b.HasIndex(ol.cu());
                    b.ToTable(ol.dT());
                });

            modelBuilder.Entity(ol.dJ(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<string>(ol.IN()).IsRequired().HasColumnType(ol.dP());
                    b.Property<string>(ol.FJ()).HasColumnType(ol.dP());
                    b.Property<DateTime>(ol.In()).HasColumnType(ol.dP());
                    b.Property<int>(ol.cu()).HasColumnType(ol.dK());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.cu());
                    b.ToTable(ol.cq());
                });

            modelBuilder.Entity(ol.dj(), b =>
                {
                    b.Property<int>(ol.dM()).ValueGeneratedOnAdd().HasColumnType(ol.dK());
                    b.Property<DateTime>(ol.Hl()).HasColumnType(ol.dP());
                    b.Property<string>(ol.eM()).IsRequired().HasColumnType(ol.dP());
                    b.Property<bool>(ol.DL()).HasColumnType(ol.dK());
                    b.Property<bool>(ol.Hk()).HasColumnType(ol.dK());
                    b.Property<string>(ol.Hm()).HasColumnType(ol.dP());
                    b.Property<DateTime?>(ol.IO()).HasColumnType(ol.dP());
                    b.Property<string>(ol.HM()).IsRequired().HasColumnType(ol.dP());
                    b.Property<string>(ol.HL()).IsRequired().HasColumnType(ol.dP());
                    b.Property<string>(ol.cw()).HasColumnType(ol.dP());
                    b.Property<string>(ol.Dz()).IsRequired().HasColumnType(ol.dP());
                    b.HasKey(ol.dM());
                    b.HasIndex(ol.Dz()).IsUnique();
                    b.ToTable(ol.cm());
                });

            modelBuilder.Entity(ol.dB(), b =>
                {
                    b.HasOne(ol.dj(), ol.Io()).WithMany(ol.co()).HasForeignKey(ol.cu()).OnDelete(DeleteBehavior.Restrict).IsRequired();
                    b.Navigation(ol.Io());
                });

            modelBuilder.Entity(ol.@do(), b =>
                {
                    b.HasOne(ol.dB(), ol.Iv()).WithMany(ol.IW()).HasForeignKey(ol.dn()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.HasOne(ol.dC(), ol.iM()).WithMany().HasForeignKey(ol.Ez());
                    b.HasOne(ol.dc(), ol.Ip()).WithMany().HasForeignKey(ol.cy());
                    b.HasOne(ol.dG(), ol.IU()).WithMany().HasForeignKey(ol.Dp()).OnDelete(DeleteBehavior.Restrict);
                    b.HasOne(ol.dV(), ol.id()).WithMany().HasForeignKey(ol.dz()).OnDelete(DeleteBehavior.Restrict);
                    b.Navigation(ol.Iv());
                    b.Navigation(ol.iM());
                    b.Navigation(ol.Ip());
                    b.Navigation(ol.IU());
                    b.Navigation(ol.id());
                });

            modelBuilder.Entity(ol.dC(), b =>
                {
                    b.HasOne(ol.db(), ol.IP()).WithMany(ol.cR()).HasForeignKey(ol.cx()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.HasOne(ol.dc(), ol.Ip()).WithMany().HasForeignKey(ol.cy());
                    b.HasOne(ol.dj(), ol.Io()).WithMany().HasForeignKey(ol.cu()).OnDelete(DeleteBehavior.Restrict).IsRequired();
                    b.Navigation(ol.IP());
                    b.Navigation(ol.Ip());
                    b.Navigation(ol.Io());
                });

            modelBuilder.Entity(ol.dc(), b =>
                {
                    b.HasOne(ol.db(), ol.IP()).WithMany(ol.cP()).HasForeignKey(ol.cx()).OnDelete(DeleteBehavior.SetNull);
                    b.HasOne(ol.dj(), ol.Io()).WithMany(ol.cP()).HasForeignKey(ol.cu()).OnDelete(DeleteBehavior.Restrict).IsRequired();
                    b.Navigation(ol.IP());
                    b.Navigation(ol.Io());
                });

            modelBuilder.Entity(ol.dD(), b =>
                {
                    b.HasOne(ol.dc(), ol.Ip()).WithMany(ol.IQ()).HasForeignKey(ol.cy()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.HasOne(ol.dE(), ol.Iq()).WithMany(ol.cr()).HasForeignKey(ol.Db()).OnDelete(DeleteBehavior.Restrict).IsRequired();
                    b.HasOne(ol.dF(), ol.IR()).WithMany().HasForeignKey(ol.Dc());
                    b.Navigation(ol.Ip());
                    b.Navigation(ol.Iq());
                    b.Navigation(ol.IR());
                });

            modelBuilder.Entity(ol.dd(), b =>
                {
                    b.HasOne(ol.dc(), ol.Ip()).WithMany(ol.Ir()).HasForeignKey(ol.cy()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.HasOne(ol.dD(), ol.IS()).WithMany().HasForeignKey(ol.DE()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.HasOne(ol.dj(), ol.Io()).WithMany().HasForeignKey(ol.cu()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.Navigation(ol.Ip());
                    b.Navigation(ol.IS());
                    b.Navigation(ol.Io());
                });

            modelBuilder.Entity(ol.dx(), b =>
                {
                    b.HasOne(ol.db(), ol.IP()).WithMany().HasForeignKey(ol.cx()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.HasOne(ol.dc(), ol.Ip()).WithMany().HasForeignKey(ol.cy()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.Navigation(ol.IP());
                    b.Navigation(ol.Ip());
                });

            modelBuilder.Entity(ol.Ex(), b =>
                {
                    b.HasOne(ol.dE(), ol.Iq()).WithMany(ol.il()).HasForeignKey(ol.Db()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.Navigation(ol.Iq());
                });

            modelBuilder.Entity(ol.de(), b =>
                {
                    b.HasOne(ol.dE(), ol.Iq()).WithMany(ol.Is()).HasForeignKey(ol.Db()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.HasOne(ol.dF(), ol.IR()).WithMany().HasForeignKey(ol.Dc());
                    b.Navigation(ol.Iq());
                    b.Navigation(ol.IR());
                });

            modelBuilder.Entity(ol.dF(), b =>
                {
                    b.HasOne(ol.dE(), ol.Iq()).WithMany(ol.IT()).HasForeignKey(ol.Db()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.Navigation(ol.Iq());
                });

            modelBuilder.Entity(ol.df(), b =>
                {
                    b.HasOne(ol.dE(), ol.Iq()).WithMany(ol.cO()).HasForeignKey(ol.Db()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.Navigation(ol.Iq());
                });

            modelBuilder.Entity(ol.dG(), b =>
                {
                    b.HasOne(ol.di(), ol.It()).WithMany(ol.cp()).HasForeignKey(ol.Ds()).OnDelete(DeleteBehavior.Restrict).IsRequired();
                    b.HasOne(ol.dj(), ol.Io()).WithMany().HasForeignKey(ol.cu()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.Navigation(ol.It());
                    b.Navigation(ol.Io());
                });

            modelBuilder.Entity(ol.EQ(), b =>
                {
                    b.HasOne(ol.dG(), ol.IU()).WithMany(ol.iJ()).HasForeignKey(ol.Dp()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.Navigation(ol.IU());
                });

            modelBuilder.Entity(ol.dg(), b =>
                {
                    b.HasOne(ol.dE(), ol.Iq()).WithMany().HasForeignKey(ol.Db()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.HasOne(ol.dF(), ol.IR()).WithMany().HasForeignKey(ol.Dc());
                    b.HasOne(ol.dG(), ol.IU()).WithMany(ol.IQ()).HasForeignKey(ol.Dp()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.Navigation(ol.Iq());
                    b.Navigation(ol.IR());
                    b.Navigation(ol.IU());
                });

            modelBuilder.Entity(ol.dH(), b =>
                {
                    b.HasOne(ol.dE(), ol.Iq()).WithMany().HasForeignKey(ol.Db()).OnDelete(DeleteBehavior.Restrict).IsRequired();
                    b.Navigation(ol.Iq());
                });

            modelBuilder.Entity(ol.dI(), b =>
                {
                    b.HasOne(ol.dE(), ol.Iq()).WithMany(ol.cQ()).HasForeignKey(ol.Db()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.HasOne(ol.dj(), ol.Io()).WithMany(ol.cQ()).HasForeignKey(ol.cu());
                    b.Navigation(ol.Iq());
                    b.Navigation(ol.Io());
                });

            modelBuilder.Entity(ol.dV(), b =>
                {
                    b.HasOne(ol.di(), ol.It()).WithMany(ol.dT()).HasForeignKey(ol.Ds()).OnDelete(DeleteBehavior.Cascade).IsRequired();
                    b.HasOne(ol.dj(), ol.Io()).WithMany().HasForeignKey(ol.cu()).OnDelete(DeleteBehavior.Restrict).IsRequired();
                    b.Navigation(ol.It());
                    b.Navigation(ol.Io());
                });

            modelBuilder.Entity(ol.dJ(), b =>
                {
                    b.HasOne(ol.dj(), ol.Io()).WithMany().HasForeignKey(ol.cu()).OnDelete(DeleteBehavior.Restrict).IsRequired();
                    b.Navigation(ol.Io());
                });

            modelBuilder.Entity(ol.dB(), b =>
                {
                    b.Navigation(ol.IW());
                });

            modelBuilder.Entity(ol.db(), b =>
                {
                    b.Navigation(ol.cR());
                    b.Navigation(ol.cP());
                });

            modelBuilder.Entity(ol.dc(), b =>
                {
                    b.Navigation(ol.IQ());
                    b.Navigation(ol.Ir());
                });

            modelBuilder.Entity(ol.dE(), b =>
                {
                    b.Navigation(ol.Is());
                    b.Navigation(ol.cr());
                    b.Navigation(ol.il());
                    b.Navigation(ol.cO());
                    b.Navigation(ol.cQ());
                    b.Navigation(ol.IT());
                });

            modelBuilder.Entity(ol.dG(), b =>
                {
                    b.Navigation(ol.iJ());
                    b.Navigation(ol.IQ());
                });

            modelBuilder.Entity(ol.di(), b =>
                {
                    b.Navigation(ol.cp());
                    b.Navigation(ol.dT());
                });

            modelBuilder.Entity(ol.dj(), b =>
                {
                    b.Navigation(ol.co());
                    b.Navigation(ol.cP());
                    b.Navigation(ol.cQ());
                });
#pragma warning restore 612, 618
        }
    }
}
